using System;
using System.Reflection;
using Sybase.PowerBuilder.Debugger.NdbgEngine;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping.Example
{
    /*
     * Does the debugger engine's part for SymbolConverter: loads an application
     * reflection-only, chooses its application class and prints its variables.
     * Arguments: the application's assembly path, its application class and,
     * optionally, a class whose instance variables to print.
     */
    internal class Program
    {
        /*
         * Load the application, set it on a converter and print its variables.
         */
        private static int Main(string[] args)
        {
            DbgProcess.DebugeeAssemblies.Add(Assembly.ReflectionOnlyLoadFrom(args[0]));
            ISymbolConverter conv = new SymbolConverter();
            if (!conv.SetApplicationType(args[0], args[1]))
            {
                Console.WriteLine("The application was not set: " + args[1] + " is no application class");
                return 1;
            }
            PrintVars("global variables", conv.GetGlobalVars());
            PrintVars("shared variables", conv.GetSharedVars());
            if (args.Length > 2)
                PrintVars("instance variables of " + args[2], conv.GetInstanceFields(conv.GetType(args[2])));
            return 0;
        }

        /*
         * Print each variable's script name, C# name and script type name.
         */
        private static void PrintVars(string title, VariableInfo[] vars)
        {
            Console.WriteLine(title + ":");
            foreach (VariableInfo vi in vars)
                Console.WriteLine("    " + vi.psName + " " + vi.csName + " " + (vi.typeInfo == null ? "-" : vi.typeInfo.typeName));
        }
    }
}
