/*
 * Runs module A end to end through ChaineA and checks what it produces: the exported candidate
 * file for status 1, the AGRAF chain for status 2, an empty or unconvertible RSS, a FINESS that
 * differs from the sheet, and type 2 rules that do not compile.
 */
using System;
using System.IO;
using System.Text;
using UtilPOP;
using Xunit;

namespace ExtractDatim.Tests
{
	public class ModuleATests
	{
		[Fact]
		public void Statut1_CandidatsExportes()
		{
			ChaineA c = new ChaineA(1);
			string sCand = c.Exporter();
			string[] aLignes = File.ReadAllLines(sCand, Encoding.Default);
			// The signature is computed over the RSS and UM files left in wks, and it closes the
			// header line after status, year, period and "0".
			string sSign = new ControlIntegrite().CalculVersion(new[] { Appli.Dossier + "/wks/rss.txt", Appli.Dossier + "/wks/um.txt" });
			Assert.Equal("1" + "2005" + "1" + "0" + sSign, aLignes[0]);
			// type 1 : RSA 1 ; type 2 : RSA 1 et 3 ; type 3 : RSA 1 ; type 4 : RSS 1003 (RSA 3)
			string[] aRangs = new string[aLignes.Length - 1];
			Array.Copy(aLignes, 1, aRangs, 0, aRangs.Length);
			Array.Sort(aRangs, StringComparer.Ordinal);
			Assert.Equal(new[] {
				"750000001|0000002|1|Test DATIM|2|01012005|31032005|1001",
				"750000001|0000002|2|Requête libre|1|01012005|31032005|1001",
				"750000001|0000002|99|Un RSA|1|01012005|31032005|1001",
				"750000001|0000005|1|Test DATIM|2|01012005|31032005|1003",
				"750000001|0000005|98|Un RSS|1|01012005|31032005|1003" }, aRangs);
			// The export flag stored by Exporter is read back by a new instance.
			Assert.True(new TrtDatim().RechExportOK());
		}

		[Fact]
		public void Statut2_AGRAF_DeuxFichiers()
		{
			ChaineA c = new ChaineA(2);
			Assert.True(c.Traiter(), c.Trt.ErrMess);
			Assert.Equal(1, c.Trt.RecupSP());
			// Three RSS give three RSA, and the five results match the five lines of the status 1
			// export.
			Assert.Equal(3, Appli.Compte("SELECT COUNT(*) FROM T_RSA"));
			Assert.Equal(5, Appli.Compte("SELECT COUNT(*) FROM RES_EXTRACT"));
		}

		[Fact]
		public void Statut2_AnneeSansTable_SortieVide()
		{
			ChaineA c = new ChaineA(2);
			c.Preparer();
			string sSor = Appli.Dossier + "/wks/rsawks.txt";
			// No converter exists for 2006, so the conversion fails and reports that no DLL can
			// anonymise the file.
			Assert.False(c.Trt.TransfRSSVersRSA(c.RSS_def, sSor, true, 2, 1, "1", "2006"));
			Assert.Equal("Aucune dll présente ne permet l'anonymisation de votre fichier de RSS.", c.Trt.ErrMess);
			// RSS sans séjour : le convertisseur écrit une sortie vide
			Appli.Ecrire(c.Rep + "/vide.txt", "EN-TETE RSS GROUPES\n");
			// A file with only a header line converts without error into an empty file.
			Assert.True(c.Trt.TransfRSSVersRSA(c.Rep + "/vide.txt", sSor, true, 2, 1, "1", "2005"), c.Trt.ErrMess);
			Assert.Equal(0, new FileInfo(sSor).Length);
		}

		[Fact]
		public void FinessDiscordant_Refuse()
		{
			// The RSS carries 750000002 while the sheet carries 750000001.
			ChaineA c = new ChaineA(1, "750000002");
			Assert.False(c.Verifier());
			Assert.Equal("Incohérence entre le fichier de RSS et la feuille d'extraction DATIM (FINESS/Période discordants)", c.Trt.ErrMess);
		}

		[Fact]
		public void ActiviteType2NonCompilable_Arrete()
		{
			// The rules fail to compile, so tt_DATIM stops and reports the type 2 activity.
			ChaineA c = new ChaineA(1, Donnees.FINESS, "oACBD.inconnu();");
			Assert.False(c.Traiter());
			Assert.Equal("Pb d'exécution activité type 2", c.Trt.ErrMess);
		}
	}
}
