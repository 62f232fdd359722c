// Remplaçant (stand-in) du moteur Jet : traduit vers SQLite le SQL Jet qu'envoie le programme
// (DELETE *, SELECT ... INTO, [SELECT ...]. AS, WITH IGNORE NULL, TRIM$, LEFT (appelée JETLEFT), CLng, Cstr, FIRST)
// et lit les sources du pilote texte [Text;DATABASE=dossier].[nom#ext] selon le schema.ini du dossier.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal static class JetSql
	{
		static JetSql()
		{
			SqliteFunction.RegisterFunction(typeof(FctLeft));
			SqliteFunction.RegisterFunction(typeof(FctCLng));
			SqliteFunction.RegisterFunction(typeof(FctCStr));
			SqliteFunction.RegisterFunction(typeof(FctFirst));
		}

		// Chemin du fichier de base tiré de la chaîne de connexion Jet
		internal static string Fichier(string sConnStr)
		{
			foreach (string sPart in (sConnStr ?? "").Split(';'))
			{
				int iEgal = sPart.IndexOf('=');
				if (iEgal > 0 && sPart.Substring(0, iEgal).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
					return sPart.Substring(iEgal + 1).Trim().Replace('\\', '/');
			}
			return "";
		}

		internal static SqliteConnection Ouvrir(string sFic)
		{
			SqliteConnection oCnx = new SqliteConnection("Data Source=" + sFic + ";Version=3;");
			oCnx.Open();
			using (SqliteCommand oCmd = oCnx.CreateCommand())
			{
				oCmd.CommandText = "PRAGMA busy_timeout=10000";
				oCmd.ExecuteNonQuery();
			}
			return oCnx;
		}

		private static readonly Regex rxDelete = new Regex(@"\bDELETE\s+\*\s+FROM\b", RegexOptions.IgnoreCase);
		private static readonly Regex rxInto = new Regex(@"^\s*SELECT\s+(.*?)\s+INTO\s+(\w+)\s+(FROM\b.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex rxDerivee = new Regex(@"\[\s*(SELECT\b.*?)\]\.", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex rxIgnoreNull = new Regex(@"\bWITH\s+IGNORE\s+NULL\b", RegexOptions.IgnoreCase);
		private static readonly Regex rxTrim = new Regex(@"\bTRIM\$\s*\(", RegexOptions.IgnoreCase);
		// SQLite lit LEFT comme le mot clé de LEFT JOIN : l'appel de fonction est renommé
		private static readonly Regex rxLeft = new Regex(@"\bLEFT\s*\(", RegexOptions.IgnoreCase);
		private static readonly Regex rxTexte = new Regex(@"\[Text;DATABASE=([^\]]*)\]\.\[([^\]]*)\]", RegexOptions.IgnoreCase);

		// Les tables temporaires des sources texte chargées sont ajoutées à lTextes
		internal static string Traduire(string sSql, SqliteConnection oCnx, List<string> lTextes)
		{
			string s = rxDelete.Replace(sSql, "DELETE FROM");
			s = rxIgnoreNull.Replace(s, "");
			s = rxTrim.Replace(s, "TRIM(");
			s = rxLeft.Replace(s, "JETLEFT(");
			s = rxDerivee.Replace(s, "($1)");
			s = rxInto.Replace(s, "CREATE TABLE $2 AS SELECT $1 $3");
			return rxTexte.Replace(s, m => ChargerTexte(m.Groups[1].Value, m.Groups[2].Value, oCnx, lTextes));
		}

		// Charge le fichier texte dans une table temporaire de la connexion et rend son nom
		private static string ChargerTexte(string sDossier, string sNom, SqliteConnection oCnx, List<string> lTextes)
		{
			sDossier = sDossier.Replace('\\', '/').TrimEnd('/');
			int iDiese = sNom.LastIndexOf('#');
			string sFic = iDiese < 0 ? sNom : sNom.Substring(0, iDiese) + "." + sNom.Substring(iDiese + 1);
			bool bEntete = true;
			char cSep = ',';
			List<string> lCols = new List<string>();
			string sSchema = sDossier + "/schema.ini";
			if (File.Exists(sSchema))
			{
				bool bSection = false;
				foreach (string sLig in File.ReadAllLines(sSchema, Encoding.Default))
				{
					string l = sLig.Trim();
					if (l.StartsWith("["))
					{
						bSection = l.Equals("[" + sFic + "]", StringComparison.OrdinalIgnoreCase);
						continue;
					}
					int iEgal = l.IndexOf('=');
					if (!bSection || iEgal < 0)
						continue;
					string sCle = l.Substring(0, iEgal).Trim().ToLowerInvariant();
					string sVal = l.Substring(iEgal + 1).Trim();
					// Only ColNameHeader, Delimited(x), TabDelimited and the ColN names are read.
					// A ColN type is dropped, so every value is stored as text, and
					// Format=FixedLength is not honoured, so such lines are split on the
					// separator. The Jet text driver, by contrast, converts each value to its
					// declared type and cuts fixed-width fields.
					if (sCle == "colnameheader")
						bEntete = sVal.Equals("True", StringComparison.OrdinalIgnoreCase);
					else if (sCle == "format" && sVal.StartsWith("Delimited(", StringComparison.OrdinalIgnoreCase))
						cSep = sVal[10];
					else if (sCle == "format" && sVal.Equals("TabDelimited", StringComparison.OrdinalIgnoreCase))
						cSep = '\t';
					else if (Regex.IsMatch(sCle, @"^col\d+$"))
						lCols.Add(sVal.Split(' ')[0]);
				}
			}
			string[] aLignes = File.ReadAllLines(sDossier + "/" + sFic, Encoding.Default);
			int iDebut = 0;
			if (bEntete && aLignes.Length > 0)
			{
				if (lCols.Count == 0)
					lCols.AddRange(Decouper(aLignes[0], cSep));
				iDebut = 1;
			}
			string sTable = "txt_" + Guid.NewGuid().ToString("N");
			lTextes.Add(sTable);
			List<string> lDecl = new List<string>();
			List<string> lParams = new List<string>();
			for (int i = 0; i < lCols.Count; i++)
			{
				lDecl.Add("[" + lCols[i] + "]");
				lParams.Add("@p" + i);
			}
			using (SqliteCommand oCmd = oCnx.CreateCommand())
			{
				oCmd.CommandText = "CREATE TEMP TABLE " + sTable + " (" + string.Join(",", lDecl.ToArray()) + ")";
				oCmd.ExecuteNonQuery();
				oCmd.CommandText = "INSERT INTO " + sTable + " VALUES (" + string.Join(",", lParams.ToArray()) + ")";
				for (int i = iDebut; i < aLignes.Length; i++)
				{
					if (aLignes[i].Length == 0)
						continue;
					List<string> lVal = Decouper(aLignes[i], cSep);
					oCmd.Parameters.Clear();
					for (int j = 0; j < lCols.Count; j++)
					{
						object oVal = DBNull.Value;
						if (j < lVal.Count && lVal[j].Length > 0)
							oVal = lVal[j];
						oCmd.Parameters.Add(new SqliteParameter("@p" + j, oVal));
					}
					oCmd.ExecuteNonQuery();
				}
			}
			return "temp." + sTable;
		}

		// Découpe une ligne délimitée ; les valeurs entre guillemets peuvent contenir le séparateur
		private static List<string> Decouper(string sLigne, char cSep)
		{
			List<string> lVal = new List<string>();
			StringBuilder sb = new StringBuilder();
			bool bGuill = false;
			for (int i = 0; i < sLigne.Length; i++)
			{
				char c = sLigne[i];
				if (c == '"' && bGuill && i + 1 < sLigne.Length && sLigne[i + 1] == '"')
				{
					sb.Append('"');
					i++;
				}
				else if (c == '"')
					bGuill = !bGuill;
				else if (c == cSep && !bGuill)
				{
					lVal.Add(sb.ToString());
					sb.Length = 0;
				}
				else
					sb.Append(c);
			}
			lVal.Add(sb.ToString());
			return lVal;
		}

		internal static void LibererTextes(SqliteConnection oCnx, List<string> lTextes)
		{
			using (SqliteCommand oCmd = oCnx.CreateCommand())
			{
				foreach (string sTable in lTextes)
				{
					oCmd.CommandText = "DROP TABLE temp." + sTable;
					oCmd.ExecuteNonQuery();
				}
			}
		}

		// Copie le résultat dans une table : type d'une colonne = type de ses valeurs, sinon type déclaré
		internal static DataTable Lire(SqliteDataReader r)
		{
			DataTable dt = new DataTable();
			List<object[]> lLignes = new List<object[]>();
			while (r.Read())
			{
				object[] aVal = new object[r.FieldCount];
				r.GetValues(aVal);
				lLignes.Add(aVal);
			}
			for (int i = 0; i < r.FieldCount; i++)
			{
				Type t = null;
				foreach (object[] aVal in lLignes)
				{
					if (aVal[i] == DBNull.Value)
						continue;
					if (t == null)
						t = aVal[i].GetType();
					else if (t != aVal[i].GetType())
						t = typeof(object);
				}
				string sNom = r.GetName(i);
				while (dt.Columns.Contains(sNom))
					sNom += "1";
				dt.Columns.Add(sNom, t ?? r.GetFieldType(i));
			}
			foreach (object[] aVal in lLignes)
				dt.Rows.Add(aVal);
			dt.AcceptChanges();
			return dt;
		}

		[SqliteFunction(Name = "JETLEFT", Arguments = 2, FuncType = FunctionType.Scalar)]
		private class FctLeft : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				if (args[0] == null || args[0] == DBNull.Value)
					return DBNull.Value;
				string s = Convert.ToString(args[0], CultureInfo.InvariantCulture);
				int n = Convert.ToInt32(args[1]);
				return s.Length <= n ? s : s.Substring(0, n);
			}
		}

		[SqliteFunction(Name = "CLNG", Arguments = 1, FuncType = FunctionType.Scalar)]
		private class FctCLng : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				if (args[0] == null || args[0] == DBNull.Value)
					return DBNull.Value;
				return Convert.ToInt64(Math.Round(Convert.ToDouble(args[0], CultureInfo.InvariantCulture)));
			}
		}

		[SqliteFunction(Name = "CSTR", Arguments = 1, FuncType = FunctionType.Scalar)]
		private class FctCStr : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				if (args[0] == null || args[0] == DBNull.Value)
					return DBNull.Value;
				return Convert.ToString(args[0], CultureInfo.InvariantCulture);
			}
		}

		// Agrégat FIRST : la valeur de la première ligne du groupe
		[SqliteFunction(Name = "FIRST", Arguments = 1, FuncType = FunctionType.Aggregate)]
		private class FctFirst : SqliteFunction
		{
			public override void Step(object[] args, int stepNumber, ref object contextData)
			{
				if (stepNumber == 1)
					contextData = args[0];
			}

			public override object Final(object contextData)
			{
				return contextData ?? DBNull.Value;
			}
		}
	}
}
