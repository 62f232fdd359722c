/*
 * Test data: fixed-width RSA and RUM lines built by laying fields into a space-filled character
 * array at set offsets, an extraction sheet in XML with one activity of each type, and an in-place
 * edit of a text entry inside a zip archive.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace ExtractDatim.Tests
{
	// Données de test : lignes de RSA et de RUM aux positions du format, feuille d'extraction
	internal static class Donnees
	{
		public const string FINESS = "750000001";

		/// <summary>
		/// The field overwrites the array from iPos; a field running past the end makes CopyTo
		/// throw.
		/// </summary>
		private static void Poser(char[] a, int iPos, string s)
		{
			s.CopyTo(0, a, iPos, s.Length);
		}

		// RSA vue 211 d'un RUM (UM 0001)
		public static string Rsa211(int iNobs, string sDP, string sDR, string[] aDas, string[] aActes)
		{
			// Length is 160 plus 6 per DAS plus 21 per act; one DAS and two acts give 160 + 6 + 42
			// = 208.
			char[] a = new string(' ', 160 + 6 * aDas.Length + 21 * aActes.Length).ToCharArray();
			// NOBS is written as ten digits, so 1 becomes 0000000001.
			Poser(a, 0, FINESS + "211" + iNobs.ToString("D10") + "111" + "1106M03V000032005");
			Poser(a, 42, "18888");
			// DP and DR are padded to 6 characters each, so an empty DR leaves six spaces at
			// offset 58.
			Poser(a, 50, "01" + sDP.PadRight(6) + sDR.PadRight(6));
			// At offset 144 come the DAS count in 2 digits and the act count in 4: one DAS and two
			// acts give "01" then "0002".
			Poser(a, 144, aDas.Length.ToString("D2") + aActes.Length.ToString("D4") + "0001038888");
			int iPos = 160;
			foreach (string s in aDas) { Poser(a, iPos, s.PadRight(6)); iPos += 6; }
			// Each act is 3 + 7 + 1 + 8 + 2 = 21 characters, which needs a 7-character code such
			// as DEQP003.
			foreach (string s in aActes) { Poser(a, iPos, "001" + s + "1" + "10012005" + "01"); iPos += 21; }
			return new string(a);
		}

		// RUM groupé (formats 109 à 112), n° de RSS en 27, UM en 73, sortie le 15/03/2005
		public static string Rum(string sFormat, string sFiness, string sNumRss, string sUM, string sDP, string[] aDas, string[] aActes)
		{
			// Length is 146 plus 6 per DAS plus 20 per act.
			char[] a = new string(' ', 146 + 6 * aDas.Length + 20 * aActes.Length).ToCharArray();
			// The first four parts take 9 + 3 + 3 + 9 = 24 characters, so the format repeats at 24
			// and the RSS number, padded to 7, starts at 27.
			Poser(a, 0, "1106M03V " + sFormat + "000" + sFiness + sFormat + sNumRss.PadRight(7));
			// The UM starts at 64 + 9 = 73.
			Poser(a, 64, "010119501" + sUM + "03" + "0103200588" + "15032005" + "88" + "75001" + "0000" + "00");
			Poser(a, 110, aDas.Length.ToString("D2") + "00" + aActes.Length.ToString("D2") + sDP.PadRight(6));
			int iPos = 146;
			foreach (string s in aDas) { Poser(a, iPos, s.PadRight(6)); iPos += 6; }
			// Each act is 8 + 7 + 1 + 1 + 1 + 2 = 20 characters, with the date first.
			foreach (string s in aActes) { Poser(a, iPos, "10032005" + s + "1" + "1" + " " + "01"); iPos += 20; }
			return new string(a);
		}

		// Feuille d'extraction : une activité de chaque type 1 à 4
		public static string Feuille(string sFiness, int iAnnee, int iPeriode, string sRegles = "oACBD.doREQ_ACT(\"INSERT INTO RES_RSA_ELUS (NOBS) SELECT DISTINCT NOBS FROM T_DAS WHERE DAS='E119'\");")
		{
			// Each activity is CPT, activity number, type, label and text; the type 2 text is C#
			// rules, and the type 4 text is an RSS number.
			string[][] aActiv = {
				new[] { "1", "99", "1", "Un RSA", "SELECT NOBS FROM T_RSA WHERE LEFT(DP,1)='I' ORDER BY NOBS" },
				new[] { "2", "1", "2", "Test DATIM", sRegles },
				new[] { "3", "2", "3", "Requête libre", "SELECT DISTINCT NOBS FROM T_ACT WHERE CODACT='DEQP003'" },
				new[] { "4", "98", "4", "Un RSS", "1003" } };
			StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" standalone=\"yes\"?>\n<FEUILLE>\n");
			foreach (string[] v in aActiv)
				sb.Append("<FEUIL_EXTR><CPT>" + v[0] + "</CPT><FINESS>" + sFiness + "</FINESS><annee>" + iAnnee + "</annee><periode>" + iPeriode
					+ "</periode><noactiv>" + v[1] + "</noactiv><typactiv>" + v[2] + "</typactiv><effactiv>1</effactiv><libactiv>" + v[3]
					+ "</libactiv><infoactiv>" + SecurityElement.Escape(v[4]) + "</infoactiv></FEUIL_EXTR>\n");
			return sb.Append("</FEUILLE>\n").ToString();
		}

		// Remplace un texte dans un fichier d'une archive
		public static void Modifier(string sZip, string sEntree, string sAvant, string sApres)
		{
			using (ZipArchive z = ZipFile.Open(sZip, ZipArchiveMode.Update))
			{
				ZipArchiveEntry e = z.GetEntry(sEntree);
				string s;
				using (StreamReader r = new StreamReader(e.Open(), Encoding.Default))
					s = r.ReadToEnd();
				// The entry is deleted, then created again under the same name, so the archive
				// holds only the edited text.
				e.Delete();
				using (StreamWriter w = new StreamWriter(z.CreateEntry(sEntree).Open(), Encoding.Default))
					w.Write(s.Replace(sAvant, sApres));
			}
		}
	}
}
