using System;
using System.IO;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;

namespace ZallaFen {
    /// <summary>
    /// Provides C# scripting in a .NET application.
    /// </summary>
    public class CSharpScripting {
        #region Constructor
        /// <summary>
        /// Private constructor: the class is used only through its static methods.
        /// </summary>
        private CSharpScripting() {

        }
        #endregion

        #region Methods
        /// <summary>
        /// Compile A File
        /// </summary>
        /// <param name="filename">
        /// the file to compile
        /// </param>
        /// <returns>
        /// a CompilerResults object
        /// </returns>
        private static CompilerResults CompileFile(string filename) {
            // Both compile paths create a new provider on each call.
            CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp");

            // Configure parameters.
            CompilerParameters cp = new CompilerParameters();
            // The assembly stays in memory and is loaded into the current AppDomain, so every
            // compile adds an assembly that is never unloaded.
            cp.GenerateInMemory = true;
            cp.GenerateExecutable = false;

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies) {
                // Dynamic assemblies throw NotSupportedException on Location, so they are skipped.
                if (!a.IsDynamic && a.Location.Length > 0) cp.ReferencedAssemblies.Add(a.Location);
            }

            // Invoke compilation of the source file.
            return provider.CompileAssemblyFromFile(cp, new string[] { filename });
        }

        /// <summary>
        /// Compile A Source
        /// </summary>
        /// <param name="source">
        /// the source to compile
        /// </param>
        /// <returns>
        /// a compile results
        /// </returns>
        private static CompilerResults CompileSource(string source) {
            CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp");

            // Configure parameters.
            CompilerParameters cp = new CompilerParameters();
            cp.GenerateInMemory = true;
            cp.GenerateExecutable = false;

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies) {
                try {
                    // Skips assemblies without a file location and dynamic ones that throw.
                    if (a.Location.Length > 0)
                        cp.ReferencedAssemblies.Add(a.Location);
                } catch (NotSupportedException) { }
            }

            // add locally loaded assemblies here
            foreach (Assembly a in GetLocalAssemblies()) {
                try {
                    cp.ReferencedAssemblies.Add(a.Location);
                } catch (Exception) { }
            }

            // Invoke compilation of the source code.
            return provider.CompileAssemblyFromSource(cp, new string[] { source });
        }

        /// <summary>
        /// Get And Load All Loaded Local Assemblies
        /// </summary>
        /// <returns>
        /// an ArrayList containing the loaded assemblies
        /// </returns>
        private static System.Collections.ArrayList GetLocalAssemblies() {
            System.Collections.ArrayList assemblies = new System.Collections.ArrayList();

            // GetEntryAssembly is null when called from unmanaged hosts, which would throw here.
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            System.IO.FileInfo[] files = dir.GetFiles("*.dll");
            foreach (System.IO.FileInfo file in files) {
                try {
                    // LoadFrom loads each DLL into the AppDomain as a side effect; files that are
                    // not assemblies are skipped.
                    assemblies.Add(Assembly.LoadFrom(file.FullName));
                } catch (Exception) { }



            }
            return assemblies;
        }
        /// <summary>
        /// Gets the assembly for the given source.
        /// </summary>
        /// <param name="source">
        /// the source to compile
        /// </param>
        /// <returns>
        /// an assembly
        /// </returns>
        public static Assembly GetAssemblyForSource(string source) {
            CompilerResults results = CompileSource(source);

            // CompiledAssembly throws when compilation failed; call GetErrorsForSource first to
            // check.
            return results.CompiledAssembly;
        }

        /// <summary>
        /// Gets the errors for a given file.
        /// </summary>
        /// <param name="filename">
        /// the file
        /// </param>
        /// <returns>
        /// a collection of errors
        /// </returns>
        public static System.Collections.ICollection GetErrorsForFilename(string filename) {
            CompilerResults results = CompileFile(filename);

            return results.Errors;
        }

        /// <summary>
        /// Gets the errors for the given source.
        /// </summary>
        /// <param name="source">
        /// the source
        /// </param>
        /// <returns>
        /// a collection of errors
        /// </returns>
        public static System.Collections.ICollection GetErrorsForSource(string source) {
            CompilerResults results = CompileSource(source);
            return results.Errors;
        }
        #endregion
    }
}
