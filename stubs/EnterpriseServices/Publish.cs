// Stand-in for the .NET Framework's System.EnterpriseServices.Internal.Publish, which Mono does not implement.
// It writes, and deletes, the registry keys of a COM registration with a code base, in Mono's file-kept registry.
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace System.EnterpriseServices.Internal
{
    public class Publish
    {
        public void RegisterAssembly(string AssemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(AssemblyPath);
            foreach (Type type in ComClasses(assembly))
            {
                string clsid = Clsid(type), progId = ProgId(type);
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
                {
                    key.SetValue("", type.FullName);
                    key.CreateSubKey("CLSID").SetValue("", clsid);
                }
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
                {
                    key.SetValue("", type.FullName);
                    key.CreateSubKey("ProgId").SetValue("", progId);
                    // Unlike RegistrationServices on the .NET Framework, this stub writes no
                    // version-named subkey under InprocServer32, so the values sit only on this
                    // key.
                    RegistryKey server = key.CreateSubKey("InprocServer32");
                    server.SetValue("", "mscoree.dll");
                    server.SetValue("ThreadingModel", "Both");
                    server.SetValue("Class", type.FullName);
                    server.SetValue("Assembly", assembly.FullName);
                    server.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                    server.SetValue("CodeBase", assembly.CodeBase);
                }
            }
        }

        public void UnRegisterAssembly(string AssemblyPath)
        {
            foreach (Type type in ComClasses(Assembly.LoadFrom(AssemblyPath)))
            {
                Registry.ClassesRoot.DeleteSubKeyTree(ProgId(type), false);
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + Clsid(type), false);
            }
        }

        // Public, COM-visible, non-abstract classes with a public parameterless constructor.
        private static Type[] ComClasses(Assembly assembly)
        {
            return Array.FindAll(assembly.GetExportedTypes(), type => type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null
                && (type.GetCustomAttribute<ComVisibleAttribute>() ?? assembly.GetCustomAttribute<ComVisibleAttribute>() ?? new ComVisibleAttribute(true)).Value);
        }

        private static string Clsid(Type type) => type.GUID.ToString("B").ToUpper();

        private static string ProgId(Type type)
        {
            ProgIdAttribute progId = type.GetCustomAttribute<ProgIdAttribute>();
            return progId != null ? progId.Value : type.FullName;
        }
    }
}
