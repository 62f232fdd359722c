using System;
using System.Runtime.InteropServices;
using Xunit.Runner.InProc.SystemConsole;

namespace ExtractDatim.Tests
{
	// Point d'entrée des tests. Sous Mono, l'arrêt du runtime croise parfois la tâche que xunit
	// lance à la fin (Task.Delay) et le processus s'arrête sur SIGABRT (code 134) alors que tous
	// les tests ont passé : on quitte donc sans arrêter le runtime, avec le code de xunit.
	internal static class Lanceur
	{
		[DllImport("libc")]
		private static extern void _exit(int iCode);

		public static int Main(string[] args)
		{
			int iRet = ConsoleRunner.Run(args).GetAwaiter().GetResult();
			Console.Out.Flush();
			if (Type.GetType("Mono.Runtime") != null)
				_exit(iRet);
			return iRet;
		}
	}
}
