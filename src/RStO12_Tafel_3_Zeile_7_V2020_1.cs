namespace Subassembly
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    
    /// <summary>
    /// All state is static, so every instance shares one proxy object built once per process.
    /// </summary>
    internal class RStO12_Tafel_3_Zeile_7_V2020_1
    {
        
        private static object _subassemblyProxy;
        
        private static MethodInfo _DrawMethod;
        
        private static MethodInfo _GetLogicalNamesMethod;
        
        private static MethodInfo _GetInputParametersMethod;
        
        private static MethodInfo _GetOutputParametersMethod;
        
        static RStO12_Tafel_3_Zeile_7_V2020_1()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;
            string assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string proxyPath = Path.Combine(assemblyDir, "cbb43515fb4840e8a1dfdb16cb4b4bed_Proxy.dll");
            string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
            string templatePath = Path.Combine(exeDir, "ProxyDllTemplate.tpl");
            bool needs = false;
            // If current dll file hasn't existed, or the file need to be refreshed, compile a new dll assembly.
            if (!File.Exists(proxyPath))
            {
                needs = true;
            }
            else
            {
                if (File.Exists(templatePath))
                {
                    DateTime dllLastWriteTime = File.GetLastWriteTime(proxyPath);
                    DateTime templateLastWriteTime = File.GetLastWriteTime(templatePath);
                    // Only a template strictly newer than the proxy triggers a rebuild; equal
                    // timestamps keep the existing proxy.
                    if (dllLastWriteTime < templateLastWriteTime)
                    {
                        // If the template file is newer than current dll file, compile a new dll assembly file.
                        needs = true;
                    }
                }
            }
            
            if (needs)
            {
                // Compile a proxy DLL to access the implementation
                // The placeholder tokens must match the template exactly; an unmatched token is
                // left in the source and will usually fail compilation.
                string sourceCodes = File.ReadAllText(templatePath).Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_3_Zeile_7_V2020_1");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "cbb43515fb4840e8a1dfdb16cb4b4bed");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.1361.0");
			
				string assemblyForms = "System.Windows.Forms.dll";
				string assemblyCsharp = "Microsoft.CSharp.dll";
				string assemblySystem = "System.dll";
				string[] assembliesReferenced = new []{ assemblyForms, assemblyCsharp, assemblySystem };
				
				// Remove the old dll
				if (File.Exists(proxyPath))
					File.Delete(proxyPath);

                // Compile sourceCodes
                CompileCodes(sourceCodes, assembliesReferenced, proxyPath);
            }
            // Initialize the methods in the proxy dll.
            InitializeMethods(proxyPath);
        }
        
        static void InitializeMethods(string dllFile)
        {
            try
            {
                // Assembly.LoadFrom locks the proxy file for the life of the process, so a newer
                // template only takes effect on the next start, when the file can be deleted and
                // rebuilt.
                Assembly asm = Assembly.LoadFrom(dllFile);
                // This name must agree with the namespace in the template and the class name
                // substituted above, or the lookup throws.
                Type subasmType = asm.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_3_Zeile_7_V2020_1", true);
                _DrawMethod = subasmType.GetMethod("Draw");
                _GetLogicalNamesMethod = subasmType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = subasmType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = subasmType.GetMethod("GetOutputParameters");
                

                _subassemblyProxy = Activator.CreateInstance(subasmType);
            }
            catch (System.Exception ex)
            {
                throw new System.ApplicationException("Failed to load the proxy assembly!", ex);
            }
        }
        
        static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument asks for debug information; the compiler writes the proxy to outputDLLPath on disk
            // rather than keep it only in memory.
            CompilerParameters compilerParam = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            compilerParam.GenerateExecutable = false;
		
            using(var provider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                var compilerRes = provider.CompileAssemblyFromSource(compilerParam, sourceCodes);
                if (compilerRes.Errors.HasErrors)
                {
                    // This escapes the static constructor, so the type fails with a
                    // TypeInitializationException and stays unusable for the rest of the process;
                    // the old proxy has already been deleted.
                    throw new System.ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, compilerRes.Errors.Cast<CompilerError>()));
                }
            }
        }
        
        public void Draw()
        {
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
