using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UtilPOP
{
	/// <summary>
	/// Contrôle d'intégrité des fichiers : manifeste et signature (empreinte MD5 en hexadécimal)
	/// </summary>
	public class ControlIntegrite
	{
		private static string Empreinte(Stream oFlux)
		{
			using (MD5 oMd5 = MD5.Create())
				return BitConverter.ToString(oMd5.ComputeHash(oFlux)).Replace("-", "");
		}

		/// <summary>
		/// Écrit dans le manifeste l'empreinte du fichier
		/// </summary>
		public bool GenereManifeste(string sFichier, string sManifeste)
		{
			File.WriteAllText(sManifeste, CalculVersion(new string[] { sFichier }));
			return true;
		}

		/// <summary>
		/// Vérifie que le fichier a toujours l'empreinte écrite dans son manifeste
		/// </summary>
		public bool VerifieIntegrite(string sFichier, string sManifeste)
		{
			if (!File.Exists(sFichier) || !File.Exists(sManifeste))
				return false;
			return File.ReadAllText(sManifeste).Trim() == CalculVersion(new string[] { sFichier });
		}

		/// <summary>
		/// Signature unique du contenu des fichiers, pris dans l'ordre donné
		/// </summary>
		public string CalculVersion(string[] sFichiers)
		{
			MemoryStream oTout = new MemoryStream();
			foreach (string sFic in sFichiers)
			{
				byte[] aOctets = File.ReadAllBytes(sFic);
				oTout.Write(aOctets, 0, aOctets.Length);
			}
			oTout.Position = 0;
			return Empreinte(oTout);
		}
	}
}
