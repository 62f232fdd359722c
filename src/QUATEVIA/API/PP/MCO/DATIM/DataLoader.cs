/*
 * Reads a fixed-position RSA file line by line and writes one T_RSA row per line, keyed by the
 * NOBS value taken from positions 12 to 21. It writes the principal and related diagnoses and
 * every DAS into T_DIA, the DAS alone into T_DAS, and the acts into T_ACT. ImporterFicExt keeps
 * one connection open for the whole file, cuts fields with Champ and writes each row with Inserer.
 * Offsets are zero-based, and the variable part of a line starts at 150.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.MCO.DATIM
{
	/// <summary>
	/// Chargement d'un fichier de RSA dans les tables T_RSA, T_DIA, T_DAS et T_ACT
	/// </summary>
	public class DataLoader
	{
		private string sConnStr;

		public DataLoader(string connStr, string appFolder)
		{
			sConnStr = connStr;
		}

		//valeur sans espaces autour, NULL si vide
		private static object Champ(string sLigne, int iPos, int iLg)
		{
			// A field starting past the end of a short line gives NULL. A field cut by the end of
			// the line keeps what is there: with a line of 55 characters, Champ(52, 6) reads 3
			// characters.
			if (iPos >= sLigne.Length)
				return DBNull.Value;
			string sVal = sLigne.Substring(iPos, Math.Min(iLg, sLigne.Length - iPos)).Trim();
			return sVal == "" ? (object)DBNull.Value : sVal;
		}

		private static void Inserer(OleDbConnection oCnx, string sTable, string[] aCols, params object[] aVal)
		{
			// For T_DAS this builds "INSERT INTO T_DAS (NOBS,DAS) VALUES (@NOBS,@DAS)". The values
			// are added in column order, so aVal must follow aCols.
			OleDbCommand oCmd = new OleDbCommand("INSERT INTO " + sTable + " (" + string.Join(",", aCols) + ") VALUES (@" + string.Join(",@", aCols) + ")", oCnx);
			for (int i = 0; i < aCols.Length; i++)
				oCmd.Parameters.AddWithValue("@" + aCols[i], aVal[i]);
			oCmd.ExecuteNonQuery();
			oCmd.Dispose();
		}

		/// <summary>
		/// Importe le fichier de RSA selon sa vue ("211" : blocs d'UM, actes sur 21 caractères ;
		/// "210" : actes sur 10 caractères). iMode = 1 : les tables sont vidées avant.
		/// </summary>
		public bool ImporterFicExt(string sFicRSA, string sVue, int iMode)
		{
			// In vue 211 each UM block is 10 characters and each act is 21, with its code at +3
			// and its count at +19. Any other vue has no UM blocks and 10-character acts, with the
			// code at 0 and the count at 8.
			bool b211 = (sVue == "211");
			int iLgUM = b211 ? 10 : 0;
			int iLgAct = b211 ? 21 : 10;
			int iPosCode = b211 ? 3 : 0;
			int iPosNb = b211 ? 19 : 8;
			OleDbConnection oCnx = new OleDbConnection(sConnStr);
			try
			{
				oCnx.Open();
				if (iMode == 1)
				{
					foreach (string sTable in new string[] { "T_RSA", "T_DIA", "T_DAS", "T_ACT" })
						new OleDbCommand("DELETE * FROM " + sTable, oCnx).ExecuteNonQuery();
				}
				foreach (string sLigne in File.ReadAllLines(sFicRSA, Encoding.Default))
				{
					if (sLigne.Trim() == "")
						continue;
					// A line shorter than these offsets, or one with non-digits here, throws. The
					// catch then returns false, and rows already written for earlier lines stay in
					// the tables.
					long lNobs = Convert.ToInt64(sLigne.Substring(12, 10));
					int iNbRum = Convert.ToInt32(sLigne.Substring(50, 2));
					int iNbDas = Convert.ToInt32(sLigne.Substring(144, 2));
					int iNbAct = Convert.ToInt32(sLigne.Substring(146, 4));
					object oDP = Champ(sLigne, 52, 6);
					object oDR = Champ(sLigne, 58, 6);
					Inserer(oCnx, "T_RSA", new string[] { "NOBS", "FINESS", "ANSOR", "MOISSOR", "SEXE", "GHMGENRSA", "DP", "DR" },
						lNobs, Champ(sLigne, 0, 9), Champ(sLigne, 38, 4), Champ(sLigne, 36, 2), Champ(sLigne, 42, 1), Champ(sLigne, 27, 6), oDP, oDR);
					foreach (object oDiag in new object[] { oDP, oDR })
						if (oDiag != DBNull.Value)
							Inserer(oCnx, "T_DIA", new string[] { "NOBS", "DIAG" }, lNobs, oDiag);
					// With vue 211, 2 RUM and 3 DAS, the DAS codes sit at 170, 176 and 182, and
					// the acts begin at 188.
					int iPos = 150 + iNbRum * iLgUM;
					for (int i = 0; i < iNbDas; i++, iPos += 6)
					{
						object oDas = Champ(sLigne, iPos, 6);
						Inserer(oCnx, "T_DAS", new string[] { "NOBS", "DAS" }, lNobs, oDas);
						Inserer(oCnx, "T_DIA", new string[] { "NOBS", "DIAG" }, lNobs, oDas);
					}
					for (int i = 0; i < iNbAct; i++, iPos += iLgAct)
					{
						// The 2-character count goes through Convert.ToInt32, so a blank count
						// stops the import with false.
						Inserer(oCnx, "T_ACT", new string[] { "NOBS", "CODACT", "NBOCC" },
							lNobs, Champ(sLigne, iPos + iPosCode, 7), Convert.ToInt32(sLigne.Substring(iPos + iPosNb, 2)));
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				oCnx.Dispose();
			}
		}
	}
}
