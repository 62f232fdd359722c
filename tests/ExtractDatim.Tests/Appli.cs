/*
 * Test helpers for the application folder of the test executable. Reinit restores the Access base
 * from a saved copy and removes the wks work folder. The other helpers give an AccesBD on that
 * base, fresh temporary folders, UTF-8 files and flat zip archives. Tests are not run in parallel
 * because they all share this one base.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using QUATEVIA.API.PP.UTILS.BD;
using Xunit;

[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]

namespace ExtractDatim.Tests
{
	// Dossier d'application de l'exe de test : base remise à neuf, dossiers de travail vidés
	internal static class Appli
	{
		public static readonly string Dossier = new FileInfo(Application.ExecutablePath).DirectoryName;
		public static readonly string CnxStr = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + Dossier + "\\bd\\ExtractDatim.mdb";
		public static readonly AccesBD BD = new AccesBD(CnxStr);

		public static void Reinit()
		{
			string sBase = Dossier + "/bd/ExtractDatim.mdb", sOrig = Dossier + "/bd/ExtractDatim.orig";
			// The first call saves the current base as the .orig copy. Every call then copies that
			// copy back, so each test starts from the same data.
			if (!File.Exists(sOrig))
				File.Copy(sBase, sOrig);
			File.Copy(sOrig, sBase, true);
			if (Directory.Exists(Dossier + "/wks"))
				Directory.Delete(Dossier + "/wks", true);
		}

		public static string Temp()
		{
			string s = Path.Combine(Path.GetTempPath(), "ledda_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(s);
			return s;
		}

		public static int Compte(string sSql)
		{
			return Convert.ToInt32(BD.doREQ_SEL(sSql));
		}

		public static void Ecrire(string sFic, string sTexte)
		{
			// Writing UTF-8 without a byte order mark keeps the first line of the file free of
			// leading marker bytes.
			File.WriteAllText(sFic, sTexte, new UTF8Encoding(false));
		}

		public static void Zipper(string sZip, params string[] aFics)
		{
			using (ZipArchive z = ZipFile.Open(sZip, ZipArchiveMode.Create))
				foreach (string s in aFics)
					z.CreateEntryFromFile(s, Path.GetFileName(s));
		}
	}
}
