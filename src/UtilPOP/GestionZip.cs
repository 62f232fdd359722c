using System;
using System.IO;
using System.IO.Compression;

namespace UtilPOP
{
	/// <summary>
	/// Gestion des dossiers de travail et des archives zip
	/// </summary>
	public class GestionZip
	{
		/// <summary>
		/// Supprime un dossier et son contenu (un dossier absent n'est pas une erreur)
		/// </summary>
		public bool DeleteFolder(string sDossier)
		{
			try
			{
				if (Directory.Exists(sDossier))
					Directory.Delete(sDossier, true);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Crée un dossier (et ses parents)
		/// </summary>
		public bool CreateFolder(string sDossier)
		{
			try
			{
				Directory.CreateDirectory(sDossier);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Décompresse une archive dans un dossier ; false si l'archive est absente ou invalide
		/// </summary>
		public bool UnZipToFolder(string sZip, string sDossier)
		{
			try
			{
				using (ZipArchive oZip = ZipFile.OpenRead(sZip))
				{
					foreach (ZipArchiveEntry oEntree in oZip.Entries)
					{
						if (oEntree.Name != "")
							oEntree.ExtractToFile(Path.Combine(sDossier, oEntree.Name), true);
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Crée une archive contenant les fichiers donnés, à sa racine
		/// </summary>
		public bool ZipFolder(string[] sFichiers, string sZipOut)
		{
			try
			{
				File.Delete(sZipOut);
				using (ZipArchive oZip = ZipFile.Open(sZipOut, ZipArchiveMode.Create))
				{
					foreach (string sFic in sFichiers)
						oZip.CreateEntryFromFile(sFic, sFic.Substring(sFic.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
