using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.IO;
using Microsoft.Win32;
namespace Gestion
{
  //**********************************************************
  //  CLASSE DE FONCTIONS DIVERSES
  //**********************************************************
  public class Fonctions
  {
    //  Attributs
    // Msg d'erreur
    public string ErrMess;

    //  Constructeur
    public Fonctions()
    {
    }

    /// <summary>
    /// Supprime l'ensemble des fichiers d'un répertoire
    /// </summary>
    /// <param name="sFolderPath"></param>
    public bool DeleteFolder(string sFolderPath)
    {
        try
        {
            // Recursive delete of the folder and everything under it. A missing folder counts as
            // success; only a security exception returns false, and other IO errors propagate to
            // the caller.
            Directory.Delete(sFolderPath, true);
        }
        catch (DirectoryNotFoundException)
        {
        }
        catch (System.Security.SecurityException)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Supprime le fichier du répertoire
    /// </summary>
    /// <param name="sFilePath"></param>
    public bool DeleteFile(string sFilePath)
    {
        try
        {
            // File.Delete does not throw when the file is absent, so the FileNotFoundException
            // handler is not the path that makes a missing file succeed.
            File.Delete(sFilePath);
        }
        catch (System.IO.FileNotFoundException)
        {
        }
        catch (System.Security.SecurityException)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Créer un répertoire
    /// </summary>
    /// <param name="sFolderPath"></param>
    public bool CreateFolder(string sFolderPath)
    {
        try
        {
            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // already exists, so an existing folder returns true.
            Directory.CreateDirectory(sFolderPath);
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return false;
        }
        catch (System.Security.SecurityException)
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// Teste l'existence d'un fichier
    /// </summary>
    /// <param name="sPathFic"></param>
    public bool Exist(string sPathFic)
    {
      System.IO.FileInfo f = new System.IO.FileInfo(sPathFic);
      if (f.Exists)
        return true;
      else 
        return false;
    }

    /// <summary>
    /// Teste l'existence d'un répertoire
    /// </summary>
    /// <param name="sFolder"></param>
    /// <returns></returns>
    public bool ExistFolder(string sFolder)
    {
      if (System.IO.Directory.Exists(sFolder))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Recherche d'une valeur dans une liste
    /// </summary>
    /// <param name="Val"></param>
    /// <param name="Liste"></param>
    public bool bCompListe(string Val, string[] Liste)
    {

        if (Liste == null)
            return false;
        if (Val == null)
            return false;

        for (int i = 0; i < Liste.Length; i++)
        {
            // Ordinal, case-sensitive comparison; a null entry in the list never matches because a
            // null value is rejected above.
            if (Val == Liste[i])
                return true;
        }

        return false;
    }


    /// <summary>
    /// Rend -1 pour une valeur introuvable 
    /// Rend l'indice 
    /// </summary>
    /// <param name="Val"></param>
    /// <param name="Liste"></param>
    public int iCompListe(string Val, string[] Liste)
    {

        if (Liste == null)
            return -1;
        if (Val == null)
            return -1;

        for (int i = 0; i < Liste.Length; i++)
        {
            // Returns the index of the first match, so with duplicates the lowest index wins.
            if (Val == Liste[i])
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Comparaison de fichier
    /// Retour : 0 si fichiers pareils ; 1 sinon ; -1 si erreur
    /// </summary>
    /// <param name="Fic1"></param>
    /// <param name="Fic2"></param>
    public int CompFic(string Fic1, string Fic2)
    {
      ErrMess = "";
      int iRet = -1;

      //test des 2 noms de fichier, puis existence des fichiers
      if (Fic1 == "" || Fic1 == null)
      {
          ErrMess = "Fichier inexistant ou invalide";
          return iRet;
      }
      if (!this.Exist(Fic1))
      {
          ErrMess = "Fichier inexistant ou invalide";
          return iRet;
      }

      if (Fic2 == "" || Fic2 == null)
      {
          ErrMess = "Fichier inexistant ou invalide";
          return iRet;
      }
      if (!this.Exist(Fic2))
      {
          ErrMess = "Fichier inexistant ou invalide";
          return iRet;
      }

      // ouverture des sources
      System.IO.FileStream fs1 = new System.IO.FileStream(Fic1, System.IO.FileMode.Open);
      // Encoding.Default is the machine's ANSI code page, so both files are decoded the same way
      // and compared as text lines, not bytes.
      System.IO.StreamReader Fichier1 = new System.IO.StreamReader(fs1, System.Text.Encoding.Default);

      // Files are opened in read/write access mode by default, so a file locked by another process
      // throws here rather than returning -1.
      System.IO.FileStream fs2 = new System.IO.FileStream(Fic2, System.IO.FileMode.Open);
      System.IO.StreamReader Fichier2 = new System.IO.StreamReader(fs2, System.Text.Encoding.Default);


      // variables locales
      string sLigne1,sLigne2;

      // Compare chaque ligne des 2 fichiers
      do
      {
        sLigne1 = Fichier1.ReadLine();
        sLigne2 = Fichier2.ReadLine();

        // Both readers reaching the end together on the same pass means every line matched.
        if (sLigne1 == null && sLigne2 == null)
        {
          iRet = 0;
          ErrMess = "les fichiers sont identiques";
          break;
        }
        else if (sLigne1 != null && sLigne2 != null)
        {
          if (sLigne1 == sLigne2)
          {
            iRet = 0;
            ErrMess = "les fichiers sont identiques";
          }
          else
          {
            iRet = 1;
            ErrMess = "les fichiers sont différents";
            break;
          }
        }
        else
        {
          // One file ended before the other, so the files differ even if all shared lines matched.
          // Line endings are not compared, so files differing only in CRLF versus LF count as
          // identical.
          iRet = 1;
          ErrMess = "les fichiers sont différents";
          break;
        }


      } while (sLigne1 != null && sLigne2 != null);


            // Fermeture des fichiers
      Fichier1.Close();
      Fichier2.Close();

      // Retour
      return iRet;

    }
    
    /// <summary>
    /// Test metier pour le dévelopeur
    /// </summary>
    public string Init()
    {
      string sDev = "Développé par Jeanne DUPONT";
      return sDev;
    }

    /// <summary>
    /// Teste si la variable donnée en paramètre 
    /// est un long
    /// </summary>
    /// <param name="Valeur"></param>
    public bool IsInteger(string Valeur)
    {
      try
      {
        // Accepts any value in the long range, including a sign and surrounding spaces; null
        // converts to 0 and therefore returns true.
        Convert.ToInt64(Valeur);
        return true;
      }
      catch
      {
        return false;
      }
    }


    /// <summary>
    /// Calcul la date de début d'une année
    /// avec séparateur "/" si sep==true
    /// </summary>
    /// <param name="an"></param>
    /// <param name="sep"></param>
    public string CalculDateDeb(string an, bool sep)
    {
      ErrMess = "";
      if ((an == "")||(an==null))
        return null;

      // The whole value must be 20 followed by two digits, since it is used as is in the result.
      Regex regex_an = new Regex("^20[0-9]{2}$");

      if (!regex_an.IsMatch(an))
      {
        this.ErrMess = "Format incorrect";
        return null;
      }
      
      if (sep)
        return "01/01/" + an;
      else
        return "0101" + an;
    }

    /// <summary>
    /// Calcul la date de fin d'un trimestre d'une année
    /// avec séparateur "/" si sep==true
    /// </summary>
    /// <param name="an"></param>
    /// <param name="trim"></param>
    /// <param name="sep"></param>
    public string CalculDateFin(string an,string trim, bool sep)
    {
      ErrMess = "";

      string sDate = "";

      if ((an == "")||(an==null))
        return null;

      Regex regex_an = new Regex("^20[0-9]{2}$");
      if (!regex_an.IsMatch(an))
      {
        this.ErrMess = "Format incorrect";
        return null;
      }

      if ((trim == "") || (trim == null))
        return null;

      // Also unanchored: "15" passes this check because it contains "1"; the switch below is what
      // rejects anything other than exactly "1" to "4".
      Regex regex_tri = new Regex("[1-4]{1}");
      if (!regex_tri.IsMatch(trim.Trim()))
      {
        this.ErrMess = "Format incorrect";
        return null;
      }

      // The untrimmed value is compared here, so " 2" passes the regex but falls to the default
      // case.
      switch (trim)
      {
        case "1":
          sDate = "31/03/" + an;
          break;
        case "2":
          sDate = "30/06/" + an;
          break;
        case "3":
          sDate = "30/09/" + an;
          break;
        case "4":
          sDate = "31/12/" + an;
          break;
        default:
          this.ErrMess = "Erreur dans la définition du trimestre : " + trim;
          return null;
      }

      //' resultat avec séparateur
      if (sep)
        return sDate;
      else//' resultat sans séparateur
        return sDate.Replace("/","");
    }
  }
}
