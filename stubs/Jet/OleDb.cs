// Remplaçant (stand-in) du fournisseur OLE DB Jet (Microsoft.Jet.OLEDB.4.0) : hors de Windows le
// fournisseur n'existe pas et l'OleDbConnection de Mono n'est pas implémentée. Ces types
// System.Data.OleDb sont compilés dans l'exe et travaillent sur un fichier SQLite (Mono.Data.Sqlite) ;
// le SQL Jet est traduit par JetSql.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType { SmallInt = 2, Double = 5, VarChar = 200, LongVarChar = 201 }

	public sealed class OleDbConnection : DbConnection
	{
		private string sConnStr;
		internal SqliteConnection oSqlite;

		public OleDbConnection(string connectionString) { sConnStr = connectionString; }

		public override string ConnectionString { get { return sConnStr; } set { sConnStr = value; } }
		public override string Database { get { return ""; } }
		public override string DataSource { get { return JetSql.Fichier(sConnStr); } }
		public override string ServerVersion { get { return "4.0"; } }
		public override ConnectionState State { get { return oSqlite == null ? ConnectionState.Closed : ConnectionState.Open; } }

		public override void Open()
		{
			if (oSqlite != null)
				return;
			string sFic = JetSql.Fichier(sConnStr);
			// A missing base file gives InvalidOperationException in this stub, where the OLE DB
			// provider reports an OleDbException.
			if (!System.IO.File.Exists(sFic))
				throw new InvalidOperationException("Base introuvable : " + sFic);
			oSqlite = JetSql.Ouvrir(sFic);
		}

		public override void Close()
		{
			if (oSqlite != null)
				oSqlite.Dispose();
			oSqlite = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}

		public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
		/// <summary>
		/// Transactions are refused here, unlike the Jet provider, which supports them.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
		protected override DbCommand CreateDbCommand() { return new OleDbCommand(null, this); }
	}

	public sealed class OleDbParameter : DbParameter
	{
		public OleDbParameter() { }
		public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
		public OleDbParameter(string name, OleDbType type, int size, string sourceColumn)
		{
			ParameterName = name; OleDbType = type; Size = size; SourceColumn = sourceColumn;
		}

		public OleDbType OleDbType { get; set; }
		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }
		public override void ResetDbType() { }
	}

	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private readonly List<OleDbParameter> lst = new List<OleDbParameter>();

		public OleDbParameter Add(OleDbParameter p) { lst.Add(p); return p; }
		public OleDbParameter Add(string name, OleDbType type, int size, string sourceColumn)
		{
			return Add(new OleDbParameter(name, type, size, sourceColumn));
		}
		public OleDbParameter AddWithValue(string name, object value) { return Add(new OleDbParameter(name, value)); }

		public override int Add(object value) { lst.Add((OleDbParameter)value); return lst.Count - 1; }
		public override void AddRange(Array values) { foreach (object o in values) Add(o); }
		public override void Clear() { lst.Clear(); }
		public override bool Contains(object value) { return lst.Contains((OleDbParameter)value); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)lst).CopyTo(array, index); }
		public override int Count { get { return lst.Count; } }
		public override IEnumerator GetEnumerator() { return lst.GetEnumerator(); }
		protected override DbParameter GetParameter(int index) { return lst[index]; }
		protected override DbParameter GetParameter(string parameterName) { return lst[IndexOf(parameterName)]; }
		public override int IndexOf(object value) { return lst.IndexOf((OleDbParameter)value); }
		public override int IndexOf(string parameterName) { return lst.FindIndex(p => p.ParameterName == parameterName); }
		public override void Insert(int index, object value) { lst.Insert(index, (OleDbParameter)value); }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override void Remove(object value) { lst.Remove((OleDbParameter)value); }
		public override void RemoveAt(int index) { lst.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { lst.RemoveAt(IndexOf(parameterName)); }
		protected override void SetParameter(int index, DbParameter value) { lst[index] = (OleDbParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { lst[IndexOf(parameterName)] = (OleDbParameter)value; }
		public override object SyncRoot { get { return lst; } }
	}

	public sealed class OleDbCommand : DbCommand
	{
		private readonly OleDbParameterCollection oParams = new OleDbParameterCollection();

		public OleDbCommand() { }
		public OleDbCommand(string cmdText, OleDbConnection connection) { CommandText = cmdText; Connection = connection; }

		public override string CommandText { get; set; }
		/// <summary>
		/// The timeout starts at 0 and is never used, where OleDbCommand defaults to 30 seconds.
		/// </summary>
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public new OleDbConnection Connection { get; set; }
		public new OleDbParameterCollection Parameters { get { return oParams; } }
		protected override DbConnection DbConnection { get { return Connection; } set { Connection = (OleDbConnection)value; } }
		protected override DbParameterCollection DbParameterCollection { get { return oParams; } }
		protected override DbTransaction DbTransaction { get; set; }

		public override void Cancel() { }
		public override void Prepare() { }
		protected override DbParameter CreateDbParameter() { return new OleDbParameter(); }

		// Exécute la requête traduite sur la connexion ouverte (ouverte puis refermée au besoin)
		private T Executer<T>(Func<SqliteCommand, T> fExec)
		{
			// A closed connection is opened for the call and closed afterwards, whereas
			// OleDbCommand throws InvalidOperationException when its connection is not open.
			bool bOuvre = Connection.State != ConnectionState.Open;
			if (bOuvre)
				Connection.Open();
			try
			{
				List<string> lTextes = new List<string>();
				using (SqliteCommand oCmd = Connection.oSqlite.CreateCommand())
				{
					oCmd.CommandText = JetSql.Traduire(CommandText, Connection.oSqlite, lTextes);
					foreach (OleDbParameter p in oParams)
						oCmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
					try
					{
						return fExec(oCmd);
					}
					finally
					{
						JetSql.LibererTextes(Connection.oSqlite, lTextes);
					}
				}
			}
			finally
			{
				if (bOuvre)
					Connection.Close();
			}
		}

		public override int ExecuteNonQuery() { return Executer(c => c.ExecuteNonQuery()); }
		public override object ExecuteScalar() { return Executer(c => c.ExecuteScalar()); }
		public new DbDataReader ExecuteReader() { return ExecuteDbDataReader(CommandBehavior.Default); }

		// Les lignes sont lues d'avance : le lecteur ne garde aucun verrou sur la base.
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			// The behavior argument is ignored, so for example CloseConnection has no effect here.
			return Executer(c =>
			{
				using (SqliteDataReader r = c.ExecuteReader())
					return JetSql.Lire(r).CreateDataReader();
			});
		}
	}

	public sealed class OleDbDataAdapter : DbDataAdapter
	{
		public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
		{
			SelectCommand = new OleDbCommand(selectCommandText, new OleDbConnection(selectConnectionString));
		}
	}
}
