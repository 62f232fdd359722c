using System;

namespace QUATEVIA.API.PP.MCO.DATIM
{
	/// <summary>
	/// Moteur des tests DATIM, créé par le code de règles généré (DATIMRules)
	/// </summary>
	public class DATIMEngine
	{
		private string sConnStr;
		private int iTypEtab;

		public DATIMEngine(string connStr, int typEtab)
		{
			sConnStr = connStr;
			iTypEtab = typEtab;
		}
	}
}
