/*
 * Unit tests for pieces of the application taken one at a time: the configuration state of a fresh
 * or corrupted database, text-file import through schema.ini, compiling and running a rules
 * script, loading RSA lines, packing and checking an extraction sheet, RSA conversion, INI files
 * and quarter end dates. Every test starts from the state restored by Appli.Reinit and builds its
 * input files in a folder from Appli.Temp.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using CS_Script;
using Gestion;
using QUATEVIA.API.PP.DATIM.RSA;
using QUATEVIA.API.PP.MCO.DATIM;
using Xunit;

namespace ExtractDatim.Tests
{
	public class BaseTests
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test method, so this reset runs before
		/// every test and no test sees rows or files left by another.
		/// </summary>
		public BaseTests()
		{
			Appli.Reinit();
		}

		[Fact]
		public void NouvelleInstallation_SansExport_Statut1()
		{
			// A fresh database has no export recorded: RechExportOK is false without setting an
			// error message, and the status read back is 1.
			TrtDatim oTrt = new TrtDatim();
			Assert.False(oTrt.RechExportOK());
			Assert.Equal("", oTrt.ErrMess);
			Assert.Equal(1, oTrt.RecupStatut());
		}

		[Fact]
		public void ConfigCorrompue_Signalee()
		{
			// A second row in Config is enough to make the configuration count as corrupted.
			Assert.True(Appli.BD.doREQ_ACT("INSERT INTO Config VALUES (2, '0', '', '', '1', '', '0')"));
			TrtDatim oTrt = new TrtDatim();
			Assert.False(oTrt.RechExportOK());
			Assert.Equal("La table de configuration de la base de données est corrompue", oTrt.ErrMess);
			// The same message comes back from both export methods even with a null table, so the
			// test expects the configuration check to fail before their other arguments are used.
			Assert.False(oTrt.Export_RSS_Candidat(null, "SecRssCand.zip"));
			Assert.Equal("La table de configuration de la base de données est corrompue", oTrt.ErrMess);
			Assert.False(oTrt.Export_Fic_Ctl(null, "", "SecRssCtl.zip", 9, ""));
			Assert.Equal("La table de configuration de la base de données est corrompue", oTrt.ErrMess);
		}

		[Fact]
		public void ImporterFichier_SchemaIniEtCsvAEntete()
		{
			string sRep = Appli.Temp();
			// section du schema.ini : délimité par |, sans en-tête
			Appli.Ecrire(sRep + "/ctl.txt", "750000001|0000002|99|lib|1|01012005|31032005|1|1|1001\n");
			Appli.Ecrire(sRep + "/schema.ini", "[ctl.txt]\nColNameHeader=False\nFormat=Delimited(|)\ncol1=FINESS Char Width 9\ncol2=NUMLIGRSS Char Width 7\ncol3=NACT Char Width 10\ncol4=LIBACT Char Width 255\ncol5=EFF Char Width 10\ncol6=DATEDEB Char Width 8\ncol7=DATEFIN Char Width 8\ncol8=NUMTIRAGE Char Width 10\ncol9=RANG Char Width 10\ncol10=NUMRSS Char Width 7\n");
			// The path uses a backslash while the files were written with a slash; the import must
			// accept the mixed separators.
			Assert.True(Appli.BD.ImporterFichier(sRep + "\\ctl.txt", "T_CTL", 1));
			Assert.Equal("1001", Appli.BD.doREQ_SEL("SELECT NUMRSS FROM T_CTL WHERE NACT='99'"));
			// sans section : virgules et ligne d'en-tête ; le mode 1 vide la table avant
			Appli.Ecrire(sRep + "/tra.txt", "NUMLIGRSS,CLERSA,NUMRSS\n0000002,0000000001,1001\n0000004,0000000002,\"10,02\"\n");
			Assert.True(Appli.BD.ImporterFichier(sRep + "\\tra.txt", "T_TRA", 1));
			// Importing twice in mode 1 still leaves 2 rows, not 4, which shows that mode 1
			// empties the table first.
			Assert.True(Appli.BD.ImporterFichier(sRep + "\\tra.txt", "T_TRA", 1));
			Assert.Equal(2, Appli.Compte("SELECT COUNT(*) FROM T_TRA"));
			Assert.Equal("10,02", Appli.BD.doREQ_SEL("SELECT NUMRSS FROM T_TRA WHERE CLERSA='0000000002'"));
			// A missing file makes the import return false rather than throw.
			Assert.False(Appli.BD.ImporterFichier(sRep + "\\absent.txt", "T_TRA", 0));
		}

		[Fact]
		public void CS_Script_DATIMRules_RemplitRES_RSA_ELUS()
		{
			// The script embeds the live connection string in a verbatim literal and inserts its
			// first Main argument into RES_RSA_ELUS, so ExecuteSource must pass 4 through as
			// iTypEtab.
			string sSource = "using QUATEVIA.API.PP.UTILS.BD;\nclass DATIMRules {\npublic void Main(int iTypEtab,bool bPreSSR,bool bPreLS,bool bPrePSY) {\n"
				+ "AccesBD oACBD=new AccesBD(@\"" + Appli.CnxStr + "\");\n"
				+ "oACBD.doREQ_ACT(\"INSERT INTO RES_RSA_ELUS (NOBS) VALUES (\" + iTypEtab + \")\");\n}\n}\n";
			Assert.True(new CS_Script.CS_Script().ExecuteSource(sSource, 4, false, true, false));
			Assert.Equal(4, Appli.Compte("SELECT NOBS FROM RES_RSA_ELUS"));
			// An unknown identifier makes the source fail to compile, and ExecuteSource returns
			// false instead of throwing.
			Assert.False(new CS_Script.CS_Script().ExecuteSource(sSource.Replace("iTypEtab +", "iInconnu +"), 4, false, true, false));
		}

		[Fact]
		public void DataLoader_Rsa211_DeuxSejours()
		{
			string sRep = Appli.Temp();
			// Stay 1 has an empty DR, one DAS and one act; stay 2 has DR Z511, two DAS and no act.
			Appli.Ecrire(sRep + "/rsa.txt", Donnees.Rsa211(1, "I10", "", new[] { "E119" }, new[] { "DEQP003" }) + "\n"
				+ Donnees.Rsa211(2, "J189", "Z511", new[] { "E119", "I489" }, new string[0]) + "\n");
			Assert.True(new DataLoader(Appli.CnxStr, Appli.Dossier).ImporterFicExt(sRep + "/rsa.txt", "211", 1));
			Assert.Equal(2, Appli.Compte("SELECT COUNT(*) FROM T_RSA WHERE FINESS='750000001' AND ANSOR='2005'"));
			// Only stay 1 has a blank DR, so a blank field is stored as NULL.
			Assert.Equal(1, Appli.Compte("SELECT COUNT(*) FROM T_RSA WHERE DR IS NULL"));
			// The DAS rows are 1 + 2 = 3, two of them for NOBS 2; the act table holds one row,
			// DEQP003 with one occurrence.
			Assert.Equal(3, Appli.Compte("SELECT COUNT(*) FROM T_DAS"));
			Assert.Equal(2, Appli.Compte("SELECT COUNT(*) FROM T_DAS WHERE NOBS=2"));
			Assert.Equal(1, Appli.Compte("SELECT NBOCC FROM T_ACT WHERE NOBS=1 AND CODACT='DEQP003'"));
			Assert.Equal(1, Appli.Compte("SELECT COUNT(*) FROM T_ACT"));
		}

		[Fact]
		public void Panier_AcceptepuisRefuseSiModifie()
		{
			string sRep = Appli.Temp();
			Appli.Ecrire(sRep + "/fe.xml", Donnees.Feuille("750000001", 2005, 1));
			ExtractDatim oFrm = new ExtractDatim();
			Assert.True(oFrm.bEnregistrePanier(sRep + "/fe.xml", sRep + "/panier.zip", sRep));
			TrtDatim oTrt = new TrtDatim();
			Assert.True(oTrt.VerifFeuillExtract(sRep + "/panier.zip"), oTrt.ErrMess);
			Assert.Equal(new[] { "750000001", "2005", "1" }, oTrt.tConfig(Appli.Dossier + "/wks/fe.xml"));

			// Editing the year inside the packed sheet, even to another valid value, is enough to
			// have it rejected as not coming from DATIM.
			Donnees.Modifier(sRep + "/panier.zip", "fe.xml", "2005", "2006");
			Assert.False(oTrt.VerifFeuillExtract(sRep + "/panier.zip"));
			Assert.Equal("La feuille d'extraction ne provient pas de DATIM", oTrt.ErrMess);
		}

		[Fact]
		public void RSA2DATIM_Ligne211()
		{
			string sRep = Appli.Temp();
			string sRsa = Donnees.Rsa211(1, "I10", "", new[] { "E119" }, new[] { "DEQP003", "YYYY600" });
			Appli.Ecrire(sRep + "/rsa.txt", sRsa + "\n");
			Assert.Equal(0, new RSA2DATIM().tt_RSA_DATIM(sRep + "/rsa.txt", sRep));
			string sRtt = File.ReadAllText(sRep + "/rsa_rtt.txt", Encoding.Default).TrimEnd();
			// The converted line keeps the first 150 characters, then each DAS padded to 6
			// characters, then for each act its 7-character code with the following character and
			// the act's last two characters.
			Assert.Equal(sRsa.Substring(0, 150) + "E119  " + "DEQP0031" + "01" + "YYYY6001" + "01", sRtt);
		}

		[Fact]
		public void IniFile_EcritureLectureSuppression()
		{
			Ini.IniFile oIni = new Ini.IniFile(Appli.Temp() + "\\ledda.ini");
			oIni.IniWriteValue("Config", "Statut", "2");
			oIni.IniWriteValue("Config", "SP", "1");
			// Writing an existing key replaces its value rather than adding a second entry.
			oIni.IniWriteValue("Config", "Statut", "1");
			Assert.Equal("1", oIni.IniReadValue("Config", "Statut"));
			Assert.Equal("1", oIni.IniReadValue("Config", "SP"));
			// A null value removes the key, and a null key removes the whole section, so both read
			// back as empty strings.
			oIni.IniWriteValue("Config", "SP", null);
			Assert.Equal("", oIni.IniReadValue("Config", "SP"));
			Assert.Equal("1", oIni.IniReadValue("Config", "Statut"));
			oIni.IniWriteValue("Config", null, null);
			Assert.Equal("", oIni.IniReadValue("Config", "Statut"));
		}

		[Fact]
		public void CalculDateFin_TrimestreEtErreur()
		{
			Fonctions oFct = new Fonctions();
			// With true the date comes back as dd/MM/yyyy, with false as ddMMyyyy; quarter 3 ends
			// 30/09 and quarter 1 ends 31/03.
			Assert.Equal("30/09/2005", oFct.CalculDateFin("2005", "3", true));
			Assert.Equal("31032005", oFct.CalculDateFin("2005", "1", false));
			// Period 5 is not a quarter: the result is null and the reason is left in ErrMess.
			Assert.Null(oFct.CalculDateFin("2005", "5", true));
			Assert.Equal("Format incorrect", oFct.ErrMess);
		}
	}
}
