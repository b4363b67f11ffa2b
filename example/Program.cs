using System;
using System.Reflection; //Assembly

namespace Host
{
	//does Civil 3D's part: creates the subassembly by name and calls it through reflection
	internal static class Program
	{
		private static void Main()
		{
			Assembly subassembly = Assembly.Load("Bordstein_mit_Fase_und_Betonmulde");
			Type type = subassembly.GetType("Subassembly.Bordstein_mit_Fase_und_Betonmulde", true);
			object instance = Activator.CreateInstance(type);
			// Calls run in this fixed order; each must be public and parameterless, as Invoke
			// passes no arguments.
			foreach (string name in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
			{
				type.GetMethod(name).Invoke(instance, null);
			}
		}
	}
}
