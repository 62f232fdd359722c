using System;
using System.Runtime.InteropServices;

public class CDllGenrsa
{
    public string ErrMess = "";
    /// <summary>
    /// The native library is loaded at the first call, so a missing DLL only shows up as
    /// DllNotFoundException when a launcher calls it, where it is caught.
    /// </summary>
    [DllImport("genrsadatim1.dll", EntryPoint = "genrsa", CallingConvention = CallingConvention.Cdecl)]
    private static extern int genrsa1(string sFicEnt, string sFicSor, string sRepTab, string sFicUM, string sFicTrans, string PathLog, string PathDiff);
    /// <summary>
    /// Same entry point name as genrsa1 but in another DLL. It takes an extra version string, so
    /// the two argument lists are not interchangeable.
    /// </summary>
    [DllImport("genrsadatim2.dll", EntryPoint = "genrsa", CallingConvention = CallingConvention.Cdecl)]
    private static extern int genrsa2(string sFicEnt, string sFicSor, string sRepTab, string sFicUM, string sFicTrans, string PathLog, string PathDiff,string VersionGenrsa);

    /// <summary>
    /// This variant takes no UM file and backs the six-parameter overload.
    /// </summary>
    [DllImport("genrsadatim79.dll", EntryPoint = "genrsa79", CallingConvention = CallingConvention.Cdecl)]
    private static extern int genrsa79(string sFicEnt, string sFicSor, string sRepTab, string sFicTrans, string PathLog, string PathDiff);
    [DllImport("genrsapdatim1.dll", EntryPoint = "genrsap", CallingConvention = CallingConvention.Cdecl)]
    private static extern int genrsap1(string sFicEnt, string sFicSor, string sRepTab, string sFicTrans, string PathLog, string spathErr, string sPathRes, string PathDiff, int iSoinsP);
    #region lance_DllGenrsa...
    /// <summary>
    /// Anonymise les libellés des actes et diagnostics d'un RSS
    /// </summary>
    /// <param name="iDll">Définit la version de l'anonymiseur à utiliser</param>
    /// <param name="sFicEnt">Chemin complet du enom de fichier d'entrée </param>
    /// <param name="sFicSor">Chemin complet du enom de fichier de sortie </param>
    /// <param name="sRepTab">Chemin absolu du répertoire d'implantation des </param>
    /// <param name="sFicUM">Chemin complet du nom de fichier des UM</param>
    /// <param name="sFicTrans">Chemin complet du nom de fichier des formats de transfert</param>
    /// <param name="sPathLog">Chemin complet du nom de fichier du log des anomalies</param>
    /// <param name="sPathDiff">Chemin complet du fichier des RSS à l'origine des UM Placeholder </param>
    /// <param name="sVerGenrsa">Version de Genrsa à appliquer</param>
    /// <returns>Récupération du code retour de chargement ou -1 en cas d'érreur</returns>
    public int lance_DllGenrsa(int iDll, string sFicEnt, string sFicSor, string sRepTab, string sFicUM, string sFicTrans, string sPathLog, string sPathDiff,string sVerGenrsa)
    {
        // Every failure path sets ErrMess and returns -1. Any other value is the native return
        // code passed through unchanged. ErrMess is never cleared on success, so it can still hold
        // an earlier message.
        try
        {
            // Only iDll 1 and 2 are handled, and sVerGenrsa is only passed to version 2.
            if (iDll == 1)
            {
                return genrsa1(sFicEnt, sFicSor, sRepTab, sFicUM, sFicTrans, sPathLog, sPathDiff);
            }
            else if (iDll == 2)
            {
                return genrsa2(sFicEnt, sFicSor, sRepTab, sFicUM, sFicTrans, sPathLog, sPathDiff,sVerGenrsa);
            }
            else
            {
                ErrMess = "Aucune dll présente ne permet l'anonymisation de votre fichier de RSS.";
                return -1;
            }
        }
        catch (DllNotFoundException)
        {
            ErrMess = "Le module d'anonymisation est introuvable.";
            return -1;
        }
        catch (Exception Excep)
        {
            ErrMess = Excep.Message;
            return -1;
        }
    }

    /// <summary>
    /// Anonymise les libellés des actes et diagnostics d'un RSS
    /// </summary>
    /// <param name="sFicEnt">Chemin complet du enom de fichier d'entrée </param>
    /// <param name="sFicSor">Chemin complet du enom de fichier de sortie </param>
    /// <param name="sRepTab">Chemin absolu du répertoire d'implantation des </param>
    /// <param name="sFicTrans">Chemin complet du nom de fichier des formats de transfert</param>
    /// <param name="sPathLog">Chemin complet du nom de fichier du log des anomalies</param>
    /// <param name="sPathDiff">Chemin complet du fichier des RSS à l'origine des UM Placeholder </param>
    /// <returns>Récupération du code retour de chargement ou -1 en cas d'érreur</returns>
    public int lance_DllGenrsa(string sFicEnt, string sFicSor, string sRepTab, string sFicTrans, string sPathLog, string sPathDiff)
    {
        try
        {
            return genrsa79(sFicEnt, sFicSor, sRepTab, sFicTrans, sPathLog, sPathDiff);
        }
        catch (DllNotFoundException)
        {
            ErrMess = "Le module d'anonymisation est introuvable";
            return -1;
        }
        catch (Exception Excep)
        {
            ErrMess = Excep.Message;
            return -1;
        }
    }
    #endregion
    /// <summary>
    /// Anonymise les libellés des actes et diagnostics d'un RSP
    /// </summary>
    /// <param name="iDll">Définit la version d'anonymiseur à utiliser</param>
    /// <param name="sFicEnt">Chemin complet du enom de fichier d'entrée </param>
    /// <param name="sFicSor">Chemin complet du enom de fichier de sortie </param>
    /// <param name="sRepTab">Chemin absolu du répertoire d'implantation des </param>
    /// <param name="sFicTrans">Chemin complet du nom de fichier des formats de transfert</param>
    /// <param name="sPathLog">Chemin complet du nom de fichier du log des anomalies</param>
    /// <param name="sPathErr">Chemin complet du fichier des RSP à l'origine des UM Placeholder </param>
    /// <param name="sPathRes">Chemin complet du Fichier des RSP globalement anonymiser</param>
    /// <param name="sPathDiff">Chemin complet du fichier des RSS à l'origine des UM Placeholder</param>
    /// <param name="iSoinsP">Indique si la table sert à l'anonimysation des libellés soins palliatifs </param>
    /// <returns>Récupération du code retour de chargement ou -1 en cas d'érreur</returns>
    public int  lance_DllAgraf(int iDll, string sFicEnt, string sFicSor, string sRepTab, string sFicTrans, string sPathLog,string sPathErr,string sPathRes,string sPathDiff,int iSoinsP)
    {
        try
        {
            // Only iDll 1 is handled. Any other value returns -1 with the same message as the RSS
            // launcher.
            if (iDll == 1)
            {
                return genrsap1(sFicEnt, sFicSor, sRepTab, sFicTrans, sPathLog,sPathErr,sPathRes, sPathDiff, iSoinsP);
            }
            ErrMess = "Aucune dll présente ne permet l'anonymisation de votre fichier de RSS.";
            return -1;
        }
        catch (DllNotFoundException)
        {
            ErrMess = "Le module d'anonymisation est introuvable";
            return -1;
        }
        catch (Exception Excep)
        {
            ErrMess = Excep.Message;
            return -1;
        }
    }
}
