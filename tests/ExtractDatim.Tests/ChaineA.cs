/*
 * Drives module A from its inputs to the exported candidates, with each step calling the one
 * before: ImporterFeuille, Preparer, Verifier, Traiter, then Exporter. The constructor resets the
 * application, then writes the grouping software folder (WGENRSA for status 1, AGRAF otherwise)
 * with its saved input and output archives, the RSS file and the extraction sheet packed as
 * fe.zip. The steps share Trt, Frm, Xml and RSS_def, and the database and folder behind the static
 * Appli, so building a second chain wipes what the first produced.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace ExtractDatim.Tests
{
	// Module A pas à pas, comme le joignent les gestionnaires btnRechFic_Click (btnRechFic1),
	// btnTrtFicReq_Click et btnExportFicEtab_Click ; les dialogues sont remplacés par leurs réponses.
	internal class ChaineA
	{
		/// <summary>
		/// This is the fixed part between the FINESS.year.period. prefix and .in.zip in every saved
		/// archive name, and ImporterFeuille checks that the file it finds carries it.
		/// </summary>
		public const string HORODATE = "15032005143210";
		public readonly string Rep = Appli.Temp();
		public readonly int Statut;
		public readonly TrtDatim Trt = new TrtDatim();
		/// <summary>
		/// Frm is created only after the status 2 configuration update, because it reads the
		/// configuration.
		/// </summary>
		public ExtractDatim Frm;
		/// <summary>
		/// Xml is set by ImporterFeuille and RSS_def by Preparer; both stay null until those steps
		/// run.
		/// </summary>
		public string Groupage, Xml, RSS_def;

		// Dossier du logiciel de groupage (sauvegarde\*.in.zip et *.out.zip) et feuille empaquetée
		public ChaineA(int iStatut, string sFinessRss = Donnees.FINESS, string sRegles = null)
		{
			Appli.Reinit();
			Statut = iStatut;
			// Status 1 uses the WGENRSA layout with ano_rsa.zip; any other status uses AGRAF with
			// ano_rsa_rsfa.zip.
			string sExe = iStatut == 1 ? "WGENRSA" : "AGRAF", sZipUM = iStatut == 1 ? "ano_rsa.zip" : "ano_rsa_rsfa.zip";
			Groupage = Rep + "/" + sExe;
			string sSauv = Groupage + "/sauvegarde/", sPrefixe = Donnees.FINESS + ".2005.1.";
			Directory.CreateDirectory(sSauv);
			// An empty .exe is enough, because the steps look only for its path and folder.
			Appli.Ecrire(Groupage + "/" + sExe + ".exe", "");
			// After the header come four RUMs: RSS 1001 has two (UM 0001 and 0002), and 1002 and
			// 1003 have one each, which makes three stays. The file's FINESS can differ from the
			// sheet's to test the coherence check.
			Appli.Ecrire(Rep + "/rss.txt", "EN-TETE RSS GROUPES " + sFinessRss + "\n"
				+ Donnees.Rum("111", sFinessRss, "1001", "0001", "I10", new string[0], new[] { "DEQP003" }) + "\n"
				+ Donnees.Rum("111", sFinessRss, "1001", "0002", "I10", new[] { "E119" }, new string[0]) + "\n"
				+ Donnees.Rum("111", sFinessRss, "1002", "0001", "J189", new string[0], new string[0]) + "\n"
				+ Donnees.Rum("111", sFinessRss, "1003", "0002", "K359", new[] { "E119" }, new string[0]) + "\n");
			if (iStatut == 1)
				Appli.Zipper(sSauv + sPrefixe + HORODATE + ".in.zip", Rep + "/rss.txt");
			else
			{
				Appli.Ecrire(Rep + "/rsfa.txt", "EN-TETE RSFA\nA\n");
				Appli.Zipper(sSauv + sPrefixe + HORODATE + ".in.zip", Rep + "/rsfa.txt", Rep + "/rss.txt");
			}
			// The file listing the UMs 0001 and 0002 goes into the output archive.
			Appli.Ecrire(Rep + "/" + sPrefixe + "ium", "0001\n0002\n");
			Directory.CreateDirectory(Rep + "/n2");
			Appli.Zipper(Rep + "/n2/" + sZipUM, Rep + "/" + sPrefixe + "ium");
			// With status 1 it is nested one level deeper: out.zip holds n1/ano_rsa.zip, which
			// holds n2/ano_rsa.zip, which holds the UM file.
			if (iStatut == 1)
			{
				// un troisième niveau : ano_rsa.zip dans ano_rsa.zip
				Directory.CreateDirectory(Rep + "/n1");
				Appli.Zipper(Rep + "/n1/" + sZipUM, Rep + "/n2/" + sZipUM);
				Appli.Zipper(sSauv + sPrefixe + HORODATE + ".out.zip", Rep + "/n1/" + sZipUM);
			}
			else
				Appli.Zipper(sSauv + sPrefixe + HORODATE + ".out.zip", Rep + "/n2/" + sZipUM);
			// A null sRegles keeps the default type 2 rules of Donnees.Feuille.
			if (sRegles == null)
				Appli.Ecrire(Rep + "/fe.xml", Donnees.Feuille(Donnees.FINESS, 2005, 1));
			else
				Appli.Ecrire(Rep + "/fe.xml", Donnees.Feuille(Donnees.FINESS, 2005, 1, sRegles));
			// Status 2 also needs SP set to '1'; the AGRAF test expects RecupSP to return 1.
			if (iStatut == 2)
				Assert.True(Appli.BD.doREQ_ACT("UPDATE Config SET StatutEtab = '2', SP = '1'"));
			Frm = new ExtractDatim();
			Assert.True(Frm.bEnregistrePanier(Rep + "/fe.xml", Rep + "/fe.zip", Rep));
		}

		// Feuille importée, statut recopié, dossier du groupage indiqué, traitement trouvé
		public string ImporterFeuille()
		{
			// The export flag is stored as "0" before the import, and Exporter stores "1" once the
			// candidates are written.
			Assert.True(Trt.StockExportOK("0"));
			Assert.True(Trt.VerifFeuillExtract(Rep + "/fe.zip"), Trt.ErrMess);
			// The unpacked sheet must be the only XML file in wks\zip.
			string[] aXml = Directory.GetFiles(Appli.Dossier + "\\wks\\zip", "*.xml");
			Assert.Single(aXml);
			Xml = aXml[0];
			string[] aConf = Trt.tConfig(Xml);
			Assert.True(Frm.CopieStatut());
			Assert.Equal(Statut, Trt.RecupStatut());
			// The Rep column is chosen by status, and the folder gets a trailing backslash.
			Assert.True(Appli.BD.doREQ_ACT("UPDATE Config SET Rep" + (Statut == 1 ? "GENRSA" : "AGRAF") + " = '" + Groupage + "\\'"));
			// LoadConfig returns ';'-separated fields, and the field at index Statut holds the
			// software's .exe path; its folder is everything before the last backslash.
			string sExe = Trt.LoadConfig().Split(';')[Statut];
			string sRepGrp = sExe.Substring(0, sExe.LastIndexOf("\\"));
			// The pattern FINESS.year.period.*.in.zip comes from the sheet's configuration, so
			// exactly one saved archive must match.
			string[] aTrt = Directory.GetFiles(sRepGrp + "\\sauvegarde\\", aConf[0] + "." + aConf[1] + "." + aConf[2] + ".*.in.zip");
			Assert.Single(aTrt);
			Assert.Equal(Donnees.FINESS + ".2005.1." + HORODATE + ".in.zip", Path.GetFileName(aTrt[0]));
			return sRepGrp + "\\sauvegarde\\" + aConf[0] + "." + aConf[1] + "." + aConf[2] + "." + HORODATE + ".in.zip";
		}

		// RSS groupés extraits du traitement choisi, SP et traitement recopiés
		public void Preparer()
		{
			string sTrt = ImporterFeuille();
			Assert.True(Frm.CopieSP());
			// The grouped RSS are taken from the chosen saved archive according to the status;
			// null means they could not be extracted.
			RSS_def = Trt.RecupRSSGroupe(sTrt, Statut);
			Assert.NotNull(RSS_def);
			Assert.True(Frm.CopieTrt(sTrt));
		}

		// Traitement jusqu'à VerifCoher (conversion, transcodage, RSA chargés, contrôle FINESS/année)
		public bool Verifier()
		{
			Preparer();
			return Trt.VerifCoher(RSS_def, Xml, Statut, Trt.RecupSP());
		}

		// Traitement jusqu'au bout : activités de la feuille dans RES_EXTRACT
		public bool Traiter()
		{
			Assert.True(Verifier(), Trt.ErrMess);
			Assert.True(Trt.StockFicInTmp(RSS_def, Appli.Dossier + "\\wks\\rss.txt", false), Trt.ErrMess);
			string sFeuille = File.ReadAllText(Xml, Encoding.Default);
			// Only the last argument changes with the status: 6 for status 2, 1 otherwise.
			return Trt.tt_DATIM(Appli.CnxStr, Appli.Dossier, sFeuille, Appli.Dossier + "\\wks\\rsawks.txt", Donnees.FINESS,
				false, false, false, 1, Statut, 2005, 1, Statut == 2 ? 6 : 1);
		}

		// Candidats exportés hors du dossier du programme, puis dépaquetés
		public string Exporter()
		{
			Assert.True(Traiter(), Trt.ErrMess);
			DataTable dt = Trt.Recup_RSS_Candidat();
			Assert.NotNull(dt);
			// The export folder must be accepted as a destination before anything is exported.
			Assert.True(new ExtractDatim().isThePathCorrect(Rep));
			Assert.True(Trt.Export_RSS_Candidat(dt, Rep + "/SecRssCand.zip"), Trt.ErrMess);
			Assert.True(Trt.StockExportOK("1"));
			DllSecur oSec = new DllSecur();
			Directory.CreateDirectory(Rep + "/cand");
			// The candidate archive is opened with its own key, and the file inside is
			// rsscand.txt.
			Assert.True(oSec.lance_dllExtract_ficsec("<ZIP_KEY>", Rep + "/SecRssCand.zip", Rep + "/cand"), oSec.ErrMess);
			return Rep + "/cand/rsscand.txt";
		}
	}
}
