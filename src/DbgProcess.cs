using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sybase.PowerBuilder.Debugger.NdbgEngine
{
    /*
     * The debugger engine's view of the debugged process. It keeps the list of
     * the debugged application's assemblies, loaded reflection-only, that the
     * symbol converter reads types from and adds dependencies to.
     */
    public static class DbgProcess
    {
        // debugged application's assemblies, empty until the engine loads them
        public static IList<Assembly> DebugeeAssemblies = new List<Assembly>();
    }
}
