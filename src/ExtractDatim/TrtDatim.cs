using System;
using System.IO;
using any2csv;
using QUATEVIA.API.PP.DATIM.EXTRACT;
using QUATEVIA.API.PP.UTILS.BD;
using Gestion;
using System.Xml;
using System.Data;
using UtilPOP;
using System.Text.RegularExpressions;
using System.Text;
using System.Configuration;
using System.Windows.Forms;
using System.Diagnostics;

namespace ExtractDatim
{
    public class TrtDatim
    {
        private FileInfo fi;
        private Fonctions oFct;
		private ControlIntegrite oCtl;

        private string sPathApplication;

        private int nblig=0;
        public String ErrMess;
        public bool bErrLog = false;

        public TrtDatim()
        {
            //Classe de fichier
            fi = new FileInfo(System.Windows.Forms.Application.ExecutablePath);
			sPathApplication = fi.DirectoryName;
            //Objet de fonctions
            oFct = new Fonctions();
			//Objet de dll d'intégrité
            oCtl = new ControlIntegrite();
        }

        public string PathApplication
        {
            get
            {
                return sPathApplication;
            }
        }

        //Fonction stockant le fichier choisi dans un fichier temporaire
        public Boolean StockFicInTmp(string sNomFic, string sNomFicTmp, bool bSupTmp)
        {
            ErrMess = "";
            string sPath = sPathApplication + ConfigurationSettings.AppSettings["wks"];
                       
            //Controle d'éxistence du fichier d'entrée
            if (!File.Exists(sNomFic))
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }

            // Clearing the folder removes every earlier temporary file, which can include the
            // destination path itself.
            if (bSupTmp)
            {
                //Efface les fichiers temporaires
                if (!oFct.DeleteFolder(sPath))
                {
                    ErrMess = "Impossible de supprimer le dossier.";
                    return false;
                }
                //Création du dossier temporaire
                if (!oFct.CreateFolder(sPath))
                {
                    ErrMess = "Impossible de créer le dossier.";
                    return false;
                }
            }

            // This second existence check catches a file removed while the temporary folder was
            // being cleared.
            if (File.Exists(sNomFic))
            {
                //Stockage du fichier d'entrée dans le fichier temporaire
                File.Copy(sNomFic, sNomFicTmp, true);
            }
            else
            {
                ErrMess = "Copie dans le fichier temporaire impossible.";
                return false;
            }
            return true;
        }

        //Stockage des signatures RSS et la configuration de l'établissement ainsi que la ControlVersion
        public Boolean StockSignRSSFic(String[] sFileCtlVer)
        {
            ErrMess = "";
            //répertoire temporaire de M0
            string sPathCtlVer = sPathApplication + ConfigurationSettings.AppSettings["CtlVerDir"];
            string sFicCtlVer = sPathApplication + ConfigurationSettings.AppSettings["CtlVerFile"];
            //Controle d'éxistence des fichiers d'entrée
            if (sFileCtlVer == null)
            {
                ErrMess = "Liste de fichiers inexistante";
                return false;
            }
            foreach (String sfic in sFileCtlVer)
            {
                if (sfic == "" || sfic == null)
                {
                    ErrMess = "Un des fichiers de la liste est invalide";
                    return false;
                }
                if (!oFct.Exist(sfic))
                {
                    ErrMess = "Le fichier : " + sfic + " est introuvable";
                    return false;
                }
            }

            //Efface les fichiers temporaires de control de m0
            if (oFct.ExistFolder(sPathCtlVer))
            {
                oFct.DeleteFolder(sPathCtlVer);
            }


            //Création du dossier temporaire
            oFct.CreateFolder(sPathCtlVer);
            //Stockage des signatures dans le fichier ctlver.txt
            StreamWriter objWriter = new StreamWriter(sFicCtlVer, false, Encoding.Default);
            // One signature is computed over all the given files and stored; VerifImportRSS
            // recomputes it later over the stays and UM files and compares the two.
            objWriter.WriteLine(oCtl.CalculVersion(sFileCtlVer));
            objWriter.Close();

            return true;
        }


        //transfert des rss en entrée vers le fichier du rsa correspondant nécessaire aux controles de traitements
        public Boolean TransfRSSVersRSA(string sFicPathEnt, string sFicPathSor, bool bNouvRSS, int iStatut, int iSoinsP, string sTrim, string sAnnee)
        {
            ErrMess = "";
            bErrLog = false;
            CDllGenrsa oCall = new CDllGenrsa();
            string sFileTrans = sPathApplication + ConfigurationSettings.AppSettings["FicTrans"];
            string sFicTab = null;
            short iDll = -1;
            //fichier de log de la dll Genrsa
            string sFicLog = sPathApplication + ConfigurationSettings.AppSettings["FicLog"];
            //fichier des unités médicales incohérentes de la dll Genrsa
            string sFicDiff = sPathApplication + ConfigurationSettings.AppSettings["FicDiff"];
            //fichier d'erreur de mise à jour de la pertinence pour les tables JAVA
            string sFicErr = sPathApplication + ConfigurationSettings.AppSettings["FicErr"];
            //fichier temporaire obligatoire de la dll Genrsa
            string sFicRes = sPathApplication + ConfigurationSettings.AppSettings["FicRes"];
            //répertoire temporaire de work
            string sRepwks = sPathApplication + ConfigurationSettings.AppSettings["wks"];
            //consitution d'un fichier temporaire inutile au traitement mais obligatoire dans le traitement genrsa pour les rss sauvegardés
            string sFicTmp = sRepwks + "tmp.txt";

            string sVerGenrsa = "";

            //Récupération du fichier d'UM
            if (!RecupUm(RecupTrtChoisi(), iStatut))
            {
                ErrMess += ". La récupération du fichier d'UM a échoué.";
                return false;
            }

            string sFicUm = sPathApplication + ConfigurationSettings.AppSettings["FicUM"];

            //résultat de la dll
            int ll_retour = -1;
            //création du dossier de travail
            if (!oFct.CreateFolder(sRepwks))
            {
                ErrMess = "Impossible de créer le dossier de travail.";
                return false;
            }
            //Controle d'éxistence des fichiers de sortie
            if (sFicPathSor == "" || sFicPathSor == null)
            {
                ErrMess = "Le fichier " + sFicPathSor + " invalide.";
                return false;
            }
            try
            {
                //On efface les fichiers de sortie s'ils éxistent
                File.Delete(sFicPathSor);
                File.Delete(sFileTrans);
                File.Delete(sFicLog);
                File.Delete(sFicDiff);
                File.Delete(sFicErr);
                File.Delete(sFicRes);
                File.Delete(sFicTmp);
            }
            catch
            {
                ErrMess = "Impossible de supprimer un ou plusieurs fichiers temporaires.";
                return false;
            }

            //Paramétrage pour l'appel de la dll selon le statut (Privé ou public), s'il s'agit de RSS sauvegardé, de soins palliatifs et du trimestre traité
            bErrLog = false;
            if (iStatut == 1)
            {
                //controle Etab et dates NGAP
                if (bNouvRSS)
                {
                    sVerGenrsa = "";
                    // The period and year are joined as text, so "12005" means period 1 of 2005.
                    // Only the periods of 2005 choose a dated table and mode; every other year
                    // uses the default table directory with iDll left at -1.
                    switch (sTrim + sAnnee)
                    {
                        case "12005":
                        case "22005":
                            sFicTab = sPathApplication + ConfigurationSettings.AppSettings["TabDGFT2"];
                            iDll = 1;
                            break;
                        case "32005":
                            sFicTab = sPathApplication + ConfigurationSettings.AppSettings["TabDGFT4"];
                            iDll = 1;
                            break;
                        case "42005":
                            sFicTab = sPathApplication + ConfigurationSettings.AppSettings["TabDGFT4"];
                            iDll = 2;
                            sVerGenrsa = "9.9.3";
                            break;
                        default:
                            sFicTab = sPathApplication + ConfigurationSettings.AppSettings["RepTab"];
                            break;
                    }
                    ll_retour = oCall.lance_DllGenrsa(iDll, sFicPathEnt, sFicPathSor, sFicTab, sFicUm, sFileTrans, sFicLog, sFicDiff, sVerGenrsa);
                }
                else
                {
                    sFicTab = sPathApplication + ConfigurationSettings.AppSettings["RepTab"];
                    // The older formats use the fixed DGF\79 table subfolder and the shorter DLL
                    // signature.
                    ll_retour = oCall.lance_DllGenrsa(sFicPathEnt, sFicPathSor, sFicTab + "DGF\\79\\", sFileTrans, sFicLog, sFicDiff);
                }
            }
            else if (iStatut == 2)
            {
                //controle Etab et dates NGAP
                switch (sTrim + sAnnee)
                {
                    case "12005":
                    case "22005":
                    case "32005":
                        sFicTab = sPathApplication + ConfigurationSettings.AppSettings["TabOQNT3"];
                        iDll = 1;
                        break;
                    case "42005":
                        sFicTab = sPathApplication + ConfigurationSettings.AppSettings["TabOQNT4"];
                        iDll = 1;
                        break;
                    default:
                        sFicTab = sPathApplication + ConfigurationSettings.AppSettings["RepTab"];
                        break;
                }

                ll_retour = oCall.lance_DllAgraf(iDll, sFicPathEnt, sFicPathSor, sFicTab, sFileTrans, sFicLog, sFicErr, sFicRes, sFicDiff, iSoinsP);
                //traitement particulier des rss sauvegardés pour les séjours mal classés en attente d'administratif (les 'noms' sont en rsa au lieu de rums)
                // A DLL error that left no output file is reported by the return code below.
                if (ll_retour == 0 || File.Exists(sFicPathSor))
                {
                    if (!StockFicInTmp(sFicPathSor, sFicTmp, false))
                    {
                        return false;
                    }
                    // This reads the copy made just above, because the output file itself is rewritten
                    // in place.
                    FileStream fsIn = new FileStream(sFicTmp, FileMode.Open);
                    StreamReader srIn = new StreamReader(fsIn, Encoding.Default);
                    string sLigneIn = srIn.ReadLine();
                    // A first line of exactly 57 characters is taken as a header and dropped: the
                    // output is rewritten from the temporary copy with everything after that first
                    // line. Any other length, or an empty output, leaves the output unchanged.
                    if (sLigneIn != null && sLigneIn.Length == 57)
                    {
                        StreamWriter objWriter = new StreamWriter(sFicPathSor, false, Encoding.Default);
                        objWriter.Write(srIn.ReadToEnd());
                        objWriter.Close();
                    }
                    srIn.Close();
                }
            }
            else
            {
                ErrMess = "Statut de l'établissement invalide.";
                return false;
            }


            // Codes 6 and 7 set bErrLog: the problems are already written to the log, and VerifRSS
            // then opens the log and goes on instead of stopping. Every other non-zero code stops
            // the chain.
            switch (ll_retour)
            {
                //Erreurs bloquantes
                case -1: //Echec appel de la dll
                    ErrMess = oCall.ErrMess;
                    return false;
                case 1:
                    ErrMess = "Erreur d'implémentation";
                    if (iStatut == 2)
                        ErrMess += " ou valeur du paramètre des soins palliatifs incorrecte : doit etre egale à 0 si indifférencié, 1 si unité médicale ou 2 si lit dédiés";
                    ErrMess += ".";
                    return false;
                case 2:
                    ErrMess = "Erreur d'ouverture ou de création de fichier.";
                    return false;
                case 3:
                    ErrMess = "Capacité du nombre d'unités médicales dépassée.";
                    return false;
                case 4:
                    if (iStatut == 1)
                    {
                        if (bNouvRSS)
                            ErrMess = "Erreur de format (les seuls formats de RSS groupés acceptés sont 111 et 112).";
                        else
                            ErrMess = "Erreur de format (les seuls formats de RSS groupés acceptés sont 107, 108, 109 et 110).";
                    }
                    else if (iStatut == 2)
                        ErrMess = "Erreur de format (les seuls formats de RSS groupés acceptés sont 109, 110, 111 et 112).";
                    return false;
                case 5:
                    ErrMess = "Erreur d'allocation mémoire";
                    return false;
                //Erreurs déjà gérées dans les fichiers txt
                case 6:
                    ErrMess = "Un des RSS a un nombre de RUM supérieur à 25";
                    bErrLog = true;
                    return false;
                case 7:
                    ErrMess = "Format non conforme ou erreur bloquante";
                    bErrLog = true;
                    return false;
                //Autres erreurs
                default:
                    ErrMess = "Erreur d'éxécution";
                    return false;
                case 0:
                    break;
            }
            return true;
        }


        //Procédure d'importation du fichier transcodifié sur T_RSA dans la base mdb
        public bool TranscodIndexRSS(string sNomFicTrans)
        {

            //chemins de la base mdb running, de la chaine de connection à cette base et du repertoire de fichiers tmp ainsi que le chemin du repertoire de formatage de la base
            string sWorkSpaceAccess = sPathApplication + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            string sPathWks = sPathApplication + ConfigurationSettings.AppSettings["bdwks"];
            
            //Importation du fichier de RSS transcodifié dans la table T_TRA            
            string[] sListTables = { "T_TRA" };
            string[] sListFic = { sNomFicTrans };



            if (!File.Exists(sNomFicTrans))
            {
                ErrMess = "Le fichier : " + sNomFicTrans + " est introuvable";
                return false;
            }

            //Supprime les fichiers temporaires d'importation
            if (!oFct.DeleteFolder(sPathWks))
            {
                ErrMess = "Impossible de supprimer le dossier";
                return false;
            }

            //Création du dossier temporaire
            if (!oFct.CreateFolder(sPathWks))
            {
                ErrMess = "Impossible de créer le dossier ";
                return false;
            }
            //importation du fichier de RSS transcodifié
            if (!ImportFileToBase(sWorkSpaceAccess, sConnectString, sListTables, sListFic, sPathWks, fi.DirectoryName + ConfigurationSettings.AppSettings["bdfmt"], null))
                return false;

            return true;
        }

        public Boolean VerifImportRSS(string sFile)
        {
            ErrMess = "";
            string[] sListFic = { sPathApplication + ConfigurationSettings.AppSettings["wksFicRSS"], sPathApplication + ConfigurationSettings.AppSettings["FicUM"] };

            //Controle d'éxistence des fichiers d'entrée
            if (sFile == "" || sFile == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }
            if (!oFct.Exist(sFile))
            {
                ErrMess = "Le fichier : " + sFile + " est introuvable";
                return false;
            }

            //Controle de la cohérence entre le fichier et la première étape
            string sCtlVer = RecupStatut().ToString() + RecupSP().ToString() + oCtl.CalculVersion(sListFic);

            FileStream objFileIn = new FileStream(sFile, FileMode.Open);
            StreamReader objReader = new StreamReader(objFileIn, Encoding.Default);
            // The first line of the file is a header: its first five characters (period and year,
            // as written by the export step) are skipped, and the rest must equal status +
            // palliative-care value + the signature of the stays and UM files computed now. Any
            // change to the header layout in the export must be mirrored here.
            string sLigne = objReader.ReadLine().Substring(5);//On prend en compte que les 3 premiers blocs : statut + sp + ctlversion

            if (sLigne == sCtlVer) //on vérifie que la ctlVersion du RSS en entrée est la même que celle stockée dans la première étape (ensemble rss+statut+soins palliatifs+config)
            {
                //Transfert des données dans un fichier temporaire txt
                StreamWriter objWriter = new StreamWriter(sFile + ".txt", false, Encoding.Default);
                objWriter.Write(objReader.ReadToEnd());
                objWriter.Close();
                objReader.Close();
            }
            else
            {
                ErrMess = "Le fichier indiqué n'est pas celui correspondant au fichier RSS importé dans le premier module.";
                objReader.Close();
                return false;
            }
            return true;
        }

        //Procédure d'importation d'un fichier texte vers la base
        public Boolean ImportFileToBase(string sNomBD, string connectString, string[] sListTables, string[] sListFic, string sRepWks, string sRepFmt, string sep)
        {

            ErrMess = "";
            //Objet d'accés à la base
            AccesBD oBD = new AccesBD(connectString);
            //Objet de la dll de transcodification
            any2csv.AnyToCsv objCall = new AnyToCsv();

            //Controle d'éxistence des fichiers d'entrée
            if (sRepWks == "" || sRepWks == null)
            {
                ErrMess = "Répertoire " + sRepWks + " inexistant ou invalide";
                return false;
            }
            if (!oFct.ExistFolder(sRepWks))
            {
                ErrMess = "Le répertoire : " + sRepWks + " est introuvable";
                return false;
            }
            if (sRepFmt == "" || sRepFmt == null)
            {
                ErrMess = "Répertoire " + sRepFmt + " inexistant ou invalide";
                return false;
            }
            if (!oFct.ExistFolder(sRepFmt))
            {
                ErrMess = "Le répertoire : " + sRepFmt + " est introuvable";
                return false;
            }

            if (sListTables == null)
            {
                ErrMess = "Création de tables impossible";
                return false;
            }

            if (sListFic == null)
            {
                ErrMess = "Aucune référence de fichiers n'existe.Importation impossible.";
                return false;
            }
            foreach (String sfic in sListTables)
            {
                if (sfic == "" || sfic == null)
                {
                    ErrMess = "Un des fichiers de la liste est invalide";
                    return false;
                }
                if (!oFct.Exist(sPathApplication + ConfigurationSettings.AppSettings["bdfmt"] + sfic + ".fmt"))
                {
                    ErrMess = "Le fichier : " + sfic + ".fmt est introuvable";
                    return false;
                }
            }
            foreach (String sfic in sListFic)
            {
                if (sfic == "" || sfic == null)
                {
                    ErrMess = "Un des fichiers de la liste est invalide";
                    return false;
                }
                if (!oFct.Exist(sfic))
                {
                    ErrMess = "Le fichier : " + sfic + " est introuvable";
                    return false;
                }
            }
            try
            {
                string sTable;
                string sFic;
                string sFicTmp;
                //Exportation du fichier à transcoder dans un fichier temporaire formaté
                for (int i = 0; i < sListTables.Length; i++)
                {
                    sTable = sListTables[i];
                    sFic = sListFic[i];
                    // The file name is taken after the last backslash; for example
                    // "C:\\x\\T_CTL.txt" gives "T_CTL.txt".
                    sFicTmp = sFic.Substring(sFic.LastIndexOf("\\") + 1, sFic.Length - (sFic.LastIndexOf("\\") + 1));//fichier tmp dans Database
                    // With a separator, Jet reads the file through the schema.ini written by
                    // SchemaIni. Without one, the any2csv DLL first rewrites the file into the
                    // work folder.
                    if (sep != null)
                    {
                        sFicTmp = sPathApplication + ConfigurationSettings.AppSettings["bdwks"] + sFicTmp;
                        if (!SchemaIni(sFic, sep, sRepFmt + sTable + ".fmt"))
                        {
                            ErrMess = "Erreur lors de l'importation du fichier " + sFic;
                            return false;
                        }
                    }
                    else
                    {
                        sFicTmp = sRepWks + sTable + ".txt";
                        //appel à la dll pour formatage
                        if (objCall.lance_any2csv(sFic, sTable + ".txt", sRepWks, sRepFmt + sTable + ".fmt") != 0)
                        {
                            ErrMess = "Erreur lors de la création de la table " + sTable;
                            return false;
                        }
                    }
                    //Chargement des tables dans Access
                    if (!oBD.ImporterFichier(sFicTmp, sTable, 1))
                    {
                        ErrMess = "Erreur lors de l'importation du fichier " + sFic;
                        return false;
                    }
                }

                return true;
            }
            catch (ArgumentException)
            {
                ErrMess = "Chaine de connection invalide";
                return false;
            }
            catch (NullReferenceException)
            {
                ErrMess = "Aucune référence n'existe pour cet liste";
                return false;
            }
        }
        //Fonction permettant de remplacer le caractère de séparation choisi en ";"
        public Boolean RemplaceSep(string sNomFic, string sep)
        {
            ErrMess = "";
            string sFicOut;
            Boolean trouve;
            //Controle d'éxistence des fichiers d'entrée
            if (sNomFic == "" || sNomFic == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }
            if (!oFct.Exist(sNomFic))
            {
                ErrMess = "Le fichier : " + sNomFic + " est introuvable";
                return false;
            }
            if (sep == "" || sep == null)
            {
                ErrMess = "séparateur inexistant";
                return false;
            }
            //Contrôle de la forme du séparateur
            Regex objNotWholeWordPattern = new Regex("[^a-zA-Z0-9_]");
            // The separator must contain at least one character that is not a letter, digit or
            // underscore; for example "|" passes and "ab" fails.
            trouve = objNotWholeWordPattern.IsMatch(sep);
            if (trouve == false)
            {
                ErrMess = "séparateur '" + sep + "' invalide";
                return false;
            }

            FileStream fsIn = new FileStream(sNomFic, FileMode.Open);
            StreamReader srIn = new StreamReader(fsIn, Encoding.Default);
            // Calcul du fichier de sortie
            sFicOut = sNomFic + ".rep";
            //creation du fichier de sortie
            StreamWriter srOut = new StreamWriter(sFicOut, false, Encoding.Default);

            try
            {
                //remplacement du separateur dans le fichier a transmettre à la dll
                srOut.Write(srIn.ReadToEnd().Replace(sep, ";"));
            }
            catch (System.Exception e)
            {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                return false;
            }
            finally
            {
                srOut.Close();
                srIn.Close();
            }

            //Vérifier existence du fichier de sortie
            if (!oFct.Exist(sFicOut))
            {
                ErrMess = "Création du fichier temporaire impossible";
                return false;
            }
            return true;
        }
        public Boolean VerifFmtCtl(string sNomFic, string sep, string sAdTable)
        {
            // sep is read before any check, so a null or empty separator throws here.
            char delimiter  = sep[0]; //Caractère délimiteur
            ErrMess = "";
            //Controle d'éxistence des fichiers d'entrée
            if (sNomFic == "" || sNomFic == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }
            if (!oFct.Exist(sNomFic))
            {
                ErrMess = "Le fichier : " + sNomFic + " est introuvable";
                return false;
            }
            
            int lignes, nbcol, strLen;
            string strRead, strReadF;
            //Fichier source
            FileStream srcIn = new FileStream(sNomFic, FileMode.Open);
            StreamReader streamIn = new StreamReader(srcIn, Encoding.Default);

            // Vérif headers conformes 
            nbcol = 0;
            // On lit le fichier de table
            StreamReader streamTable = new StreamReader(sAdTable, Encoding.Default);
            //Jusqu'à la fin(strReadF null)
            do {
                // On s'occupe d'un header
                strReadF = streamTable.ReadLine();
                // Retour traité?
                if (strReadF != null){
                    nbcol=nbcol+1;// Dire qu'un en plus
                    }                
                } while (strReadF != null);// Fin de la feuille des headers
            // Fermeture fichier des colonnes
            streamTable.Close();

            // Compte des lignes  
            lignes = 0;  
            try{
                do{
                    // Lire la ligne
                    strRead = streamIn.ReadLine();
                    // Retour lu?
                    if (strRead != null){
                        // Compte lignes
                        lignes = lignes + 1;
                        //Controle du bon formatage du fichier, il ne doit pas avoir les guillements en plus comme dans les fichiers model
                        strLen=strRead.Split(delimiter).Length; 
                        //Le nombre de champs doit correspondre aux headers
                        if (strLen != nbcol)
                        {
                            ErrMess = "Format du fichier incorrect";
                            streamIn.Close();
                            return false;
                        }
                        }
                    //Fichier vide?
                    else if (lignes==0){
                            ErrMess = "Fichier vide";
                            streamIn.Close();
                            return false;
                        }

                    // Lue la ligne
                    } while (strRead != null); // Fin du fichier 
                    return true;

            // Une erreur de gestion de fichiers (accès par exemple) ?
            } catch (System.Exception e) {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                // Fermer fichier entrée (sortie sera fermée soit dans un des if soit par les closes)
                return false;
                } // Fin du traitement du fichier
                finally{
                streamIn.Close();
                    }
        }

        //Fonction de création du fichier de schema permettant le formatage du fichier en entrée
        public Boolean SchemaIni(string sNomFic, string sep, string sFicFmt)
        {
            ErrMess = "";
            string sLigne;
            //Controle d'éxistence des fichiers d'entrée
            if (sNomFic == "" || sNomFic == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }
            if (!oFct.Exist(sNomFic))
            {
                ErrMess = "Le fichier : " + sNomFic + " est introuvable";
                return false;
            }

            //fichier de schema
            string sFicSchema = sPathApplication + ConfigurationSettings.AppSettings["Schema"];
           
            //Copie du fichier d'entrée dans le fichier formaté (suppr des 2 premières lignes : nul + statut pour le module 2)
            string sFicTable = sNomFic.Substring(sNomFic.LastIndexOf("\\") + 1, sNomFic.Length - (sNomFic.LastIndexOf("\\") + 1));
            string sFicTmp = sPathApplication + ConfigurationSettings.AppSettings["bdwks"] + sFicTable;

            // The copy must sit next to schema.ini in the bdwks folder, because Jet applies the
            // section named after the file.
            if (!StockFicInTmp(sNomFic, sFicTmp, false))
            {
                ErrMess = "Copie du fichier : " + sNomFic + " impossible";
                return false;
            }
            FileStream fsIn = new FileStream(sNomFic, FileMode.Open);
            StreamReader srIn = new StreamReader(fsIn, Encoding.Default);

            FileStream fsFmtIn = new FileStream(sFicFmt, FileMode.Open);
            StreamReader srFmtIn = new StreamReader(fsFmtIn, Encoding.Default);

            StreamWriter srOut = new StreamWriter(sFicSchema, false, Encoding.Default);

            srOut.WriteLine("[" + sFicTable + "]");
            srOut.WriteLine("ColNameHeader=False");
            // The delimiter is always "|", whatever sep was passed. The column widths are taken
            // from the third ";"-separated field of each .fmt line.
            srOut.WriteLine("Format=Delimited(" + "|" + ")");
            srOut.WriteLine("MaxScanRows=10");
            srOut.WriteLine("CharacterSet=ANSI");
            int nbcol = 0;
            do
            {
                sLigne = srFmtIn.ReadLine();
                if (sLigne != null)
                {
                    string[] sPrt = sLigne.Split(';');
                    nbcol++;

                    srOut.WriteLine("col" + nbcol + "=" + sPrt[0] + " Char Width " + sPrt[2]);
                }
            } while (sLigne != null);
            srIn.Close();
            srFmtIn.Close();
            srOut.Close();

            if (!File.Exists(sFicSchema))
            {
                ErrMess = "Erreur dans la création du fichier schema";
                return false;
            }
            return true;
        }

        //Procédure permettant de récupérer le catalogue des activités à exporter
        public DataTable Recup_RSS_Candidat()
        {
            //chemins de la base mdb running et de la chaine de connection à cette base
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            //Objet d'accés à la base
            AccesBD oBD = new AccesBD(sConnectString);
            //Nom de la table contenant les RSS candidats
            string sNomTable = "T_CAN";

            ErrMess = "";

            try
            {

                /****Modif pour tenir compte de la procédure d'export DATIM*****/
                //on récupère les informations nécessaires dans la feuille d'extraction (période et année -> dates de début et de fin)
                string sQuery= "SELECT DISTINCT periode, annee FROM FEUIL_EXTR";
                DataTable dTable = oBD.doREQ_SEL_DT(sQuery, "FEUIL_EXTR");
                //Erreur potentielle
                if (dTable == null)
                {
                    ErrMess = "impossible de trouver la feuille d'extraction";
                    return null;
                }
                // Exactly one distinct (period, year) pair is required; an empty sheet or mixed
                // periods stop the export.
                if(dTable.Rows.Count != 1)
                {
                    ErrMess = "les périodes de traitement sont incohérentes";
                    return null;
                }
                string sT = dTable.Rows[0][0].ToString();
                string sA = dTable.Rows[0][1].ToString();
                //Calcul des dates : année ici normale car activité généraliste par opposition aux extractions qui démarrent nécessairement au début de l'année.
                string dateDeb = oFct.CalculDateDeb(sA, false);
                if (dateDeb == null)
                {
                    ErrMess = "Date de début introuvable";
                    return null;
                }
                string dateFin = oFct.CalculDateFin(sA, sT, false);
                if (dateFin == null)
                {
                    ErrMess = "Date de fin introuvable";
                    return null;
                }

                //Le contrôle d'exhaustivité est générique pour les 3 activités donc on supprime les RSS non correspondant à une activités, il s'agit des RSS DATIM ajoutés n'appartenant pas aux activités du trimestre
                sQuery = "DELETE * FROM RES_EXTRACT WHERE NOBS IS NULL";
                if (!oBD.doREQ_ACT(sQuery))
                {
                    ErrMess = "Requête " + sQuery + " impossible à traiter";
                    return null;
                }

                // A failure here is ignored because the table may not exist yet; the SELECT INTO
                // below needs both tables to be absent.
                sQuery = "DROP TABLE TMP1";
                //possibilité d'erreur de suppression car table non créée (pb fichier access corrompu)
                oBD.doREQ_ACT(sQuery);
                sQuery = "DROP TABLE T_CAN";
                //possibilité d'erreur de suppression car table non créée (pb fichier access corrompu)
                oBD.doREQ_ACT(sQuery);


                sQuery = "SELECT RES_EXTRACT.CPT, Count(RES_EXTRACT.NOBS) AS EFF INTO TMP1 FROM RES_EXTRACT GROUP BY RES_EXTRACT.CPT;";
                //Stockage de la requête comptant les rss par feuilles d'extraction
                if (!oBD.doREQ_ACT(sQuery))
                {
                    ErrMess = "Requête " + sQuery + " impossible à traiter";
                    return null;
                }

                // Counts the distinct extraction sheets (CPT) of activity type 4 that have at
                // least one result. This count replaces EFF for every type-4 sheet, so all
                // technical-procedure tests share one total.
                int iNbTests =Convert.ToInt32(oBD.doREQ_SEL("SELECT Count(*)\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM [SELECT DISTINCT( RES_EXTRACT.CPT)\r\n\t\t\t\t\t\t\t\t\t\t\tFROM RES_EXTRACT INNER JOIN FEUIL_EXTR ON RES_EXTRACT.CPT = FEUIL_EXTR.CPT\r\n\t\t\t\t\t\t\t\t\t\t\tWHERE (((FEUIL_EXTR.typactiv)=4))]. AS DERIVEDTBL\r\n\t\t\t\t\t\t\t\t\t\t\t"));
                // Same as above for activity type 1: every type-1 sheet gets the number of type-1
                // sheets that have results.
                int iNbTestsSP =Convert.ToInt32(oBD.doREQ_SEL("SELECT Count(*)\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM [SELECT DISTINCT( RES_EXTRACT.CPT)\r\n\t\t\t\t\t\t\t\t\t\t\tFROM RES_EXTRACT INNER JOIN FEUIL_EXTR ON RES_EXTRACT.CPT = FEUIL_EXTR.CPT\r\n\t\t\t\t\t\t\t\t\t\t\tWHERE (((FEUIL_EXTR.typactiv)=1))]. AS DERIVEDTBL\r\n\t\t\t\t\t\t\t\t\t\t\t"));
                
                //on rajoute les regroupements systématiques pour les activité 4 d'un côté (actes techniques) et 1,2 et 3 (sejours)
                oBD.doREQ_ACT("UPDATE TMP1 SET EFF="+iNbTests.ToString()+" WHERE CPT IN (SELECT CPT FROM FEUIL_EXTR WHERE typactiv=4)");
                oBD.doREQ_ACT("UPDATE TMP1 SET EFF="+iNbTestsSP.ToString()+" WHERE CPT IN (SELECT CPT FROM FEUIL_EXTR WHERE typactiv=1)");


                // The join converts CLERSA with CLng to match the numeric NOBS; a CLERSA value
                // that is not numeric makes the query fail. The start and end dates are inserted
                // as text constants on every row.
                sQuery = "SELECT FEUIL_EXTR.FINESS, T_TRA.NUMLIGRSS, FEUIL_EXTR.noactiv, FEUIL_EXTR.libactiv, TMP1.EFF, '"+dateDeb+"' as DATEDEB, '"+dateFin+"' AS DATEFIN, T_TRA.NUMRSS INTO T_CAN FROM ((RES_EXTRACT INNER JOIN FEUIL_EXTR ON RES_EXTRACT.CPT = FEUIL_EXTR.CPT) INNER JOIN T_TRA ON RES_EXTRACT.NOBS =CLng( T_TRA.CLERSA)) INNER JOIN TMP1 ON RES_EXTRACT.CPT = TMP1.CPT";
                //Requête réunissant les informations sur les RSS participant au résultat en nbr d'individu (et non en nbr de sejours hospit)


                //requête générant le résultat
                if (!oBD.doREQ_ACT(sQuery))
                {
                    ErrMess = "Requête " + sQuery + " impossible à traiter";
                    return null;
                }

                //Récupération du résultat final pour export
                sQuery = "SELECT * FROM " + sNomTable;
                DataTable dtable;
                dtable = oBD.doREQ_SEL_DT(sQuery, sNomTable);
                if (dtable == null)
                {
                    ErrMess = "Table inexistante";
                }
                return dtable;
            }
            catch (System.Exception e)
            {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                return null;
            }
        }

        //Procédure permettant de récupérer le fichier de contrôle(client side)
        public DataTable Recup_Fic_Ctl()
        {
            ErrMess = "";
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            AccesBD oBD = new AccesBD(sConnectString);
            string sNomTable = "T_CTL";

            try
            {
                string sQuery = "SELECT * FROM " + sNomTable;
                DataTable dtable;
                dtable = oBD.doREQ_SEL_DT(sQuery, sNomTable);
                if (dtable == null)
                {
                    ErrMess = "Table inexistante";
                }
                return dtable;
            }
            catch (System.Exception e)
            {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                return null;
            }
        }
        //Procédure permettant de récupérer le fichier de contrôle(client side)
        public DataTable Recup_Fic_Ctl_Aff()
        {
            ErrMess = "";
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            AccesBD oBD = new AccesBD(sConnectString);
            string sNomTable = "T_CTL";

            try
            {
                string sQuery = "SELECT DISTINCT FEUIL_EXTR.typactiv, T_CTL.NACT, T_CTL.NUMRSS FROM FEUIL_EXTR RIGHT JOIN T_CTL ON Cstr(FEUIL_EXTR.noactiv) = T_CTL.NACT ORDER BY FEUIL_EXTR.typactiv, T_CTL.NACT, T_CTL.NUMRSS";
                DataTable dtable;
                dtable = oBD.doREQ_SEL_DT(sQuery, sNomTable);
                if (dtable == null)
                {
                    ErrMess = "Table inexistante";
                }
                return dtable;
            }
            catch (System.Exception e)
            {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                return null;
            }
        }

        public Boolean Export_RSS_Candidat(DataTable dtable, string sZipName)
        {
            ErrMess = "";

            string[] sListFic = { sPathApplication + ConfigurationSettings.AppSettings["wksFicRSS"], sPathApplication + ConfigurationSettings.AppSettings["FicUM"] };

            string sStatut = RecupStatut().ToString();
            if (sStatut == "-1")
                return false;
            string sKey = "<ZIP_KEY>";
            //fichier de sortie
            string sNomFicOut = sPathApplication + ConfigurationSettings.AppSettings["RSSCand"];
            string sSP = "0";
            string sDelim = "|";
            //Calcul fidélité plus safe en passant par le xml (l'utilisateur ne peut pas toucher, ce n'est pas le cas de toutes les valeurs du cartouche)
            string[] sPath = System.IO.Directory.GetFiles(sPathApplication + "\\wks\\zip", "*.xml");
            if (sPath.Length != 1)
            {
                ErrMess = "Feuille d'extraction inexistante ou non unique";
                return false;
            }
            string[] sConf = tConfig(sPath[0]);
            if (sConf == null)
            {
                ErrMess = "Feuille d'extraction inexploitable : format incorrect";
                return false;
            }

            string sAnnee = sConf[1];
            string sPeriode = sConf[2];

            

            //Controle d'éxistence des fichiers d'entrée
            if (sNomFicOut == "" || sNomFicOut == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }

            //écriture dans le fichier d'entrée
            StreamWriter fs;
            fs = new StreamWriter(sNomFicOut, false, Encoding.Default);

            if (dtable == null)
            {
                ErrMess = "Aucune table n'a été trouvée";
                fs.Close();
                return false;
            }
            if (fs == null)
            {
                ErrMess = "Fichier de sortie invalide";
                return false;
            }

            string sCommandString = "SELECT * FROM " + dtable.TableName;

            if (sStatut == "2")
            {
                sSP = Convert.ToString(RecupSP());
            }
            // The header line is period + year + status + palliative-care value (or "0" when the
            // status is not 2) + the signature of the stays and UM files. The import side skips
            // the first five characters, so a period longer than one digit or a year other than
            // four digits would shift the comparison.
            fs.WriteLine(sPeriode + sAnnee + sStatut + sSP + oCtl.CalculVersion(sListFic));

            if (!RemplirFichierSep(fs, dtable.TableName, sCommandString, sDelim))
            {
                fs.Close();
                return false;
            }
            fs.Close();

            // nblig is written by RemplirFichierSep; an empty result was already reported as a
            // failure there.
            if (nblig == -1)
            {
                ErrMess = "Le remplissage du fichier ne s'est pas correctement déroulé.";
                return false;
            }
            else if (nblig == 0)
            {
                System.IO.File.Delete(sNomFicOut);
                ErrMess = "Votre Fichier " + sNomFicOut + " est vide.";
                return false;
            }

            //Zippage du fichier de sortie pour l'envoi...
            DllSecur oZip = new DllSecur();
            // The output file is packed and encrypted into sZipName with the fixed key.
            if (!oZip.lance_dllCreer_ficsec(sKey, sZipName, sNomFicOut))
            {
                ErrMess = oZip.ErrMess;
                return false;
            }
            return true;
        }

        public Boolean Aff_Fic_Ctl(DataTable dTable, string SFicEnt, string sFileName)
        {
            ErrMess = "";
            string sDelim = "|";
            nblig = -1;
            string sLigne = "";
            //écriture dans le fichier d'entrée
            StreamWriter fs;

            if (dTable == null)
            {
                ErrMess = "Aucune table n'a été trouvée";
                return false;
            }
            if (SFicEnt == "" || SFicEnt == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }
            if (!oFct.Exist(SFicEnt))
            {
                ErrMess = "Le fichier : " + SFicEnt + " est introuvable";
                return false;
            }
            fs = new StreamWriter(sFileName, false, Encoding.Default);
            if (fs == null)
            {
                ErrMess = "Fichier de sortie invalide";
                fs.Close();
                return false;
            }

            // A missing configuration still writes the header with "?" values; it is not blocking.
            this.Cartouche(fs);

            fs.WriteLine("");

            nblig = 0;

            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                //récupération des enregistrements 1 à 1
                DataRow drow;
                drow = dTable.Rows[i];


                for (int j = 0; j < dTable.Columns.Count; j++)
                {

                    // The third column is quoted and padded to seven characters so that stay
                    // numbers line up, as the header says.
                    if (j != 0)
                    {
                        sLigne += sDelim;
                    }
                    //Sur le troisième champ on rajoute 3 espaces pour un aspect plus estètique
                    if (j == 2)
                    {
                        sLigne += "\"";
                        sLigne += drow[j].ToString().PadRight(7);
                        sLigne += "\"";
                    }
                    else
                    {
                        sLigne += drow[j];
                    }
                }

                //écriture de la ligne
                fs.WriteLine(sLigne);
                nblig++;
                sLigne = "";
            }
            //Fichier vide?
            if (nblig == 0)
            {
                ErrMess = "Fichier vide";
                fs.Close();
                return false;
            }

            fs.Close();

            if (nblig == -1)
            {
                ErrMess = "Le remplissage du fichier ne s'est pas correctement déroulé.";
                return false;
            }
            else if (nblig == 0)
            {
                System.IO.File.Delete(sFileName);
                ErrMess = "Votre Fichier " + sFileName + " est vide.";
                return false;
            }
            else if (nblig < dTable.Rows.Count)
            {
                System.IO.File.Delete(sFileName);
                ErrMess = "Le nombre d'enregistrements de votre fichier " + sFileName + " doit être supérieur ou égal à votre fichier d'entrée.";
                return false;
            }
            return true;
        }

        public Boolean Export_Fic_Ctl(DataTable dtable, string SFicEnt, string sZipName, int icol, string sFile)
        {
            //Clef du zip
            string sKey = "<ZIP_KEY>";
            ErrMess = "";
            string sDelim = "|";
            nblig = -1;
            string sCommandString;
            //écriture dans le fichier d'entrée
            StreamWriter fs;

            //fichier de sortie
            string sNomFicOut = sPathApplication + ConfigurationSettings.AppSettings["FicCtl"];
            //fichier du um
            string sFicUmOut = sPathApplication + ConfigurationSettings.AppSettings["FicUM"];
            
            string sStatut = RecupStatut().ToString();
            if (sStatut == "-1")
                return false;
            string sSP = "0";
            //Liste des fichiers de traitement pour la signature de fichier
            string[] sListFic = { SFicEnt, sFicUmOut };
            
            if (dtable == null)
            {
                ErrMess = "Aucune table n'a été trouvée";
                return false;
            }
            sCommandString = "SELECT * FROM " + dtable.TableName;
            if (SFicEnt == "" || SFicEnt == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }
            if (!oFct.Exist(SFicEnt))
            {
                ErrMess = "Le fichier : " + SFicEnt + " est introuvable";
                return false;
            }
            if (sZipName == "" || sZipName == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }

            fs = new StreamWriter(sNomFicOut, false, Encoding.Default);

            if (fs == null)
            {
                ErrMess = "Fichier de sortie invalide";
                fs.Close();
                return false;
            }

            //Récupération du ctl version du fichier en entrée
            FileStream objFileIn = new FileStream(sFile, FileMode.Open);
            StreamReader objReader = new StreamReader(objFileIn, Encoding.Default);
            // Only the first five characters of the candidate file header are kept, which the
            // candidate export writes as period followed by year; a one-digit period and a
            // four-digit year fill exactly these five characters.
            string sLigne = objReader.ReadLine().Substring(0,5);
            objReader.Close();


            if (sStatut == "2")
            {
                sSP = Convert.ToString(RecupSP());
            }
            // The header keeps the period and year taken from the candidate file, then appends the
            // current status, palliative-care value and a signature computed over the control
            // input file and the UM file, not over the stays file used for the candidate export.
            fs.WriteLine( sLigne + sStatut + sSP + oCtl.CalculVersion(sListFic));//Récup la ligne ramené par le fichier passé en arg avant + version

            if (!RemplirFichierSep(SFicEnt, fs, dtable.TableName, sCommandString, sDelim, icol))
            {
                ErrMess += " L'exportation a échoué.";
                fs.Close();
                return false;
            }
            fs.Close();

            if (nblig == -1)
            {
                ErrMess = "Le remplissage du fichier ne s'est pas correctement déroulé.";
                return false;
            }
            else if (nblig == 0)
            {
                System.IO.File.Delete(sNomFicOut);
                ErrMess = "Votre Fichier " + sNomFicOut + " est vide.";
                return false;
            }
            else if (nblig < dtable.Rows.Count)
            {
                System.IO.File.Delete(sNomFicOut);
                ErrMess = "Le nombre d'enregistrements de votre fichier " + sNomFicOut + " doit être supérieur ou égal à votre fichier d'entrée.";
                return false;
            }

            //Zippage du fichier de sortie pour l'envoi...
            DllSecur oZip = new DllSecur();
            // The two file paths are passed as one string separated by a newline.
            if (!oZip.lance_dllCreer_ficsec(sKey, sZipName, sNomFicOut + "\n" + sFicUmOut))
            {
                ErrMess = oZip.ErrMess;
                return false;
            }
            return true;
        }

        public Boolean StockExportOK(string Val)
        {
            ErrMess = "";
            //chemin de la base mdb
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            AccesBD oBD = new AccesBD(sConnectString);
            string sTable = "Config";

            string sQuery = "SELECT * FROM " + sTable;

            //Requête d'enregistrement d'un boolean dans la table de configuration
            DataTable dtable = oBD.doREQ_SEL_DT(sQuery, sTable);//select

            if (dtable == null)
            {
                ErrMess = "Table invalide";
                return false;
            }

            // Single quotes are doubled because the value is inserted into the SQL text.
            string sVal = (Val == null) ? null : Val.Replace("'", "''");
            // The Config table is expected to hold at most one row. The second column stores the
            // export flag: it is updated when there is one row and inserted when there are none;
            // more than one row is an error.
            if (dtable.Rows.Count == 1)
                sQuery = "UPDATE " + sTable + " SET " + dtable.Columns[1] + " = '" + sVal + "'";
            else if (dtable.Rows.Count == 0)
                sQuery = "INSERT INTO " + sTable + " (" + dtable.Columns[1] + ") VALUES ('" + sVal + "')";
            else
            {
                ErrMess = "Erreur dans la table de configuration";
                return false;
            }

            if (!oBD.doREQ_ACT(sQuery))
            {
                ErrMess = "Table invalide";
                return false;
            }

            return true;
        }

        public Boolean RechExportOK()
        {
            ErrMess = "";
            //chemin de la base mdb
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            AccesBD oBD = new AccesBD(sConnectString);
            string sTable = "Config";

            string sQuery = "SELECT * FROM " + sTable;

            //Requête pour vérifier si l'export à déjà eu lieu
            try
            {
                DataTable dtable = oBD.doREQ_SEL_DT(sQuery, sTable);//select

                if (dtable == null)
                {
                    ErrMess = "Table invalide";
                    return false;
                }
                if (dtable.Rows.Count != 1)
                {
                    ErrMess = "La table de configuration de la base de données est corrompue";
                    return false;
                }

                // The export counts as done only when the second column is exactly "1".
                if (dtable.Rows[0][1].ToString() != "1")
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception e)
            {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                return false;
            }
        }

        public Boolean ImportCtlDATIM(string sNomFic)
        {
            ErrMess = "";
            //chemins de la base mdb running, de la chaine de connection à cette base et du repertoire de fichiers tmp ainsi que le chemin du repertoire de formatage de la base
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            string sPathWks = fi.DirectoryName + ConfigurationSettings.AppSettings["bdwks"];
            string sPathFmt = fi.DirectoryName + ConfigurationSettings.AppSettings["bdfmt"];

            //Listes des tables et des fichiers d'entrées
            string[] sListTables = { "T_CTL" };
            string[] sListFic = { sNomFic };



            //Controle d'éxistence des fichiers d'entrée
            if (sNomFic == "" || sNomFic == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return false;
            }
            if (!oFct.Exist(sNomFic))
            {
                ErrMess = "Le fichier : " + sNomFic + " est introuvable";
                return false;
            }

            // The field count of every line must equal the number of lines in the .fmt file, and
            // the file must not be empty; this is checked before the Access import.
            if (!VerifFmtCtl(sNomFic, "|", sPathFmt + sListTables[0] + ".fmt"))
                return false;

            //importation du fichier de contrôle dans Access
            if (!ImportFileToBase(sWorkSpaceAccess, sConnectString, sListTables, sListFic, sPathWks, sPathFmt, "|"))
                return false;

            return true;
        }

        //Fonction permettant de retourner sous forme de string le fichier M1
        public String TransFicStr(string sNomFic)
        {
            ErrMess = "";
            //Controle d'éxistence des fichiers d'entrée

            if (sNomFic == "" || sNomFic == null)
            {
                ErrMess = "Fichier inexistant ou invalide";
                return null;
            }
            if (!oFct.Exist(sNomFic))
            {
                ErrMess = "Le fichier : " + sNomFic + " est introuvable";
                return null;
            }

            FileStream objFileIn = new FileStream(sNomFic, FileMode.Open);
            StreamReader objReader = new StreamReader(objFileIn, Encoding.Default);
            string sTexte = objReader.ReadToEnd();
            objReader.Close();
            return sTexte;
        }

        //Retourne un tableau des paramètres principaux de l'extraction
        public string[] tConfig(string FicXml)
        {
            ErrMess = "";
            //Controle d'éxistence des fichiers d'entrée
            if (!File.Exists(FicXml))
            {
                ErrMess = "Le fichier : " + FicXml+" est introuvable";
                return null;
            }
            XmlTextReader objXmlReader = new XmlTextReader(FicXml);
            // External resolution is turned off, so the sheet cannot pull in other files or URLs
            // while it is read.
            objXmlReader.XmlResolver = null;
            //Tableau de la configuration
            string[] aConf = new string[3];
            int nbval = 0;

            try
            {
                //On passe en revue le fichier XML jusqu'à la fin
                while (objXmlReader.Read())
                {
                    // The loop stops after three matched elements. A FINESS, annee or periode
                    // element that appears twice counts twice and can leave another slot null.
                    if (nbval == 3)
                        break;
                    //Récupération du FINESS
                    if (objXmlReader.Name == "FINESS" && objXmlReader.NodeType == XmlNodeType.Element)
                    {
                        // go to the text node and read the value
                        objXmlReader.Read();
                        aConf[0] = objXmlReader.Value;
                        nbval++;
                    }
                    if (objXmlReader.Name == "annee" && objXmlReader.NodeType == XmlNodeType.Element)
                    {
                        // go to the text node and read the value
                        objXmlReader.Read();
                        aConf[1] = objXmlReader.Value;
                        nbval++;
                    }
                    if (objXmlReader.Name == "periode" && objXmlReader.NodeType == XmlNodeType.Element)
                    {
                        // go to the text node and read the value
                        objXmlReader.Read();
                        aConf[2] = objXmlReader.Value;
                        nbval++;
                    }
                }
                return aConf;
            }
            //gestion des exceptions de xml
            catch (XmlException)
            {
                ErrMess = "Ce fichier n'est pas un fichier Xml";
                return null;
            }
            //gestion des autres exceptions
            catch (System.Exception e)
            {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                return null;
            }
            finally
            {
                objXmlReader.Close();
            }
        }
        //Fonction permettant de vérifier la feuille d'extraction DATIM
        public Boolean VerifFeuillExtract(string sFeuilExtract)
        {
            //dossier de travail
            GestionZip objZip = new GestionZip();
            ControlIntegrite objInt = new ControlIntegrite();
            string rep_wks = sPathApplication + "\\wks";
            string zip_tmp = rep_wks + "\\zip";

            string[] aFics;
            string sManifest = "";
            string sFe = "";
            ErrMess = "";

            //Suppression du dossier de travail
            if (!objZip.DeleteFolder(zip_tmp))
            {
                ErrMess = "Impossible de supprimer le dossier de travail";
                return false;
            }
            //Creation du dossier de travail
            if (!objZip.CreateFolder(zip_tmp))
            {
                ErrMess = "Impossible de créer le dossier de travail";
                return false;
            }
            if (!objZip.UnZipToFolder(sFeuilExtract, zip_tmp))
            {
                ErrMess = "Feuille d'extraction inexploitable : mauvais format";
                return false;
            }

            //Vérification de la structure : le nombre de fichier dans le zip (doit être égal à 2 : manifeste et Fichier d'extraction)
            aFics = System.IO.Directory.GetFiles(zip_tmp);
            // The archive must hold exactly two files, the manifest and the sheet; the sheet is
            // whichever file is not named "manifeste.mnf".
            if (aFics.Length != 2)
            {
                ErrMess = "La feuille d'extraction ne provient pas de DATIM";
                return false;
            }
            for (int j = 0; j < 2; j++)
            {
                if (aFics[j].EndsWith("manifeste.mnf"))
                {
                    sManifest = aFics[j];
                }
                else
                {
                    sFe = aFics[j];
                }
            }
            //Existence du manifeste et de la feuille d'extraction
            if (sManifest == "" || sFe == "")
            {
                ErrMess = "La feuille d'extraction ne provient pas de DATIM";
                return false;
            }
            //Vérification de l'intégrité de la feuille d'extraction
            if (!objInt.VerifieIntegrite(sFe, sManifest))
            {
                ErrMess = "La feuille d'extraction ne provient pas de DATIM";
                return false;
            }
            //transfert de la feuille d'extraction dans le dossier wks
            try
            {
                File.Delete(rep_wks + "\\fe.xml");
                File.Copy(sFe, rep_wks + "\\fe.xml", true);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                ErrMess = "Impossible de supprimer les fichiers temporaires du traitement précédent";
                return false;
            }
        }

        //Procédure d'exportation de résultats d'une table vers un fichier plat avec comme caractère de séparation : sep
        public Boolean RemplirFichierSep(StreamWriter fs, string sNomTable, string sCommandString, string sep)
        {
            ErrMess = "";
            int i;

            //chemin de la base mdb running
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;

            //Classe d'accés à la base de données
            AccesBD oBD = new AccesBD(sConnectString);


            DataTable dTable;

            Boolean trouve;

            string sLigne = "";

            if (fs == null)
            {
                ErrMess = "fichier de sortie invalide";
                return false;
            }
            if (sNomTable == null || sNomTable == "")
            {
                ErrMess = "Table invalide";
                return false;
            }
            if (sCommandString == null || sCommandString == "")
            {
                ErrMess = "requête invalide";
                return false;
            }
            if (sep == "" || sep == null)
            {
                ErrMess = "séparateur inexistant";
                return false;
            }
            //Contrôle de la forme du séparateur
            Regex objNotWholeWordPattern = new Regex("[^a-zA-Z0-9_]");
            trouve = objNotWholeWordPattern.IsMatch(sep);
            if (trouve == false)
            {
                ErrMess = "séparateur '" + sep + "' invalide";
                return false;
            }


            dTable = oBD.doREQ_SEL_DT(sCommandString, sNomTable);
            if (dTable == null)
            {
                ErrMess = "Table invalide";
                return false;
            }

            nblig = 0;

            for (i = 0; i < dTable.Rows.Count; i++)
            {
                //récupération des enregistrements 1 à 1
                DataRow drow;
                drow = dTable.Rows[i];


                for (int j = 0; j < dTable.Columns.Count; j++)
                {

                    if (j != 0)
                    {
                        sLigne += sep;
                    }
                    sLigne += drow[j];
                }

                //écriture de la ligne
                fs.WriteLine(sLigne);
                nblig++;
                sLigne = "";
            }
            //Fichier vide?
            if (nblig == 0)
            {
                ErrMess = "Fichier vide";
                return false;
            }
            return true;
        }

        //Procédure d'exportation de résultats d'une table vers un fichier existant plat avec comme caractère de séparation : sep pour le troisième traitement
        public Boolean RemplirFichierSep(string sNomFicEnt, StreamWriter fs, string sNomTable, string sCommandString, string sep, int icol)
        {
            ErrMess = "";
            int i;
            Fonctions objFonction = new Fonctions();


            //chemin de la base mdb running
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;

            //Classe d'accés à la base de données
            AccesBD oBD = new AccesBD(sConnectString);

            //Controle d'éxistence des fichiers d'entrée
            if (sNomFicEnt == "" || sNomFicEnt == null)
            {
                ErrMess = "Fichier '" + sNomFicEnt + "' inexistant ou invalide";
                return false;
            }
            if (!objFonction.Exist(sNomFicEnt))
            {
                ErrMess = "Le fichier : '" + sNomFicEnt + "' est introuvable";
                return false;
            }
            if (fs == null)
            {
                ErrMess = "fichier de sortie invalide";
                return false;
            }
            if (sNomTable == null || sNomTable == "")
            {
                ErrMess = "Table invalide";
                return false;
            }
            if (sep == "" || sep == null)
            {
                ErrMess = "séparateur inexistant";
                return false;
            }
            //Contrôle de la forme du séparateur
            Boolean trouve;
            Regex objNotWholeWordPattern = new Regex("[^a-zA-Z0-9_]");
            trouve = objNotWholeWordPattern.IsMatch(sep);
            if (trouve == false)
            {
                ErrMess = "séparateur '" + sep + "' invalide";
                return false;
            }

            DataTable dTable;

            string sLigne = "";

            try
            {
                dTable = oBD.doREQ_SEL_DT(sCommandString, sNomTable);
            }
            catch (Exception e)
            {
                ErrMess = e.Message;
                return false;
            }
            if (dTable == null)
            {
                ErrMess = "Table invalide";
                return false;
            }

            nblig = 0;

            sLigne = "";
            //Requête listant les rss candidats à l'exportation
            try
            {
                // The table is loaded a second time, and only this second result is used for the
                // output.
                dTable = oBD.doREQ_SEL_DT(sCommandString, sNomTable);
            }
            catch (Exception e)
            {
                ErrMess = e.Message;
                return false;
            }
            // icol must be a valid column index, otherwise drow[icol] would throw inside the loop.
            if (icol >= dTable.Columns.Count)
            {
                ErrMess = "Erreur de copie dans le fichier de sortie.";
                return false;
            }
            //Copie d'une ligne du fichier en entrée
            for (i = 0; i < dTable.Rows.Count; i++)
            {
                //récupération des enregistrements 1 à 1
                DataRow drow;
                drow = dTable.Rows[i];


                for (int j = 0; j < dTable.Columns.Count; j++)
                {
                    // Column icol is the matching key and is left out of the output. When icol is
                    // 0, the first written column still gets a separator before it, because the
                    // test uses j != 0 and not the first written position.
                    if (j != icol)
                    {
                        if (j != 0)
                        {
                            sLigne += sep;
                        }
                        sLigne += drow[j];
                    }

                }

                // The input file is opened and read again for every table row, so the cost grows
                // as rows times input lines.
                FileStream objFileIn = new FileStream(sNomFicEnt, FileMode.Open);
                StreamReader objReader = new StreamReader(objFileIn, Encoding.Default);
                string sLig;
                string sLigReg = "";
                string sLine = "";
                do
                {
                    // Read new line:
                    sLig = objReader.ReadLine();

                    //Copie du résultat dans le fichier en cours s'il correspond sinon on passe à la ligne suivante
                    if (sLig != null)
                    {
                        // Lines shorter than 115 characters are skipped without error, so headers
                        // and short lines never take part in the match.
                        if (sLig.Length >= 115)
                        {
                            // The format version sits at offset 9 on three characters, and the
                            // stay number is seven characters long. Its offset is 24 for
                            // versions 107 and 108 and 27 for versions 109 to 112. Any other
                            // version stops the whole export, even after lines have already been
                            // written.
                            string sVersion = sLig.Substring(9, 3);
                            string sNumRSS;
                            if (sVersion == "107" || sVersion == "108")
                                sNumRSS = sLig.Substring(24, 7);
                            else if (sVersion == "109" || sVersion == "110" || sVersion == "111" || sVersion == "112")
                                sNumRSS = sLig.Substring(27, 7);
                            else
                            {
                                ErrMess = "Version de Format incorrect. Fichier non exporté : " + sLig;
                                objReader.Close();
                                return false;
                            }
                            // Each matching input line is written as the table row (without column
                            // icol) followed by "|" and the raw input line. The row prefix is
                            // restored after each write, so one row can produce several output
                            // lines, one per matching input line.
                            if (sNumRSS.Trim() == drow[icol].ToString().Trim())
                            {
                                sLigReg = sLig;
                                sLine = sLigne;
                                sLigne += "|" + sLigReg;
                                //écriture de la ligne
                                fs.WriteLine(sLigne);
                                nblig++;
                                sLigne = sLine;
                                sLigReg = "";
                            }
                        }
                    }

                } while (sLig != null);
                objReader.Close();
                if (sLigReg == "")
                {
                    sLigne = "";
                }

            }

            return true;
        }




        //Fonction permettant de vérifier la cohérence entre le fichier en ref de l'extraction et le fichier en entrée et de vérifier le format du fichier de référence
        public Boolean VerifRSS(string sFicRSS, string SFINESS, int iAnnee, int iTrimestre, int iStatut, int iSoinsP)
        {
            string sWorkSpaceAccess = fi.DirectoryName + ConfigurationSettings.AppSettings["bd"];
            string sConnectString = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;
            //chemins des fichiers de sortie temporaires
            string sFicTrans = sPathApplication + ConfigurationSettings.AppSettings["FicTrans"];
            string sFicLog = sPathApplication + ConfigurationSettings.AppSettings["FicLog"];

            //vérification du format du fichier de référence : dates appelées cohérentes
            ErrMess = "";
            if (iTrimestre > 4 || iTrimestre < 1)
            {
                ErrMess = "Trimestre du fichier d'extraction erroné.";
                return false;
            }
            Regex regex_an = new Regex("^[0-9]{4}$");
            if (!regex_an.IsMatch(iAnnee.ToString()))
            {
                ErrMess = "Année du fichier d'extraction erronée.";
                return false;
            }


            //Stokage du fichier en entrée transcodifié
            if (!TransfRSSVersRSA(sFicRSS, sPathApplication + "\\wks\\rsawks.txt", (iAnnee > 2004), iStatut, iSoinsP, iTrimestre.ToString(), iAnnee.ToString()))
            {
                // Log-level errors do not stop the check: the log is opened and the run waits
                // until the viewer closes, then carries on with the import.
                if (bErrLog)
                {
                    Process.Start(sFicLog).WaitForExit();
                }
                else
                {
                    return false;
                }
            }


            //Transcodification des index en entrée : permet de vérifier que le fichier de rss est correct
            if (!TranscodIndexRSS(sFicTrans))
            {
                ErrMess = "Problème lors de l'importation du fichier de RSS";
                return false;
            }

            //Appel de l'importateur de rsa
            DatimExtract oExt=new QUATEVIA.API.PP.DATIM.EXTRACT.DatimExtract();            
            if (!oExt.import_RSA(sPathApplication + "\\wks\\rsawks.txt", iAnnee, sConnectString, sPathApplication))
            {
                ErrMess = "Problème lors de l'importation du fichier de RSS";
                return false;
            }

            //Controle de cohérence entre les rss de la feuille d'extraction et les rss en entrée            
            AccesBD oBD = new AccesBD(sConnectString);
            int iNbEnrreg;
            // Single quotes are doubled because the value is inserted into the SQL text.
            string sFiness = (SFINESS == null) ? null : SFINESS.Replace("'", "''");
            // Any stay whose FINESS or exit year differs from the extraction sheet counts against
            // the check, so one stray record rejects the whole file.
            iNbEnrreg = System.Convert.ToInt32(oBD.doREQ_SEL("SELECT COUNT(*) FROM T_RSA WHERE FINESS<>'" + sFiness + "' OR ANSOR <>'" + iAnnee.ToString() + "'"));
            if (iNbEnrreg > 0)
            {
                ErrMess = "Incohérence entre le fichier de RSS et la feuille d'extraction DATIM (FINESS/Période discordants)";
                return false;
            }
            return true;
        }

        //Fonction permettant de vérifier la cohérence entre le fichier en ref de l'extraction et le fichier en entrée et de vérifier le format du fichier de référence
        public Boolean VerifCoher(string sFicRSS, string sFeuilExtract, int iStatut, int iSoinsP)
        {
            ErrMess = "";

            //Récupération des valeurs de contrôle dans le fichier de configuration
            string[] aConf;
            aConf = tConfig(sFeuilExtract);
            if (aConf == null)
            {
                ErrMess = "Feuille d'extraction inexploitable : format incorrect";
                return false;
            }
            string sFINESS = aConf[0];
            int iAnnee = Convert.ToInt32(aConf[1]);
            int iTrimestre = Convert.ToInt32(aConf[2]);

            if (!VerifRSS(sFicRSS, sFINESS, iAnnee, iTrimestre, iStatut, iSoinsP))
            {
                return false;
            }
            return true;
        }

        //Fonction permettant de lire les renseignements du fichier de référence de l'extraction DATIM
        public Boolean ParamToBase(string sFeuilExtract)
        {
            ErrMess = "";

            //Récupération des valeurs de contrôle dans le fichier de configuration
            string[] aConf = tConfig(sFeuilExtract);
            if (aConf == null)
            {
                ErrMess = "Feuille d'extraction inexploitable : format incorrect";
                return false;
            }
            // The values are parsed only to check the sheet: an unreadable year or quarter throws
            // here, and nothing is stored.
            string sFINESS = aConf[0];
            int iAnnee = Convert.ToInt32(aConf[1]);
            int iTrimestre = Convert.ToInt32(aConf[2]);

            return true;
        }

        //Chargement des données du fichier de configuration
        public string LoadConfig()
        {
            ErrMess = "";

            string sWorkSpaceAccess = fi.DirectoryName +	ConfigurationSettings.AppSettings["bd"];
            string sConn = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sWorkSpaceAccess;

            AccesBD oBD = new AccesBD(sConn);

            string sTable = "Config";
            string sQuery = "SELECT * FROM " + sTable;

            try
            {
                DataTable dtable = oBD.doREQ_SEL_DT(sQuery, sTable);//Select
                if (dtable == null)
                {
                    ErrMess = "Table invalide";
                    return null;
                }
                if (dtable.Rows.Count != 1)
                {
                    ErrMess = "La table de configuration de la base de données est corrompue";
                    return null;
                }
                DataRow drow = dtable.Rows[0];
                string sAnnee = drow[1].ToString();
                string sTrim = drow[2].ToString();
                string sCu = drow[3].ToString();
                string sStatut = drow[4].ToString();
                string sChoixZip = drow[5].ToString();
                string sSP = drow[6].ToString();

                // The fields are joined with ";" in this order: year; quarter; CU; status; chosen
                // archive; palliative care. RecupStatut reads index 3, RecupTrtChoisi index 4 and
                // RecupSP index 5, so the order must not change. A value that itself contains ";"
                // would shift these indexes.
                string sConfig = sAnnee + ";" + sTrim + ";" + sCu + ";" + sStatut + ";" + sChoixZip +";"+sSP;

                return sConfig;
            }
            catch (System.Exception e)
            {
                ErrMess = "Erreur d'éxécution : " + e.Message;
                return null;
            }

        }

		//tt_FeuillExtract
		public Boolean tt_DATIM( string connectString, string sPathApplication, string sFichier, string sNomFicRSA,  string sFiness
			, Boolean bSSR, Boolean bLS, Boolean bPSY, int  iChampPMSI, int  iStatut, int iYear, int iPeriode, int iTypEtab)
		{
			// Return codes 1 to 6 map to fixed messages; any other non-zero code is a generic
			// execution error.
			DatimExtract importeur = new DatimExtract();
			string msgErr="";
			int iret=importeur.tt_FeuillExtract(connectString, sPathApplication, sFichier, sNomFicRSA,  sFiness, bSSR, bLS, bPSY, iChampPMSI, iStatut, iYear, iPeriode, iTypEtab);
			switch(iret)
			{
				case 0:
					break;
				case 1:
					msgErr="Problème accès BD DATIM Extract";
					break;
				case 2:
					msgErr="Problème d'E/S fichier";
					break;
				case 3:
					msgErr="Problème d'importation de la feuille d'extraction";
					break;
				case 4:
					msgErr="Problème d'importation du fichier de RSA";
					break;
				case 5:
					msgErr="Type d'activité inconnu";
					break;
				case 6:
					msgErr="Pb d'exécution activité type 2";
					break;
				default:
					msgErr="Erreur d'éxécution";
					break;
			}
			if (msgErr !="")
			{
				ErrMess= msgErr;
				return false;
			}
			return true;
		}

		//RecupRSSGroupe
		//pour le module 3, je dois récupérer le fichier des RSS groupés. Je vérifie que le fichier en question est bien un fichier de RSS. 
		//Comme en plus le zip est crypté, la prise en compte d'un fichier non désiré serait due au fait que le binaire du fichier est supérieur ou égal au binaire du fichier RSS ou à ses variantes.
		public string RecupRSSGroupe(string sFicTrt, int iStatut)
		{
			//dossier de travail
			GestionZip objZip = new GestionZip();
			string rep_wks = sPathApplication + "\\wks";
			string zip_tmp = rep_wks + "\\zipRSS";

			ErrMess = "";

			//Controle d'éxistence du fichier d'entrée
			if (sFicTrt == "" || sFicTrt == null)
			{
				ErrMess = "Fichier '" + sFicTrt + "' inexistant ou invalide";
				return null;
			}
			if (!oFct.Exist(sFicTrt))
			{
				ErrMess = "Le fichier : '" + sFicTrt + "' est introuvable";
				return null;
			}

			//Suppression du dossier de travail
			if (!objZip.DeleteFolder(zip_tmp))
			{
				ErrMess = "Impossible de supprimer le dossier de travail";
				return null;
			}

			//Creation du dossier de travail
			if (!objZip.CreateFolder(zip_tmp))
			{
				ErrMess = "Impossible de créer le dossier de travail";
				return null;
			}

			//decompression du .zip d'entree
			if (!objZip.UnZipToFolder(sFicTrt,zip_tmp))
			{
				ErrMess="Zip inexploitable : mauvais format";
				return null;
			}

			//Récupération des noms de fichiers
			String [] aFics;
			aFics=System.IO.Directory.GetFiles(zip_tmp);

			if (iStatut==1)//privé
			{
				//on teste chacun des fichiers
				for (int j=0; j<aFics.Length; j++)
				{
					FileStream objFileIn = new FileStream(aFics[j], FileMode.Open);
					StreamReader objReader = new StreamReader(objFileIn, Encoding.Default);
					string sLig = objReader.ReadLine();
					//ATTENTION pour les fichiers vides cette ligne retournera null
					if (sLig == null)
						objReader.Close();
					else
					{
						//On passe d'abord la première ligne
						sLig = objReader.ReadLine();
						if (sLig != null)
						{
							//si le fichier n'est pas null on regarde si l'activité est pertinente
							if (sLig.Length > 115)
							{
								// A stays file is recognised from its second line only: it must be
								// longer than 115 characters and carry a known format version at
								// offset 9. The first file that passes is returned, in the order
								// given by GetFiles.
								string sTest = sLig.Substring(9, 3);
								//On vérifie que le fichier correspond à un fichier de rss
								if (sTest == "107" || sTest=="108" || sTest == "109" || sTest == "110" || sTest == "111" || sTest=="112")
								{
									objReader.Close();
									return aFics[j];
								}
								else
								{
									objReader.Close();
								}
							}
							else
							{
								objReader.Close();
							}
						}
						else
						{
							// An empty second line sets this message, but the search goes on; if
							// no later file matches, the final message replaces it.
							ErrMess="Fichier RSS invalide.";
							objReader.Close();
						}
					}
				}//fin for						
			}
			
			else if (iStatut == 2)//ANCP et PSPH
			{
				
				// The archive for status 2 must hold exactly two files; only the versions 109 to
				// 112 are accepted here.
				if (aFics.Length != 2)
				{
					ErrMess="Le zip ne provient pas d'AGRAF";
					return null;
				}
				//on teste chacun des deux fichiers
				for (int j=0; j<2; j++)
				{
					FileStream objFileIn = new FileStream(aFics[j], FileMode.Open);
					StreamReader objReader = new StreamReader(objFileIn, Encoding.Default);
					string sLig = objReader.ReadLine();
					//ATTENTION pour les fichiers vides cette ligne retournera null
					if (sLig == null)
						objReader.Close();
					else
					{
						//On passe d'abord la première ligne
						sLig = objReader.ReadLine();
						if (sLig != null)
						{
							//si le fichier n'est pas null on regarde si l'activité est pertinente
							if (sLig.Length > 115)
							{
								string sTest = sLig.Substring(9, 3);
								//On vérifie que le fichier correspond à un fichier de rss
								if (sTest == "109" || sTest == "110" || sTest == "111" || sTest=="112")
								{
									objReader.Close();
									return aFics[j];
								}
								else
								{
									objReader.Close();
								}
							}
							else
							{
								objReader.Close();
							}
						}
						else
						{
							ErrMess="Fichier RSS invalide.";
							objReader.Close();
						}
					}
				}//fin for						
			}
			else
			{
				ErrMess = "Statut de l'établissement invalide.";
				return null;
			}

			ErrMess = "Aucun fichier RSS valide n'a été trouvé";
			return null;
		}

		//recupérer le statut de l'établissement de la configuration de la première étape
		public int RecupStatut()
		{
			ErrMess = "";
			int iStatut;

			//On charge d'abord la configuration de la base de données
			string sConfig = LoadConfig();
			// LoadConfig returns null on failure and leaves its message in ErrMess. The
			// empty-status fallback only covers a status column that is present but blank.
			if (sConfig == null)
				return -1;

			string[] tabConfig;
			char[] csSep = { ';' };
			tabConfig = sConfig.Split(csSep);

			if (tabConfig[3].Trim()!="")
			{
				iStatut = System.Convert.ToInt32(tabConfig[3]);
			}
			else
			{
				ErrMess = "Statut indéterminé.";
				iStatut = 1;
			}

			return iStatut;
		}

		//recupérer le soins palliatifs choisi
		public int RecupSP()
		{
			ErrMess = "";
			int SP;

			//On charge d'abord la configuration de la base de données
			String sConfig = LoadConfig();
			if (sConfig == null)
				return -1;

			String[] tabConfig;
			char[] csSep = { ';' };
			tabConfig = sConfig.Split(csSep);

			// A blank value means 0, the "undifferentiated" palliative-care setting.
			if (tabConfig[5].Trim() != "")
			{
				SP = System.Convert.ToInt32(tabConfig[5]);
			}
			else
			{
				ErrMess = "SP indéterminé.";
				SP = 0;
			}

			return SP;
		}

		//recupérer le type de traitement choisi
		public string RecupTrtChoisi()
		{
			ErrMess = "";
			string sTrtChoisi;

			//On charge d'abord la configuration de la base de données
			String sConfig;
			string[] tabConfig;
			try
			{
				sConfig = LoadConfig();

				char[] csSep = { ';' };
				tabConfig = sConfig.Split(csSep);
			}
			catch (NullReferenceException)
			{
				return null;
			}
			sTrtChoisi = tabConfig[4];
			

			return sTrtChoisi;
		}

		//fonction de récupération du fichier d'UM
		//effectue le traitement de dézippage de l'UM
		public Boolean RecupUm(string sFicTrt, int iStatut)
		{
			//dossier de travail
			GestionZip objZip = new GestionZip();
			//chemins des dossiers temporaires
			string rep_wks = sPathApplication + "\\wks";
			string zipin_tmp = rep_wks + "\\zipUMIn";
			string zip1_tmp = rep_wks + "\\zipUM1";
			string zip2_tmp = rep_wks + "\\zipUM1\\zipUM2";
			string zip3_tmp = rep_wks + "\\zipUM1\\zipUM2\\zipUM3";
			//chemin du dossier presentant soit .um soit .ium soit un zip
			string zip_tmp;
			//chemin du fichier des Unités Médicales set-up dans la config xml
			string sFicOut = sPathApplication + ConfigurationSettings.AppSettings["FicUM"];

			//Tableau pour récupérer la liste des fichiers (controle d'integrité)
			string[] aFics;
			//nom du zip de centralisation
			string sNomZip = "";
			//nom de la dll
			string sNomDll = "";

			ErrMess = "";

			//Controle d'éxistence du fichier d'entrée
			if (sFicTrt == "" || sFicTrt == null)
			{
				ErrMess = "Fichier '" + sFicTrt + "' inexistant ou invalide";
				return false;
			}
			if (!oFct.Exist(sFicTrt))
			{
				ErrMess = "Le fichier : '" + sFicTrt + "' est introuvable";
				return false;
			}

			//Datum du fichier en entrée
			string[] sTabIn; //Pour récupération des champs du nom de fichier
			string sFinessIn, sAnneeIn, sPeriodeIn, sPrefixeIn, sRepIn, sNomIn, sFicZipOut;
			sRepIn = sFicTrt.Substring(0, sFicTrt.LastIndexOf("\\"));//on obtient le répertoire du fichier passé en entrée
			sNomIn = sFicTrt.Substring(sFicTrt.LastIndexOf("\\") + 1);//on obtient le nom du fichier passé en entrée

			//On sépare le nom du fichier en entrée aux endroits du caractère de séparation '.'
			sTabIn = sNomIn.Split('.');//on met les différents éléments du nom du fichier en entrée dans un table (.)
			sFinessIn = sTabIn[0];
			sAnneeIn = sTabIn[1];
			sPeriodeIn = sTabIn[2];
			//préfixe commun des noms de fichiers attendus
			sPrefixeIn = sFinessIn + "." + sAnneeIn + "." + sPeriodeIn + ".";
			//on calcule le nom du zip de sortie à partir duquel on cherchera la cohérence
			sFicZipOut = sRepIn + "\\" + sPrefixeIn + sTabIn[3] + ".out.zip";
			//En fonction du statut, on définit le nom de la DLL utilisée pour la vérification de cohérence ainsi que le nom du zip de centralisation
			if (iStatut == 1)
			{
				sNomZip = "ano_rsa.zip";
				sNomDll = "GENRSA";
			}
			else if (iStatut == 2)
			{
				sNomZip = "ano_rsa_rsfa.zip";
				sNomDll = "AGRAF";
			}
			else
			{
				ErrMess = "Statut incorrect";
				return false;
			}

			//Suppression des dossiers temporaires
			if (!objZip.DeleteFolder(zip1_tmp))
			{
				ErrMess = "Impossible de supprimer le dossier de travail";
				return false;
			}
			if (!objZip.DeleteFolder(zipin_tmp))
			{
				ErrMess = "Impossible de supprimer le dossier de travail";
				return false;
			}

			//Creation des dossiers temporaires
			if (!objZip.CreateFolder(zipin_tmp))
			{
				ErrMess = "Impossible de créer le dossier de travail";
				return false;
			}
			if (!objZip.CreateFolder(zip1_tmp))
			{
				ErrMess = "Impossible de créer le dossier de travail";
				return false;
			}
			if (!objZip.CreateFolder(zip2_tmp))
			{
				ErrMess = "Impossible de créer le dossier de travail";
				return false;
			}
			if (!objZip.CreateFolder(zip3_tmp))
			{
				ErrMess = "Impossible de créer le dossier de travail";
				return false;
			}

			//décompression du .zip d'entrée dans le dossier intermédiaire zip1_tmp
			zip_tmp = zip1_tmp;
			if (!objZip.UnZipToFolder(sFicZipOut, zip1_tmp))
			{
				ErrMess = "Zip inexploitable : mauvais format";
				return false;
			}

			//décompression du 2ème niveau de zip dans le dossier intermédiaire zip2_tmp
			aFics = System.IO.Directory.GetFiles(zip1_tmp, "*.zip");
			//on vérifie qu'il y a bien un seul fichier zip de 2ème niveau
			if (aFics.Length == 1)
			{
				zip_tmp = zip2_tmp;

				string sNom = Path.GetFileName(aFics[0]);
				// The inner archive is accepted under its bare name or with the input prefix; the
				// third level is opened under the name it was found with.
				if (sNom != sNomZip && sNom != sPrefixeIn + sNomZip)
				{
					ErrMess = "Le zip ne provient pas de " + sNomDll;
					return false;
				}

				if (!objZip.UnZipToFolder(zip1_tmp + "\\" + sNom, zip2_tmp))
				{
					ErrMess = "Zip inexploitable : mauvais format";
					return false;
				}

				//décompression du 3ème niveau de zip dans le dossier intermédiaire zip3_tmp
				aFics = System.IO.Directory.GetFiles(zip2_tmp, "*.zip");
				//on vérifie qu'il y a bien un zip de 3ème niveau
				if (aFics.Length == 1)
				{
					zip_tmp = zip3_tmp;
					if (!objZip.UnZipToFolder(aFics[0], zip3_tmp))
					{
						ErrMess = "Zip inexploitable : mauvais format";
						return false;
					}
				}//si on a trouvé un 2nd zip mais que pas de 3ème
				else if (aFics.Length != 0)
				{
					ErrMess = "Le zip ne provient pas de " + sNomDll;
					return false;
				}
			}//si on n'a pas trouvé de zip de 2ème niveau
			else if (aFics.Length != 0)
			{
				ErrMess = "Le zip ne provient pas de " + sNomDll;
				return false;
			}

			//parcours du dossier zip_tmp pour compter le nombre de fichier de type .ium
			aFics = System.IO.Directory.GetFiles(zip_tmp, "*.ium");

			// Finding no UM file is not an error: an empty UM file is written so that the later
			// steps and the signature always find one.
			if (aFics.Length == 0)//aucun fichier d'UM : on crée un fichier vide
			{
				StreamWriter fs;
				fs = new StreamWriter(sFicOut, false, Encoding.Default);
				fs.Close();
				return true;
			}
			else if (aFics.Length == 1)
			{
				if (Path.GetFileName(aFics[0]) != sPrefixeIn + "ium")
				{
					ErrMess = "Le zip ne provient pas de " + sNomDll;
					return false;
				}
				// bSupTmp is true, so the work folder from the "wks" setting is wiped and
				// recreated before the copy.
				if (!StockFicInTmp(aFics[0], sFicOut, true))
				{
					return false;
				}
			}
			else
			{
				ErrMess = "Le zip ne provient pas de " + sNomDll;
				return false;
			}

			return true;
		}

		//Procédure permettant d'ajouter un cartouche descriptif dans le fichier de sortie
		public Boolean Cartouche(StreamWriter fs)
		{
			//Calcul fidélité plus safe en passant par le xml (l'utilisateur ne peut pas toucher, ce n'est pas le cas de toutes les valeurs du cartouche)
			string[] sPath = System.IO.Directory.GetFiles(sPathApplication + "\\wks\\zip", "*.xml");
			string FINESS = "?";
			string ANNEE = "?";
			string PERIODE = "?";
			if (sPath.Length != 1)
			{
				ErrMess = "Impossible de récupérer les données de configuration";
				//On ne retourne pas false car ce n'est pas bloquant pour le reste
			}
			else
			{
				string[] sConf = tConfig(sPath[0]);
				if (sConf == null)
				{
					ErrMess = "Feuille d'extraction inexploitable : " + ErrMess;
				}
				else
				{
					FINESS = sConf[0];
					ANNEE = sConf[1];
					PERIODE = sConf[2];
				}
			}

			fs.WriteLine("");
			fs.WriteLine("---------------------------------------------------------------------------------------");
			fs.WriteLine("                                                          ");
			// The version is cut to its first five characters, so it must be at least five long,
			// otherwise this throws.
			fs.WriteLine(Application.ProductName + " " + Application.ProductVersion.Substring(0, 5));
			fs.WriteLine("FINESS : " + FINESS);
			fs.WriteLine("PERIODE TRAITEE : Trimestre " + PERIODE + " de l'année " + ANNEE);
			fs.WriteLine("DATE OPERATION : " + DateTime.Now.ToString());
			fs.WriteLine("                                                          ");
			fs.WriteLine("DESCRIPTION FORMAT : ");
			fs.WriteLine("\tType d'activité|N° d'activité|N° RSS");
			fs.WriteLine("REMARQUE : le n° RSS est sur 7 caractères espaces compris.");
			fs.WriteLine("                                                          ");
			fs.WriteLine("Valeurs possibles pour le type d'activité :");
			fs.WriteLine("\t* 1 : correspond à un RSA avec un n° d'activité 99");
			fs.WriteLine("\t* 2 : correspond à un Test DATIM avec un n° d'activité défini par le contrôleur");
			fs.WriteLine("\t* 3 : correspond à une requête libre avec un n° d'activité défini par le contrôleur");
			fs.WriteLine("\t* 4 : correspond à un RSS avec un n° d'activité 98");
			fs.WriteLine("                                                          ");
			fs.WriteLine("---------------------------------------------------------------------------------------");
			fs.WriteLine("                                                          ");
			fs.WriteLine("                                                          ");
			return true;
		}
	}
}
