using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DO.Workflows
{
    #region ComponentsRegister
    public static class ComponentsRegister
    {
        /// <summary>
        /// Filled once on first access to ComponentTypes and then reused.
        /// </summary>
        static Dictionary<string, Type> componentTypes;

        static void InitComponents()
        {
            componentTypes = new Dictionary<string, Type>();
            // Component assemblies are searched for from the folder holding the base component's
            // assembly.
            string assemblyLocation = typeof(WorkflowComponentBase).Assembly.Location;
            DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(assemblyLocation));
            // walk up to the "assembly" directory
            while (directory.Name.ToLower() != "assembly" && directory.Parent != null) { directory = directory.Parent; } 
            // If no ancestor folder is named "assembly", nothing is scanned and the dictionary
            // stays empty.
            if (directory.Name.ToLower() == "assembly")
            {
                FileInfo[] files = directory.GetFiles("*.dll", SearchOption.AllDirectories);
                foreach (FileInfo fi in files)
                {
                    // Files that cannot load or whose types cannot be listed are passed over so
                    // one bad file does not stop the scan.
                    try
                    {
                        Assembly asm = Assembly.LoadFrom(fi.FullName);
                        Type[] ctypes = asm.GetTypes();
                        foreach (Type ctype in ctypes)
                        {
                            // Types are keyed by short name; the first type found under a name
                            // wins, and the remaining types of that assembly are still registered.
                            if (ctype.IsSubclassOf(typeof(WorkflowComponentBase)) && !ctype.IsAbstract && !ComponentTypes.ContainsKey(ctype.Name))
                                ComponentTypes.Add(ctype.Name, ctype);
                        }
                    }
                    catch { } // not compatible to load this file as a dll.
                }
            }
        }

        public static Dictionary<string, Type> ComponentTypes
        {
            get
            {
                if (componentTypes == null)
                    InitComponents();
                return componentTypes;
            }
        }
    }
    #endregion
}
