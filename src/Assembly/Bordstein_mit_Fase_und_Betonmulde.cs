/*
 * Builds, loads and forwards calls to a proxy assembly compiled at runtime from a text template.
 * The static constructor decides whether the proxy DLL next to the executing assembly must be
 * regenerated. If so, it fills the template's placeholders and compiles it with CompileCodes.
 * InitializeMethods then loads the DLL, resolves four parameterless methods by reflection and
 * creates one shared proxy instance. Each instance wrapper invokes its cached method on that
 * shared object, so all of them depend on the static constructor having completed successfully.
 */
using System;
using System.CodeDom.Compiler; //CompilerParameters
using System.IO;
using System.Windows.Forms; //Application.ExecutablePath
using System.Reflection; //Assembly
using System.Diagnostics; //Conditional


namespace Subassembly
{
	internal class Bordstein_mit_Fase_und_Betonmulde
	{
		//define the type of a proxy getter/setter
		private static System.Object _subassemblyProxy =null;
		/// <summary>
		/// Reflection handles are cached once per process and stay null until InitializeMethods
		/// resolves them.
		/// </summary>
		private static MethodInfo _DrawMethod=null;
		private static MethodInfo _GetLogicalNamesMethod=null;
		private static MethodInfo _GetInputParametersMethod=null;
		private static MethodInfo _GetOutputParametersMethod=null;
		
		//the static constructor
		static Bordstein_mit_Fase_und_Betonmulde()
		{
			//at first initialize some variables
			_subassemblyProxy =null;
			_DrawMethod=null;
			_GetLogicalNamesMethod=null;
			_GetInputParametersMethod=null;
			_GetOutputParametersMethod=null;
			
			// The proxy DLL is placed next to this assembly, while the template is looked up
			// beside the host executable, so the two may sit in different directories.
			string executingDLLPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string proxyDLLPath = Path.Combine(executingDLLPath, "9c500fc6fe3e4dd282922f0476169544_Proxy.dll");

			string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
			string ProxyDllTemplatePath = Path.Combine(exeDir, "ProxyDllTemplate.tpl");

			// Regeneration happens when the DLL is absent, or when a template exists and was
			// written later than the DLL; an existing DLL with no template next to the executable
			// is reused unchanged.
			bool needGen = false;
			if (!File.Exists(proxyDLLPath))
			{
				needGen = true;
			}
			//generate proxy dll if first time or template is provided but dll is old
			else if (File.Exists(ProxyDllTemplatePath))
			{
				DateTime proxyDLLTime = File.GetLastWriteTime(proxyDLLPath);
				DateTime templateTime = File.GetLastWriteTime(ProxyDllTemplatePath);
				if (proxyDLLTime < templateTime)
				{
					needGen = true;
				}
			}
			
			if (needGen)
			{
				string tpl = File.ReadAllText(ProxyDllTemplatePath);
				// The placeholders become this class's name, its fixed file key and a version
				// string, so the generated type carries the name that InitializeMethods later
				// requests.
				string proxyDllContents = tpl.Replace("%SubassemblyClassName_Proxy%", "Bordstein_mit_Fase_und_Betonmulde");
				proxyDllContents = proxyDllContents.Replace("%XamlFileName_Proxy%", "9c500fc6fe3e4dd282922f0476169544");
				proxyDllContents = proxyDllContents.Replace("%Version_Proxy%", "10.5.604.0");
                string[] dllReferenced =
                {
                    "System.Windows.Forms.dll"
                    ,"Microsoft.CSharp.dll"
                    ,"System.dll"
                };
            
                // The old file is removed first so the compiler writes a fresh assembly at the
                // same path.
                if (File.Exists(proxyDLLPath))
                {
                    //remove the old on disk dll
                    File.Delete(proxyDLLPath);
                }

                CompileCodes(proxyDllContents, dllReferenced, proxyDLLPath);
			}
			InitializeMethods(proxyDLLPath);
		}
	
		private static void InitializeMethods(string dllFile)
		{
			try
			{
				Assembly subassemblyProxy = Assembly.LoadFrom(dllFile);
				// Passing true makes GetType throw instead of returning null; that exception, like
				// the MissingMethodException below, is wrapped by the catch together with the DLL
				// path.
				Type dummyType = subassemblyProxy.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Bordstein_mit_Fase_und_Betonmulde", true);
				_DrawMethod = dummyType.GetMethod("Draw");
				_GetLogicalNamesMethod = dummyType.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = dummyType.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = dummyType.GetMethod("GetOutputParameters");
				if (_DrawMethod == null || _GetLogicalNamesMethod == null || _GetInputParametersMethod == null || _GetOutputParametersMethod == null)
				{
					throw new System.MissingMethodException(dummyType.FullName, "Draw, GetLogicalNames, GetInputParameters or GetOutputParameters");
				}
                _subassemblyProxy = Activator.CreateInstance(dummyType);
			}
			catch (System.Exception e)
			{
				throw new System.ApplicationException("Failed to load the proxy assembly " + dllFile, e);
			}
		}

   
		/// <summary> 
		/// Compile the given set of source strings. 
		/// </summary> 
		/// <param name="sourceCodes">Source code strings</param> 
		/// <param name="assembliesReferenced">References to other .NET assemblies.</param> 
		/// <param name="outputDLLPath">Export output assembly file name.</param> 
		static void CompileCodes(string sourceCodes, string[] assembliesReferenced,  
									string outputDLLPath) 
		{ 
			// Set the required source code language settings 
			CompilerParameters compilerParams = new CompilerParameters(assembliesReferenced, outputDLLPath, true); 
			// The true passed to the constructor asks for debug information, and
			// GenerateExecutable false makes the output a class library rather than an executable.
			compilerParams.GenerateExecutable = false; 
			
			using (Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
			{
				var results = provider.CompileAssemblyFromSource(compilerParams, new string[] { sourceCodes });
				// Any compile error aborts type initialization, with the error collection's text
				// appended to the message.
				if (results.Errors.HasErrors == true)
				{
					throw new System.ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
				}
			}
		} 
		//wrap regular SEDrawingFunctions here
        public void Draw()
        {
            // A null argument array matches the parameterless proxy methods; any return value is
            // discarded, and exceptions thrown by the proxy arrive wrapped in
            // TargetInvocationException.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
	}
}
