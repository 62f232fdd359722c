using System;
using System.Data;
using System.Data.OleDb;

namespace QUATEVIA.API.PP.UTILS.BD
{
	/// <summary>
	/// Accès à la base Access (requêtes d'action, de sélection et importation de fichiers texte)
	/// </summary>
	public class AccesBD
	{
		private string sConnStr;

		public AccesBD(string connStr)
		{
			sConnStr = connStr;
		}

		/// <summary>
		/// Exécute une requête d'action ; false en cas d'erreur
		/// </summary>
		public bool doREQ_ACT(string sReq)
		{
			OleDbConnection oCnx = new OleDbConnection(sConnStr);
			OleDbCommand oCmd = new OleDbCommand(sReq, oCnx);
			try
			{
				oCnx.Open();
				oCmd.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				oCmd.Dispose();
				oCnx.Dispose();
			}
		}

		/// <summary>
		/// Exécute une requête de sélection et rend la première valeur (null en cas d'erreur)
		/// </summary>
		public object doREQ_SEL(string sReq)
		{
			OleDbConnection oCnx = new OleDbConnection(sConnStr);
			OleDbCommand oCmd = new OleDbCommand(sReq, oCnx);
			try
			{
				oCnx.Open();
				return oCmd.ExecuteScalar();
			}
			catch
			{
				return null;
			}
			finally
			{
				oCmd.Dispose();
				oCnx.Dispose();
			}
		}

		/// <summary>
		/// Exécute une requête de sélection et rend le résultat dans une table (null en cas d'erreur)
		/// </summary>
		public DataTable doREQ_SEL_DT(string sReq, string sNomTable)
		{
			OleDbDataAdapter oAdapt = new OleDbDataAdapter(sReq, sConnStr);
			DataTable dt = new DataTable(sNomTable);
			try
			{
				oAdapt.Fill(dt);
				return dt;
			}
			catch
			{
				return null;
			}
			finally
			{
				oAdapt.Dispose();
			}
		}

		/// <summary>
		/// Importe un fichier texte dans une table par le pilote texte de Jet, qui applique le
		/// schema.ini du dossier du fichier. iMode = 1 : la table est vidée avant l'importation.
		/// </summary>
		public bool ImporterFichier(string sFichier, string sTable, int iMode)
		{
			int iSep = sFichier.LastIndexOfAny(new char[] { '\\', '/' });
			string sDossier = sFichier.Substring(0, iSep);
			string sNom = sFichier.Substring(iSep + 1);
			int iPoint = sNom.LastIndexOf('.');
			if (iPoint >= 0)
				sNom = sNom.Substring(0, iPoint) + "#" + sNom.Substring(iPoint + 1);
			if (iMode == 1 && !doREQ_ACT("DELETE * FROM " + sTable))
				return false;
			return doREQ_ACT("INSERT INTO " + sTable + " SELECT * FROM [Text;DATABASE=" + sDossier + "].[" + sNom + "]");
		}
	}
}
