/*
 * Checks the listing of global, shared and instance variables of the sample, and name mapping
 * between script and C# in each scope. Globals come from PBVariable kind 0 or, as with w_main,
 * from a field named like its class. Property-backed variables report their '_' field as csName.
 */
using System;
using System.Linq;
using Xunit;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping.Tests
{
    [Collection("SampleApp")]
    public class VariableTests
    {
        private ISymbolConverter conv;
        private Type w_main;

        public VariableTests(SampleAppFixture fixture)
        {
            conv = fixture.conv;
            w_main = conv.GetType("c__w_main");
        }

        [Fact]
        public void ListsGlobalVariablesButNotSharedOnes()
        {
            VariableInfo[] vars = conv.GetGlobalVars();
            // The two kind-1 members are left out, so exactly four globals remain; their order is
            // not fixed, hence the sort.
            Assert.Equal(new[] { "gi_scores", "gl_count", "gs_user", "w_main" }, vars.Select(v => v.psName).OrderBy(n => n));
            Assert.Equal(VariableType.ARRAY, vars.Single(v => v.psName == "gi_scores").varType);
            Assert.Equal("_gl_count", vars.Single(v => v.psName == "gl_count").csName);
        }

        [Fact]
        public void MapsSharedVariableNamesBothWays()
        {
            VariableInfo[] vars = conv.GetSharedVars();
            // The property-backed shared variable keeps its C# name as psName, whereas si_opened
            // takes the name given in its attribute.
            Assert.Equal(VariableType.PROPERTY, vars.Single(v => v.psName == "w_main_si_mode").varType);
            VariableInfo shared = vars.Single(v => v.varType != VariableType.PROPERTY);
            Assert.Equal("si_opened", shared.psName);
            Assert.Equal("w_main_si_opened", shared.csName);
            // Shared C# names carry the class's script name as a prefix, w_main + "_" + si_opened;
            // a prefix naming another class gives null.
            Assert.Equal("si_opened", conv.VariableNameToPS(w_main, "w_main_si_opened", VariableScope.VAR_SCOPE_SHARED));
            Assert.Equal("w_main_si_opened", conv.VariableNameToCS(w_main, "si_opened", VariableScope.VAR_SCOPE_SHARED));
            Assert.Null(conv.VariableNameToPS(w_main, "w_other_si_opened", VariableScope.VAR_SCOPE_SHARED));
            Assert.Null(conv.VariableNameToCS(w_main, "si_closed", VariableScope.VAR_SCOPE_SHARED));
            // A bracketed name comes back unchanged.
            Assert.Equal("[si_opened]", conv.VariableNameToPS(w_main, "[si_opened]", VariableScope.VAR_SCOPE_SHARED));
        }

        [Fact]
        public void ListsInstanceVariables()
        {
            VariableInfo[] vars = conv.GetInstanceFields(w_main);
            // Title is a PBSystem property inherited from PBwindow; its psName is in lower case,
            // its csName is the backing field, and its getter is PBwindow's get_Title.
            VariableInfo title = vars.Single(v => v.psName == "title");
            Assert.Equal(VariableType.PROPERTY, title.varType);
            Assert.Equal("_title", title.csName);
            Assert.Equal("Sybase.PowerBuilder.Win.PBwindow.get_Title", title.propGetter);
            // MAXROWS carries PBConstant, so it is marked const and listed in lower case.
            Assert.True(vars.Single(v => v.psName == "maxrows").isConst);
            Assert.False(vars.Single(v => v.psName == "is_name").isConst);
            Assert.Equal(VariableType.ARRAY, vars.Single(v => v.psName == "ii_rows").varType);
            // Protected fields are listed as well.
            Assert.Contains(vars, v => v.psName == "ii_count");
            // For the application class only the '_' backing fields of the two properties appear,
            // under their field names; the public attributed fields do not.
            Assert.Equal(new[] { "_gl_count", "_w_main_si_mode" }, conv.GetInstanceFields(conv.GetApplication()).Select(v => v.psName).OrderBy(n => n));
        }

        [Fact]
        public void MapsInstanceVariablesToTheirCSharpNames()
        {
            // Script names match regardless of case and map back to the declared C# spelling; an
            // unknown name gives null.
            Assert.Equal("MAXROWS", conv.VariableNameToCS(w_main, "maxrows", VariableScope.VAR_SCOPE_FIELD));
            Assert.Equal("is_name", conv.VariableNameToCS(w_main, "is_name", VariableScope.VAR_SCOPE_FIELD));
            Assert.Null(conv.VariableNameToCS(w_main, "is_nothing", VariableScope.VAR_SCOPE_FIELD));
            Assert.Equal("maxrows", conv.VariableNameToPS(w_main, "MAXROWS", VariableScope.VAR_SCOPE_FIELD));
        }
    }
}
