using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace any2csv
{
	/// <summary>
	/// Transforme un fichier à positions fixes en fichier délimité par des virgules,
	/// selon un fichier de format (une ligne par champ : NOM;DEBUT;LONGUEUR, début à 1)
	/// </summary>
	public class AnyToCsv
	{
		/// <summary>
		/// Rend 0 une fois le fichier sRepSor + sNomSor écrit (ligne d'en-tête des noms de champ, valeurs
		/// sans espaces autour), 1 si un fichier est introuvable, 2 si le format est incorrect
		/// </summary>
		public int lance_any2csv(string sFicEnt, string sNomSor, string sRepSor, string sFicFmt)
		{
			if (!File.Exists(sFicEnt) || !File.Exists(sFicFmt))
				return 1;
			List<string> lNoms = new List<string>();
			List<int> lDebuts = new List<int>();
			List<int> lLongueurs = new List<int>();
			try
			{
				foreach (string sLig in File.ReadAllLines(sFicFmt, Encoding.Default))
				{
					if (sLig.Trim() == "")
						continue;
					string[] aPrt = sLig.Split(';');
					lNoms.Add(aPrt[0].Trim());
					lDebuts.Add(Convert.ToInt32(aPrt[1]) - 1);
					lLongueurs.Add(Convert.ToInt32(aPrt[2]));
				}
			}
			catch
			{
				return 2;
			}
			using (StreamWriter oSor = new StreamWriter(sRepSor + sNomSor, false, Encoding.Default))
			{
				oSor.WriteLine(string.Join(",", lNoms.ToArray()));
				foreach (string sLig in File.ReadAllLines(sFicEnt, Encoding.Default))
				{
					string[] aVal = new string[lNoms.Count];
					for (int i = 0; i < lNoms.Count; i++)
					{
						string sVal = "";
						if (lDebuts[i] < sLig.Length)
							sVal = sLig.Substring(lDebuts[i], Math.Min(lLongueurs[i], sLig.Length - lDebuts[i])).Trim();
						if (sVal.IndexOfAny(new char[] { ',', '"' }) >= 0)
							sVal = "\"" + sVal.Replace("\"", "\"\"") + "\"";
						aVal[i] = sVal;
					}
					oSor.WriteLine(string.Join(",", aVal));
				}
			}
			return 0;
		}
	}
}
