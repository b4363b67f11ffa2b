// Stand-in for the ProxyDllTemplate.tpl that Civil 3D's Subassembly Composer runtime ships beside its executable.
// The subassembly fills in its placeholders and compiles it; this one only prints each call and reads no XAML.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	public class %SubassemblyClassName_Proxy%
	{
		public void Draw()
		{
			Print("Draw");
		}

		public void GetLogicalNames()
		{
			Print("GetLogicalNames");
		}

		public void GetInputParameters()
		{
			Print("GetInputParameters");
		}

		public void GetOutputParameters()
		{
			Print("GetOutputParameters");
		}

		private static void Print(string call)
		{
			Console.WriteLine(call + ": %SubassemblyClassName_Proxy% %XamlFileName_Proxy%.xaml %Version_Proxy%");
		}
	}
}
