using System;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;

namespace CS_Script
{
	/// <summary>
	/// Compile en mémoire un source C# et appelle la méthode Main de la classe qu'il définit
	/// </summary>
	public class CS_Script
	{
		/// <summary>
		/// false si le source ne compile pas ou si Main lève une exception
		/// </summary>
		public bool ExecuteSource(string sSource, params object[] args)
		{
			try
			{
				CompilerParameters oParam = new CompilerParameters();
				oParam.GenerateInMemory = true;
				oParam.GenerateExecutable = false;
				oParam.ReferencedAssemblies.Add("System.dll");
				oParam.ReferencedAssemblies.Add("System.Data.dll");
				oParam.ReferencedAssemblies.Add("System.Xml.dll");
				oParam.ReferencedAssemblies.Add("System.Configuration.dll");
				oParam.ReferencedAssemblies.Add(typeof(CS_Script).Assembly.Location);
				CompilerResults oRes = new CSharpCodeProvider().CompileAssemblyFromSource(oParam, sSource);
				if (oRes.Errors.HasErrors)
					return false;
				foreach (Type t in oRes.CompiledAssembly.GetTypes())
				{
					MethodInfo oMain = t.GetMethod("Main");
					if (oMain == null)
						continue;
					oMain.Invoke(oMain.IsStatic ? null : Activator.CreateInstance(t), args);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
	}
}
