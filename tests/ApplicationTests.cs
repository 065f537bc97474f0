/*
 * Checks how the shared converter chooses the application class and which assemblies it adds to
 * the engine's list as it resolves types. All tests use the fixture's single converter. A failed
 * SetApplicationType must therefore leave c__sample in place for the other tests.
 */
using System;
using Sybase.PowerBuilder.Debugger.NdbgEngine;
using Xunit;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping.Tests
{
    [Collection("SampleApp")]
    public class ApplicationTests
    {
        private ISymbolConverter conv;
        private string appPath;

        public ApplicationTests(SampleAppFixture fixture)
        {
            conv = fixture.conv;
            appPath = fixture.appPath;
        }

        [Fact]
        public void SetsTheApplicationClassAndLoadsTheRuntime()
        {
            Assert.True(conv.SetApplicationType(appPath, "c__sample"));
            Assert.Equal("c__sample", conv.GetApplication().FullName);
            Assert.Contains(DbgProcess.DebugeeAssemblies, a => a.GetName().Name == "Sybase.Runtime");
        }

        [Fact]
        public void KeepsTheApplicationClassForAWrongName()
        {
            // c__nothing is not in the assembly, and c__w_main exists but is a window class rather
            // than an application class; neither may replace the current choice.
            Assert.False(conv.SetApplicationType(appPath, "c__nothing"));
            Assert.False(conv.SetApplicationType(appPath, "c__w_main"));
            Assert.Equal("c__sample", conv.GetApplication().FullName);
        }

        [Fact]
        public void LoadsSystemForAFieldTypedFromIt()
        {
            // iu_home is typed System.Uri, so listing w_main's fields is expected to add System to
            // the engine's assembly list.
            Assert.Contains(conv.GetInstanceFields(conv.GetType("c__w_main")), v => v.csName == "iu_home");
            Assert.Contains(DbgProcess.DebugeeAssemblies, a => a.GetName().Name == "System");
        }
    }
}
