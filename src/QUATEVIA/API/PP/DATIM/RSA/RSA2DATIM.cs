using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace QUATEVIA.API.PP.DATIM.RSA
{
    public class RSA2DATIM
    {
        //' nom des champs utiles dans les RSA
        const int POS_VER = 9;
        const int LG_VER = 3;
        const int LG_RSA_FIX = 150;
        const int POS_NB_RUM = 50;
        const int LG_NB_RUM = 2;
        const int LG_INFO_UM = 10;
        const int POS_NB_DAS = 144;
        const int LG_NB_DAS = 2;
        const int POS_NB_ACT = 146;
        const int LG_NB_ACT = 4;
        const int LG_COD_DAS = 6;
        const int LG_COD_ACT = 8;
        const int LG_INFO_ACT = 21;
        const int LG_NB_OCC = 2;



        //'FONTION RSA211 : extrait les DAS et les Actes dans un rsa-211 et les réinjecte dans un RSA 212
        private string tt_RSA_211(string sLigRSA)
        {
            StringBuilder sLigne = new StringBuilder("");

            try
            {

                // extrait le RSA fixe
                sLigne.Append(sLigRSA.Substring(0, LG_RSA_FIX));

                // determine le nombre d'UM pour se positionner avant le bloc DAS
                int iNumRum;
                try
                {
                    // A count field that is not numeric is treated as zero instead of rejecting
                    // the line.
                    iNumRum = Convert.ToInt32(sLigRSA.Substring(POS_NB_RUM, LG_NB_RUM));
                }
                catch
                {
                    iNumRum = 0;
                }
                // determine le nombre de DAS pour boucler sur les DAS
                int iNumDas;
                try
                {
                    iNumDas = Convert.ToInt32(sLigRSA.Substring(POS_NB_DAS, LG_NB_DAS));
                }
                catch
                {
                    iNumDas = 0;
                }
                // déterminer le nombre d'ACT pour se positionner dans le RSA et le boucler
                int iNumAct;
                try
                {
                    iNumAct = Convert.ToInt32(sLigRSA.Substring(POS_NB_ACT, LG_NB_ACT));
                }
                catch
                {
                    iNumAct = 0;
                }

                //' injecter les DAS du RTT212
                sLigne.Append(sLigRSA.Substring((LG_RSA_FIX + iNumRum * LG_INFO_UM), (iNumDas * LG_COD_DAS)));

                // The action code starts 3 characters into each 21-character action block and its
                // occurrence count starts at 19. The output keeps only 8+2 characters per action.
                int iIndAct = (LG_RSA_FIX + iNumRum * LG_INFO_UM + iNumDas * LG_COD_DAS + 3);

                int iIndOccAct = (LG_RSA_FIX + iNumRum * LG_INFO_UM + iNumDas * LG_COD_DAS + 19);

                //injecter les ACT
                for (int iCptAct = 0; iCptAct < iNumAct; iCptAct++)
                {
                    sLigne.Append(sLigRSA.Substring((iIndAct + iCptAct * LG_INFO_ACT), LG_COD_ACT));
                    sLigne.Append(sLigRSA.Substring((iIndOccAct + iCptAct * LG_INFO_ACT), LG_NB_OCC));
                }

                return sLigne.ToString();
            }
            catch
            {
                //'prb avec la ligne
                return "";
            }
        }


        //' La fonction tt_RSA_DATIM prend en paramètre le fichier RSA et le répertoire de sortie
        public int tt_RSA_DATIM(string sNomFicRSA, string sRepOut)
        {
            string sLigne;

            //' suppression du fichier RTT existant
            try
            {
                // File.Delete does not throw when the file is missing, so this returns 1 only for
                // an invalid path, a locked file or denied access.
                File.Delete(sRepOut + @"\" + "rsa_rtt.txt");
            }
            catch
            {
                return 1;
            }

            //' ouverture des fichiers input/output
            StreamReader fcRSA = new StreamReader(sNomFicRSA, Encoding.Default);
            // The output is overwritten and written in the same ANSI code page used to read the
            // input.
            StreamWriter fcRTT = new StreamWriter(sRepOut + @"\" + "rsa_rtt.txt", false, Encoding.Default);

            sLigne = null;

            int iNumRum;
            StringBuilder sCptExp = new StringBuilder("");

            try
            {
                while ((sLigne = fcRSA.ReadLine()) != null)
                {
                    // The version code is taken at offset 9. A line shorter than 12 characters
                    // throws and stops the whole conversion with code 2.
                    switch (sLigne.Substring(POS_VER, LG_VER)) //212,211, ou 210
                    {
                        case "209":
                        case "210":
                            // Versions 209 and 210 are copied unchanged; any version not listed
                            // adds nothing, so its line is dropped.
                            sCptExp.Append(sLigne);
                            break;
                        case "211":
                            sCptExp.Append(tt_RSA_211(sLigne));
                            break;
                        case "212":
                            //' extraction du RSA_FIX
                            sCptExp.Append(sLigne.Substring(0, LG_RSA_FIX));

                            // détermination du nb d'UM pour se positionner en fin de RSA en vue du PMSI 2014 et 2015
                            // avec les gestion des curasablations et la 212 non définiitive
                            try
                            {
                                iNumRum = Convert.ToInt32(sLigne.Substring(POS_NB_RUM, LG_NB_RUM));
                            }
                            catch
                            {
                                iNumRum = 0;
                            }
                            // The unit blocks are removed and everything after them is kept, so
                            // the output keeps the same layout as the 211 conversion.
                            sCptExp.Append(sLigne.Substring((LG_RSA_FIX + iNumRum * LG_INFO_UM)));
                            break;
                    }
                    // An empty result, either from an unknown version or a failed 211 line, writes
                    // no line instead of a blank one.
                    if (sCptExp.Length > 0)
                        fcRTT.WriteLine(sCptExp.ToString());
                    // The buffer is cleared for each input line so that records are never
                    // concatenated.
                    sCptExp.Remove(0, sCptExp.Length);
                }
                return 0;
            }
            catch
            {
            }
            finally
            {
                //' fermeture des FIC IN/OUT
                fcRTT.Close();
                fcRSA.Close();
            }

            // Reached only after an exception in the loop. Files already written stay partially
            // filled.
            return 2;
        }

    }
}
