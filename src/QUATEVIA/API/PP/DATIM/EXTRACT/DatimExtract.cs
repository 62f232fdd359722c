using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.DATIM.EXTRACT
{
	/// <summary>
	/// Description résumée de DatimExtract.
	/// </summary>
	internal class DatimExtract
	{
		/// <summary>
		/// Cette fonction génère le string à compiler à partir de la colonne de règles 
		/// renseignée par l'utilisateur
		/// </summary>
        /// <param name="sConnStr"></param>
        /// <param name="asTabRegles"></param>
		/// <returns></returns>
		private string GetRulesString(string asTabRegles ,string sConnStr)
		{
			// Builds the C# source of a DATIMRules class whose Main is compiled and run by
			// CS_Script. The rule text is pasted verbatim inside Main, after oDE, oACBD, the sAbs
			// strings, sNbRSA and sDenomH2490 are declared, so rules can use them.
			StringBuilder sBuild = new StringBuilder("");
			sBuild.Append("using System;\n");
			sBuild.Append("using System.IO;\n");
			sBuild.Append("using System.Configuration;\n");
			sBuild.Append("using QUATEVIA.API.PP.MCO.DATIM;\n");
			sBuild.Append("using QUATEVIA.API.PP.UTILS.BD;\n");			
			sBuild.Append("class DATIMRules\n");
			sBuild.Append("{\n");
			sBuild.Append("public void Main(int iTypEtab,bool bPreSSR,bool bPreLS,bool bPrePSY)\n");
			sBuild.Append("{\n");
			sBuild.Append("//INITIALISATIONS\n");
			sBuild.Append("DATIMEngine oDE=new DATIMEngine(@\"" + sConnStr + "\",iTypEtab);\n");			
			sBuild.Append("AccesBD oACBD=new AccesBD(@\"" + sConnStr + "\");\n");
			// These CREATE INDEX statements repeat ones issued in init_tt. Their results are not
			// checked, so the script continues if an index already exists.
			sBuild.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxGHM ON T_RSA(GHMGENRSA)\");\n");
			sBuild.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxDP ON T_RSA(DP) WITH IGNORE NULL\");\n");
			sBuild.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxDR ON T_RSA(DR) WITH IGNORE NULL\");\n");
			sBuild.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxDAS ON T_DAS(DAS)\");\n");
			sBuild.Append("//Absence de SSR, LS, PSY\n");
			sBuild.Append("string sAbsSSR, sAbsLS, sAbsPSY;\n");
			sBuild.Append("sAbsSSR=sAbsLS=sAbsPSY=\"true\";\n");
			sBuild.Append("if (bPreSSR)\n");
			sBuild.Append("  sAbsSSR=\"false\";\n");
			sBuild.Append("if (bPreLS)\n");
			sBuild.Append("  sAbsLS=\"false\";\n");
			sBuild.Append("if (bPrePSY)\n");
			sBuild.Append("  sAbsPSY=\"false\";\n");
			sBuild.Append("//Nombre de RSA\n");
			sBuild.Append("int iNbRSA=Convert.ToInt32(oACBD.doREQ_SEL(\"SELECT COUNT(T_RSA.NOBS) FROM T_RSA\"));\n");
			// A zero count becomes "1." so a rule using it as a divisor never gets zero. Otherwise
			// the count gets a trailing dot, e.g. 250 RSA gives "250.".
			sBuild.Append("string sNbRSA=\"\";\n");
			sBuild.Append("if (iNbRSA==0)\n");
			sBuild.Append("  sNbRSA=\"1.\";\n");
			sBuild.Append("else\n");
			sBuild.Append("  sNbRSA=iNbRSA.ToString()+\".\";\n");
			sBuild.Append("//Effectif hors 24/90\n");
			// Counts only RSA whose GHM does not start with 24 or 90. A zero count is replaced by
			// "1." in the same way as sNbRSA.
			sBuild.Append("int iDenomH2490=Convert.ToInt32(oACBD.doREQ_SEL(\"SELECT COUNT(T_RSA.NOBS) FROM T_RSA WHERE (LEFT(T_RSA.GHMGENRSA,2) NOT IN ('24','90'))\"));\n");
			sBuild.Append("string sDenomH2490=\"\";\n");
			sBuild.Append("if (iDenomH2490==0)\n");
			sBuild.Append("  sDenomH2490=\"1.\";\n");
			sBuild.Append("else\n");
			sBuild.Append("  sDenomH2490=iDenomH2490.ToString()+\".\";\n");
			sBuild.Append("//LES TESTS \n");
			sBuild.Append("//-------------------------------------------\n");
			sBuild.Append(asTabRegles);
			sBuild.Append("\n");
			sBuild.Append(" }\n");
			sBuild.Append("}\n");
			return sBuild.ToString();
		}
		/// <summary>
		/// Cette fonction importe le fichier de RSA
		/// </summary>
        /// <param name="sNomFicRSA"></param>
        /// <param name="iYear"></param>
        /// <param name="sConnStr"></param>
        /// <param name="sRepTrav"></param>
		/// <returns></returns>
		public bool import_RSA(string sNomFicRSA,Int32 iYear,string sConnStr,string sRepTrav)
		{
            QUATEVIA.API.PP.MCO.DATIM.DataLoader oD = new QUATEVIA.API.PP.MCO.DATIM.DataLoader(sConnStr, sRepTrav);
			string sVueExtract;
			// 2004 selects view "210", and every other year selects "211".
			if (iYear==2004)
			{
				sVueExtract="210";
			}
			else
			{
				sVueExtract="211";
			}
			bool bRet=oD.ImporterFicExt(sNomFicRSA,sVueExtract,1);
			return bRet;
		}
		/// <summary>
		/// Cette fonction génère la feuille d'extractions dans la table FEUIL_EXTR
		/// </summary>
        /// <param name="sRepTrav"></param>
        /// <param name="sConnStr"></param>
        /// <param name="sFeuillExtract"></param>
        /// <param name="sNomFicRSA"></param>
        /// <param name="iYear"></param>
		/// <returns></returns>		
		private Int32 init_tt(string sRepTrav,string sConnStr,string sFeuillExtract,string sNomFicRSA,Int32 iYear)
		{
			Int32 iNbAct;
            QUATEVIA.API.PP.UTILS.BD.AccesBD oB = new QUATEVIA.API.PP.UTILS.BD.AccesBD(sConnStr);
			//On supprime les enregistrements dans la table FEUIL_EXTR
            if (!oB.doREQ_ACT("DELETE * FROM FEUIL_EXTR"))
			{
				return(1);
			}
			//Ecriture de la feuille d'extraction en fichier xml
			StreamWriter oS=null;
			try
			{
				// File.Delete does not throw when the file is absent, so the first run gets past
				// this line.
				File.Delete(sRepTrav + "\\wks\\feuil_extr.xml");
				oS=new StreamWriter(sRepTrav	+ "\\wks\\feuil_extr.xml",false,System.Text.Encoding.Default);
				oS.WriteLine(sFeuillExtract);
				oS.Close();
			}
			catch
			{
				return(2);
			}
			//Chargement des enregistrements
			DataSet	Ods	= new DataSet();
			DataSet	OdsSrc = new DataSet();
			OleDbConnection	OleDbConnect = new OleDbConnection(sConnStr);
			//Chagement de la table FEUIL_EXTR
			OleDbDataAdapter odda = new OleDbDataAdapter("SELECT * FROM FEUIL_EXTR ORDER BY CPT",sConnStr);
			//variable de commande	
			OleDbCommand OleDbCmd =	new	OleDbCommand("INSERT INTO FEUIL_EXTR (CPT,FINESS,annee,periode,noactiv,typactiv,effactiv,libactiv,infoactiv) VALUES (@CPT,@FINESS,@annee,@periode,@noactiv,@typactiv,@effactiv,@libactiv,@infoactiv)", OleDbConnect);
			try
			{
				//on met le schéma dans odsSrc
				OdsSrc.ReadXmlSchema(sRepTrav + "\\sys\\sch\\feuil_extr.xsd");
				//on lit le fichier feuil_extr.xml dans ODSSrc
				OdsSrc.ReadXml(sRepTrav + "\\wks\\feuil_extr.xml");
				//on remplit la table feuil_extr					
                odda.Fill(Ods, "FEUIL_EXTR");
				//Récuparation des valeurs de FEUIL_EXTR à l'aide des variables de commande
				OleDbCmd.Parameters.Add("@CPT", OleDbType.SmallInt,	0, "CPT");
				OleDbCmd.Parameters.Add("@FINESS", OleDbType.VarChar, 9,"FINESS");
				OleDbCmd.Parameters.Add("@annee", OleDbType.SmallInt, 0,	"annee");
				OleDbCmd.Parameters.Add("@periode",	OleDbType.SmallInt, 0, "periode");
				OleDbCmd.Parameters.Add("@noactiv",	OleDbType.SmallInt, 0, "noactiv");
				OleDbCmd.Parameters.Add("@typactiv", OleDbType.SmallInt,0,"typactiv");
				OleDbCmd.Parameters.Add("@effactiv", OleDbType.Double,0,"effactiv");
				OleDbCmd.Parameters.Add("@libactiv", OleDbType.VarChar,255,"libactiv");
				OleDbCmd.Parameters.Add("@infoactiv", OleDbType.LongVarChar,65535,"infoactiv");
				//saisie après la requête sur la lignes sélectionnées à l'aide des variables de commandes
				odda.InsertCommand=OleDbCmd;
                // Rows read from the XML stay in the Added state through Merge, so Update sends
                // each one through InsertCommand. FEUIL_EXTR was emptied first, so only these rows
                // end up in it.
                Ods.Merge(OdsSrc);
                odda.Update(Ods, "FEUIL_EXTR");
				Ods.AcceptChanges();
				//Compte du nbre d'activités
                iNbAct = Convert.ToInt32(oB.doREQ_SEL("SELECT COUNT(*) FROM FEUIL_EXTR WHERE (((FEUIL_EXTR.TYPACTIV) IN (1,2,3)))"));
				// Indexes are only built when at least one activity of type 1, 2 or 3 exists.
				if (iNbAct>0)
				{
					//Indexation sur les RSA
                    oB.doREQ_ACT("CREATE INDEX idxNOBSRSA ON T_RSA(NOBS)");
					//Indexation sur les DIAG
                    oB.doREQ_ACT("CREATE INDEX idxNOBSDIA ON T_DIA(NOBS)");
					//Indexation sur les ACTES
                    oB.doREQ_ACT("CREATE INDEX idxNOBSACT ON T_ACT(NOBS)");
					//Met a jour le DP de facon a ne pas avoir de NULL a l'index
                    oB.doREQ_ACT("UPDATE T_RSA SET DP='      '  WHERE DP IS NULL");
					//Indexation sur les RSA
                    oB.doREQ_ACT("CREATE INDEX idxGHM ON T_RSA(GHMGENRSA)");
                    oB.doREQ_ACT("CREATE INDEX idxDP ON T_RSA(DP) WITH IGNORE NULL");
                    oB.doREQ_ACT("CREATE INDEX idxDR ON T_RSA(DR) WITH IGNORE NULL");
					//Indexation sur les DAS
                    oB.doREQ_ACT("CREATE INDEX idxDAS ON T_DAS(DAS)");
					//Indexation sur les ACTES
                    oB.doREQ_ACT("CREATE INDEX idxCODACT ON T_ACT(CODACT)");
				}
				return(0);
			}
			catch
			{
				return(3);
			}
			finally
			{
				OdsSrc.Dispose();
				Ods.Dispose();
				OleDbCmd.Dispose();
				odda.Dispose();
				OleDbConnect.Dispose();
			}
		}
		/// <summary>
		/// Cette fonction génère les enregistrements du résultat de l'extraction
		/// dans la table RES_EXTRACT	
		/// </summary>
        /// <param name="sConnStr"></param>
        /// <param name="sRepTrav"></param>
        /// <param name="sFeuillExtract"></param>
        /// <param name="sNomFicRSA"></param>
        /// <param name="sFINESS"></param>
        /// <param name="bSSR"></param>
        /// <param name="bLS"></param>
        /// <param name="bPSY"></param>
        /// <param name="iChampPMSI"></param>
        /// <param name="iStatut"></param>
        /// <param name="iYear"></param>
        /// <param name="iPeriod"></param>
        /// <param name="iTypEtab"></param>
		/// <returns></returns>
		public Int32 tt_FeuillExtract(string	 sConnStr,
			string	 sRepTrav,
			string	 sFeuillExtract,
			string	 sNomFicRSA,
			string	 sFINESS,
			bool	 bSSR,
			bool	 bLS,
			bool	 bPSY,
			Int32 	 iChampPMSI,
			Int32 	 iStatut,
			Int32 	 iYear,
			Int32 	 iPeriod,
			Int32 	 iTypEtab)
		{
			// Codes 1 to 3 from init_tt are passed through. This method adds 5 for an unknown
			// typactiv and 6 for a failed rules script. Rows from earlier activities remain in
			// RES_EXTRACT when it stops early.
			Int32 iRet = init_tt(sRepTrav,sConnStr,sFeuillExtract,sNomFicRSA,iYear);
			if (iRet!=0)
			{
				return(iRet);
			}
			//On ouvre la BD
			OleDbConnection	OleDbConnect = new OleDbConnection(sConnStr);
			OleDbCommand	OleDbCmd = new OleDbCommand();
			try
			{
				CS_Script.CS_Script oCS = new	CS_Script.CS_Script();
				OleDbConnect.Open();
				OleDbCmd.Connection	=	OleDbConnect;
				OleDbCmd.CommandText= "SELECT * FROM FEUIL_EXTR ORDER BY CPT";
				var oLect	=	OleDbCmd.ExecuteReader();
				string sReq="";
                QUATEVIA.API.PP.UTILS.BD.AccesBD oB = new QUATEVIA.API.PP.UTILS.BD.AccesBD(sConnStr);
				try
				{
					//on vide res_extract avant chaque execution
					oB.doREQ_ACT("DELETE * FROM RES_EXTRACT");
					// Activities run in CPT order, and every inserted row is tagged with its
					// activity's CPT.
					while (oLect.Read())
					{
						Int32 iActiv=Convert.ToInt32(oLect["typactiv"]);
						switch (iActiv)
						{
							case 1:
								// cas d'une requete simple sur les	RSA
								sReq="INSERT INTO RES_EXTRACT (NOBS,CPT) SELECT FIRST(NOBS),"+oLect["CPT"]+" FROM ("+oLect["infoactiv"].ToString()+")DERIVEDTBL";
								break;
							case 2:
								//cas des conditions sur les RSA
								//on vide la tables des rsa eligibles
								oB.doREQ_ACT("DELETE * FROM RES_RSA_ELUS");
								if (oCS.ExecuteSource(GetRulesString(oLect["infoactiv"].ToString(),sConnStr),iTypEtab,bSSR,bLS,bPSY)==false)
								{
									return(6);
								}
								sReq="INSERT INTO RES_EXTRACT (NOBS,CPT) SELECT NOBS,"+oLect["CPT"]+" FROM RES_RSA_ELUS";
								break;
							case 3:
								sReq="INSERT INTO RES_EXTRACT (NOBS,CPT) SELECT NOBS,"+oLect["CPT"]+" FROM ("+oLect["infoactiv"].ToString()+")DERIVEDTBL";
								break;
							case 4:
								//Cas des questions de rapprochements entre la table T_TRA provenant du fichier TRAKAREHA et les RSA
								string sCPT=oLect["CPT"].ToString();
								// Links T_TRA rows to the FEUIL_EXTR row with this CPT by matching
								// trimmed INFOACTIV to NUMRSS. CLERSA is converted to a long for
								// NOBS.
								sReq="INSERT INTO RES_EXTRACT (CPT,NOBS) SELECT "+sCPT+", CLNG(CLERSA)FROM FEUIL_EXTR,T_TRA WHERE (CPT="+sCPT+") AND TRIM$(INFOACTIV) = NUMRSS";						
								break;
							default:
								return(5);
						}
						oB.doREQ_ACT(sReq);
					}
					oLect.Close();
					return(0);
				}
				finally
				{
					// Also runs on the early returns 5 and 6, so the reader is closed on every
					// path.
					oLect.Close();
				}
			}
			finally
			{
				OleDbCmd.Dispose();
				OleDbConnect.Dispose();
			}
		}
	}
}
