using System;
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
        public void MapsInstanceVariablesToTheirCSharpNames()
        {
            Assert.Equal("MAXROWS", conv.VariableNameToCS(w_main, "maxrows", VariableScope.VAR_SCOPE_FIELD));
            Assert.Equal("is_name", conv.VariableNameToCS(w_main, "is_name", VariableScope.VAR_SCOPE_FIELD));
            Assert.Null(conv.VariableNameToCS(w_main, "is_nothing", VariableScope.VAR_SCOPE_FIELD));
        }
    }
}
