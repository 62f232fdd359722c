using System.Text;
using System.Runtime.InteropServices;

namespace Ini
{
    //*******************************
    //
    // Classe permettant de lire ou 
    // d'écrire des fichiers inis
    // écrit en C#
    //
    //*******************************
    public class IniFile // déclaration de la classe
    {
        public string path; // déclaration d'un champ public
                     // les champs  ne peuvent pas se mettre 
                     // sur la même ligne pour plusieurs variables

        //********************************************
        // Fonction qui contient les appels aux DLL système
        //***********************************
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// The StringBuilder receives the value; its capacity must be at least the size argument
        /// passed with it.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        public IniFile(string INIPath) // Constructeur de la classe (pas de retour)
        {                               // permet de mettre à jour la variable path (chemin du fichier)
            // The path is passed unchanged to the profile API, which looks in the Windows
            // directory when no folder is given.
            path = INIPath;
        }

        //*******************************************
        //   Fonction d'écriture d'une valeur dans un fichier ini
        // en fonction d'une section et d'une clé
        //**********************************************
        public void IniWriteValue(string Section, string Key, string Value) // notez le public
                                                            // les méthodes peuvent être public
                                                            // private ou protected
        {
            // The API return value is ignored, so a failed write is not reported. A null Key
            // deletes the whole section, and a null Value deletes the key.
            WritePrivateProfileString(Section, Key, Value, this.path); // pas de retour pour cette fonction
        }

        //****************************************
        //  Fonction permettant de lire une valeur d'un fichier ini
        // en fonction d'une clé et d'une section données
        //********************************************
        public string IniReadValue(string Section, string Key) // notez le type de retour "string"
        {
            // Values longer than 254 characters are truncated, since one slot is used for the
            // terminating null.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
            // A missing key or file returns an empty string, so it cannot be told apart from a key
            // set to an empty value.
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
