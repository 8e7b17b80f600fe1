/*
 * Registers or unregisters an assembly with System.EnterpriseServices' Publish, choosing by a
 * "-reg" or "-unreg" first argument with the path second, and reports the outcome as the exit
 * code.
 */
using System;
using System.EnterpriseServices.Internal;

namespace AssemblyRegTool {
    class Program {
        private static int RegisterAssembly(string path) {
            try {
                new Publish().RegisterAssembly(path);
            } catch(Exception) {
                // Any registration exception becomes exit code 98.
                return 98;
            }
            return 0;
        }

        private static int UnRegisterAssembly(string path) {
            new Publish().UnRegisterAssembly(path);
            return 0;
        }

        static int Main(string[] args) {
            // Fewer than two arguments returns 100; an unknown switch returns 99.
            if (args.Length > 1 && args[0] != "") {
                switch (args[0]) {
                    case "-reg":
                        return RegisterAssembly(args[1]);
                    case "-unreg":
                        return UnRegisterAssembly(args[1]);
                    default:
                        return 99;
                }
            }
            return 100;
        }
    }
}
