using System;
using System.Reflection;
using Sybase.PowerBuilder.Debugger.NdbgEngine;
using Xunit;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping.Tests
{
    /*
     * Does the engine's part once for all tests: loads the sample application
     * reflection-only and sets it on one converter. Each converter adds its own
     * resolve handler, so the tests share this one.
     */
    public class SampleAppFixture
    {
        public ISymbolConverter conv = new SymbolConverter();
        // the engine passes Windows paths; MONO_IOMAP maps them
        public string appPath = AppDomain.CurrentDomain.BaseDirectory.Replace('/', '\\').TrimEnd('\\') + "\\SampleApp.dll";

        /*
         * Load the application and choose its application class.
         */
        public SampleAppFixture()
        {
            DbgProcess.DebugeeAssemblies.Add(Assembly.ReflectionOnlyLoadFrom(appPath));
            conv.SetApplicationType(appPath, "c__sample");
        }
    }

    [CollectionDefinition("SampleApp")]
    public class SampleAppCollection : ICollectionFixture<SampleAppFixture> { }
}
