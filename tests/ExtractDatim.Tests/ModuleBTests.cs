/*
 * Runs module B on the output of a status 1 module A chain. Definitif turns the exported
 * candidates into the controller's definitive file and packs it with DllSecur; Importer unpacks it
 * into wks, checks it and loads T_CTL. The tests then export the control file, list the numbers to
 * control, and check three rejections. Each test gets its own chain because xUnit creates a new
 * instance of the class for every test.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text;
using UtilPOP;
using Xunit;

namespace ExtractDatim.Tests
{
	// Module B comme le joignent btnImportFicCtlTAS_Click, btnExportFicCtl_Click et btnListNumRSS_Click
	public class ModuleBTests
	{
		/// <summary>
		/// The same key packs the definitive file in Definitif and unpacks it in Importer; passing
		/// another key to Definitif produces an archive that does not match.
		/// </summary>
		private const string CLE = "ZIP-SECURITY-KEY-PLACEHOLDER";
		private readonly ChaineA c = new ChaineA(1);
		private readonly string sFicDef = Appli.Dossier + ConfigurationSettings.AppSettings["FicDef"];
		private readonly string sFicRSS = Appli.Dossier + ConfigurationSettings.AppSettings["wksFicRSS"];

		// Fichier définitif du contrôleur : en-tête du fichier candidat, puis les lignes tirées
		// (candidats de l'activité 1 et de l'activité 98) avec n° de tirage et rang avant NUMRSS
		private string Definitif(string sEntete, string sSep, string sCle = CLE)
		{
			string[] aCand = File.ReadAllLines(c.Exporter(), Encoding.Default);
			// A null sEntete keeps the candidate file's own header, so the signature matches.
			StringBuilder sb = new StringBuilder((sEntete ?? aCand[0]) + "\n");
			int iRang = 0;
			foreach (string sLig in aCand)
			{
				string[] a = sLig.Split('|');
				// Only the 8-field lines of activities 1 and 98 are kept, in file order. Each gets
				// the draw number 7 and a rank after field 7, so the first kept line ends
				// |7|1|1001. With an empty sSep the 7 sticks to field 7, which gives nine fields.
				if (a.Length == 8 && (a[2] == "1" || a[2] == "98"))
					sb.Append(string.Join("|", a, 0, 7) + sSep + "7" + "|" + (++iRang) + "|" + a[7] + "\n");
			}
			Directory.CreateDirectory(c.Rep + "/def");
			Appli.Ecrire(c.Rep + "/def/rssdef.txt", sb.ToString());
			Assert.True(new DllSecur().lance_dllCreer_ficsec(sCle, c.Rep + "/SecRssDef.zip", c.Rep + "\\def\\rssdef.txt"));
			return c.Rep + "/SecRssDef.zip";
		}

		// Le fichier dépaqueté dans wks, contrôlé puis importé dans T_CTL
		private bool Importer(string sZip, TrtDatim oTrt)
		{
			DllSecur dll = new DllSecur();
			// A failed unpack copies the DLL's message into oTrt, so a wrong signature is reported
			// like the other errors.
			if (!dll.lance_dllExtract_ficsec(CLE, sZip, Appli.Dossier + ConfigurationSettings.AppSettings["wks"]))
			{
				oTrt.ErrMess = dll.ErrMess;
				return false;
			}
			// ImportCtlDATIM runs only if VerifImportRSS accepts the file.
			return oTrt.VerifImportRSS(sFicDef) && oTrt.ImportCtlDATIM(sFicDef + ".txt");
		}

		[Fact]
		public void FichierDeControleExporte()
		{
			TrtDatim oTrt = new TrtDatim();
			Assert.True(Importer(Definitif(null, "|"), oTrt), oTrt.ErrMess);
			DataTable dt = oTrt.Recup_Fic_Ctl();
			// The three rows are the three drawn lines.
			Assert.Equal(3, dt.Rows.Count);
			Assert.True(oTrt.Export_Fic_Ctl(dt, sFicRSS, c.Rep + "/SecRssCtl.zip", 9, sFicDef), oTrt.ErrMess);
			DllSecur oSec = new DllSecur();
			Directory.CreateDirectory(c.Rep + "/ctl");
			Assert.True(oSec.lance_dllExtract_ficsec("<ZIP_KEY>", c.Rep + "/SecRssCtl.zip", c.Rep + "/ctl"), oSec.ErrMess);
			Assert.Equal(File.ReadAllText(Appli.Dossier + "/wks/um.txt"), File.ReadAllText(c.Rep + "/ctl/um.txt"));
			string[] aCtl = File.ReadAllLines(c.Rep + "/ctl/rssctl.txt", Encoding.Default);
			string[] aRss = File.ReadAllLines(sFicRSS, Encoding.Default);
			string sSign = new ControlIntegrite().CalculVersion(new[] { sFicRSS, Appli.Dossier + "/wks/um.txt" });
			// The header is "1", "2005", "1", "0" and the signature. Each drawn line is followed
			// by the RSS lines of its stay, one per RUM: RSS 1001 takes two lines (indexes 1 and
			// 2), and RSS 1003 its single line at index 4.
			Assert.Equal(new[] {
				"12005" + "1" + "0" + sSign,
				"750000001|0000002|1|Test DATIM|2|01012005|31032005|7|1|" + aRss[1],
				"750000001|0000002|1|Test DATIM|2|01012005|31032005|7|1|" + aRss[2],
				"750000001|0000005|1|Test DATIM|2|01012005|31032005|7|2|" + aRss[4],
				"750000001|0000005|98|Un RSS|1|01012005|31032005|7|3|" + aRss[4] }, aCtl);
		}

		[Fact]
		public void ListeDesNumerosAControler()
		{
			TrtDatim oTrt = new TrtDatim();
			Assert.True(Importer(Definitif(null, "|"), oTrt), oTrt.ErrMess);
			string sListe = Appli.Dossier + ConfigurationSettings.AppSettings["wks"] + "Liste_No_RSS_a_controler.txt";
			Assert.True(oTrt.Aff_Fic_Ctl(oTrt.Recup_Fic_Ctl_Aff(), sFicRSS, sListe), oTrt.ErrMess);
			string sTexte = File.ReadAllText(sListe, Encoding.Default);
			Assert.Contains("FINESS : 750000001", sTexte);
			Assert.Contains("PERIODE TRAITEE : Trimestre 1 de l'année 2005", sTexte);
			// Each line gives the type, the activity number and the quoted RSS number padded to 7;
			// carriage returns are removed first so the check does not depend on line endings.
			Assert.EndsWith("\n2|1|\"1001   \"\n2|1|\"1003   \"\n4|98|\"1003   \"\n", sTexte.Replace("\r", ""));
		}

		[Fact]
		public void ErreursDuFichierDefinitif()
		{
			TrtDatim oTrt = new TrtDatim();
			// en-tête d'un autre passage du module A
			Assert.False(Importer(Definitif("120051000000000000000000000000000000000", "|"), oTrt));
			Assert.Equal("Le fichier indiqué n'est pas celui correspondant au fichier RSS importé dans le premier module.", oTrt.ErrMess);
			// une ligne de neuf champs
			Assert.False(Importer(Definitif(null, ""), oTrt));
			Assert.Equal("Format du fichier incorrect", oTrt.ErrMess);
			// archive faite avec une autre signature
			Assert.False(Importer(Definitif(null, "|", "AUTRE-SIGNATURE"), oTrt));
			Assert.Equal("Signature du fichier d'échange incorrecte", oTrt.ErrMess);
		}
	}
}
