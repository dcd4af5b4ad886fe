using System;
using System.IO;
using System.Reflection;

namespace ZallaFen {
    #region Class:	AssemblyHelper

    /// <summary>
    /// 	Helper class to analyze Assemblies
    /// </summary>
    public class AssemblyHelper {

        /// <summary>
        /// Path as given by the caller; the static PE readers below reopen this file instead of
        /// going through the loaded assembly.
        /// </summary>
        private string _mPath;
        /// <summary>
        /// Stays null when the file is missing or cannot be loaded; every member that dereferences
        /// it then throws NullReferenceException, so check IsAssemblyLoaded first.
        /// </summary>
        private Assembly _mAssembly;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyHelper"/> class.
        /// </summary>
        /// <param name="pathForDll">The path for dll.</param>
        public AssemblyHelper(string pathForDll) {
            _mPath = pathForDll;

            // Any load failure (bad image, access denied) is swallowed, so the constructor never
            // throws for a bad path.
            try {
                if (File.Exists(_mPath)) {
                    // LoadFile binds the assembly into the current AppDomain; it cannot be
                    // unloaded for the life of the process.
                    _mAssembly = Assembly.LoadFile(_mPath);
                }
            } catch {
                _mAssembly = null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is assembly loaded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is assembly loaded; otherwise, <c>false</c>.
        /// </value>
        public bool IsAssemblyLoaded {
            get {
                if (_mAssembly == null) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gets the assembly types.
        /// </summary>
        /// <value>The assembly types.</value>
        public Type[] AssemblyTypes {
            get {
                // GetTypes throws ReflectionTypeLoadException if any type's dependencies cannot be
                // resolved.
                return _mAssembly.GetTypes();
            }
        }

        /// <summary>
        /// Gets the assembly methods.
        /// </summary>
        /// <value>The assembly methods.</value>
        public Module[] AssemblyMethods {
            get {
                // Returns modules, not methods; passing true includes resource modules.
                return _mAssembly.GetModules(true);
            }
        }

        /// <summary>
        /// Gets the linker timetamp.
        /// </summary>
        /// <value>The linker timetamp.</value>
        public DateTime LinkerTimetamp {
            get {
                // Reads the PE header from disk on every access; no value is cached.
                return GetLinkerTimestamp(_mPath);
            }
        }

        /// <summary>
        /// Gets the type of the M.
        /// </summary>
        /// <value>The type of the M.</value>
        public MachineType MType {
            get {
                return GetMachineType(_mPath);
            }
        }

        /// <summary>
        /// Gets the PE kind.
        /// </summary>
        /// <value>The PE kind.</value>
        public PortableExecutableKinds PEKind {
            get {
                PortableExecutableKinds Kind;
                ImageFileMachine Machine;

                // Only the kind is kept; the machine value reported by the runtime is discarded.
                _mAssembly.ManifestModule.GetPEKind(out Kind, out Machine);

                return Kind;
            }
        }

        /// <summary>
        /// Gets the architecture of the P.
        /// </summary>
        /// <value>The architecture of the P.</value>
        public ProcessorArchitecture PArchitecture {
            get {
                return _mAssembly.GetName().ProcessorArchitecture;
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>A Type Object</returns>
        public Type GetType(string typeName) {
            // Passing false returns null for an unknown name instead of throwing.
            return _mAssembly.GetType(typeName, false);
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <returns>A Module Object</returns>
        public Module GetModule(string moduleName) {
            return _mAssembly.GetModule(moduleName);
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>An Assembly Instance</returns>
        public object CreateInstance(string typeName) {
            Type Instance = GetType(typeName);

            if (Instance != null) {
                // Needs a public parameterless constructor; otherwise Activator throws
                // MissingMethodException.
                return Activator.CreateInstance(Instance);
            }
            return null;
        }

        /// <summary>
        /// Gets the linker timestamp.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static DateTime GetLinkerTimestamp(string filePath) {
            // Only the first 2048 bytes are read, so the PE header offset found at byte 60 must
            // lie inside this buffer.
            byte[] Buffer = new byte[2048];

            Stream Strm = null;

            try {
                Strm = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // A single Read may return fewer bytes than asked; a short file leaves the rest of
                // the buffer zero.
                Strm.Read(Buffer, 0, 2048);
            } finally {
                if (Strm != null) {
                    Strm.Close();
                }
            }

            // Offset 60 holds the file offset of the PE signature; the timestamp lies 8 bytes past
            // it (4-byte signature, 2-byte machine, 2-byte section count).
            int I = BitConverter.ToInt32(Buffer, 60);
            int Secs = BitConverter.ToInt32(Buffer, I + 8);
            DateTime Dt = new DateTime(1970, 1, 1, 0, 0, 0);
            // The stamp counts seconds since 1970-01-01 UTC, e.g. 86400 gives 1970-01-02 00:00.
            Dt = Dt.AddSeconds(Secs);
            // Only whole hours of the local offset are applied, so a zone such as UTC+5:30 shifts
            // by 5 hours only; the offset is taken for the stamped date, so daylight saving at
            // that date counts.
            Dt = Dt.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(Dt).Hours);
            return Dt;
        }

        /// <summary>
        /// Determines whether [is same architecture type] [the specified arch1].
        /// </summary>
        /// <param name="arch1">The arch1.</param>
        /// <param name="arch2">The arch2.</param>
        /// <returns>
        /// 	<c>true</c> if [is same architecture type] [the specified arch1]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSameArchitectureType(ProcessorArchitecture arch1, ProcessorArchitecture arch2) {
            // Any arch1 not listed (None, Arm and so on) yields false.
            bool retVal = false;

            switch (arch1) {
                case ProcessorArchitecture.IA64:
                case ProcessorArchitecture.Amd64:
                    // IA64 and Amd64 are treated as the same 64-bit family.
                    if (arch2 == ProcessorArchitecture.Amd64 || arch2 == ProcessorArchitecture.IA64) {
                        retVal = true;
                    }
                    break;
                case ProcessorArchitecture.MSIL:
                    // MSIL and X86 count as compatible in both directions, but MSIL is not matched
                    // against 64-bit values.
                    if (arch2 == ProcessorArchitecture.X86 || arch2 == ProcessorArchitecture.MSIL) {
                        retVal = true;
                    }
                    break;
                case ProcessorArchitecture.X86:
                    if (arch2 == ProcessorArchitecture.X86 || arch2 == ProcessorArchitecture.MSIL) {
                        retVal = true;
                    }
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the type of the machine.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static MachineType GetMachineType(string filePath) {
            // Reads up to 4096 bytes; the header offset at byte 60 plus 6 must fall inside this
            // buffer or ToUInt16 throws.
            byte[] Buffer = new byte[4096];

            Stream Strm = null;

            try {
                Strm = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                Strm.Read(Buffer, 0, 4096);
            } finally {
                if (Strm != null) {
                    Strm.Close();
                }
            }

            int I = BitConverter.ToInt32(Buffer, 60);
            // The 2-byte machine field follows the 4-byte PE signature.
            int Machine = BitConverter.ToUInt16(Buffer, I + 4);

            // Values not in MachineType are still returned as an unnamed enum value.
            return (MachineType)Machine;
        }

        /// <summary>
        /// Gets the PE kind.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static PortableExecutableKinds GetPEKind(string filePath) {
            try {
                // Loads the file into the AppDomain just to read its PE kind; any failure,
                // including a native DLL, maps to NotAPortableExecutableImage.
                Assembly Assm = Assembly.LoadFile(filePath);
                Module TheModule = Assm.ManifestModule;
                PortableExecutableKinds Kind;
                ImageFileMachine Machine;

                TheModule.GetPEKind(out Kind, out Machine);

                return Kind;
            } catch (Exception) {
                return PortableExecutableKinds.NotAPortableExecutableImage;
            }
        }

        /// <summary>
        /// Gets the processor architecture.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static ProcessorArchitecture GetProcessorArchitecture(string filePath) {
            try {
                // GetAssemblyName reads the manifest without loading the assembly; a non-assembly
                // or missing file gives None.
                AssemblyName Name = AssemblyName.GetAssemblyName(filePath);

                return Name.ProcessorArchitecture;
            } catch (Exception) {
                return ProcessorArchitecture.None;
            }
        }

        /// <summary>
        /// 	Available machine types
        /// </summary>
        public enum MachineType {
            /// <summary>
            /// Native
            /// </summary>
            Native = 0x0,
            /// <summary>
            /// I386
            /// </summary>
            I386 = 0x014c,
            /// <summary>
            /// Itanium
            /// </summary>
            Itanium = 0x0200,
            /// <summary>
            /// X64
            /// </summary>
            x64 = 0x8664,
        }
    }

    #endregion
}
