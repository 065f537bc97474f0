/*
 * Checks the mapping between C# types and their script view: lookup by C# name, TypeToPS
 * descriptions, script type names back to C# names, system ancestors and function lookup. Getters
 * and setters are named as the declaring type's full name plus the accessor method's name.
 */
using System;
using Xunit;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping.Tests
{
    [Collection("SampleApp")]
    public class TypeTests
    {
        private ISymbolConverter conv;

        public TypeTests(SampleAppFixture fixture)
        {
            conv = fixture.conv;
        }

        [Fact]
        public void FindsTypesByCSharpName()
        {
            Assert.Equal("c__s_point", conv.GetType("c__s_point").FullName);
            // A dotted path also finds the nested struct, and its reflection name uses '+'.
            Assert.Equal("c__w_main+c__str_row", conv.GetType("c__w_main.c__str_row").FullName);
        }

        [Fact]
        public void DescribesPrimitivesAndEnumerations()
        {
            // For a primitive, the value and null accessors are those of PBint's Value and Null
            // properties; the expected script names are the class names without PB and, for the
            // enumeration, without Value.
            PSTypeInfo tinfo = conv.TypeToPS(conv.GetType("Sybase.PowerBuilder.PBint"));
            Assert.Equal("int", tinfo.typeName);
            Assert.True(tinfo.isPrimitive);
            Assert.Equal("Sybase.PowerBuilder.PBint.get_Value", tinfo.valueGetter);
            Assert.Equal("Sybase.PowerBuilder.PBint.set_Value", tinfo.valueSetter);
            Assert.Equal("Sybase.PowerBuilder.PBint.get_Null", tinfo.nullGetter);
            Assert.Equal("Sybase.PowerBuilder.PBint.set_Null", tinfo.nullSetter);
            tinfo = conv.TypeToPS(conv.GetType("Sybase.PowerBuilder.PBalignmentValue"));
            Assert.Equal("alignment", tinfo.typeName);
            Assert.True(tinfo.isEnumerated);
            Assert.Equal("Sybase.PowerBuilder.PBalignmentValue.get_Value", tinfo.valueGetter);
        }

        [Fact]
        public void DescribesArraysAndStructures()
        {
            PSTypeInfo tinfo = conv.TypeToPS(conv.GetType("Sybase.PowerBuilder.PBBoundedArray"));
            Assert.True(tinfo.isPSArray);
            // Array getters name PBArray, which declares these members, not PBBoundedArray.
            Assert.Equal("Sybase.PowerBuilder.PBArray.get_Rank", tinfo.rankGetter);
            Assert.Equal("Sybase.PowerBuilder.PBArray.GetSize", tinfo.sizeGetter);
            Assert.Equal("Sybase.PowerBuilder.PBArray.GetLowerBound", tinfo.lowerBoundGetter);
            Assert.Equal("Sybase.PowerBuilder.PBArray.GetUpperBound", tinfo.upperBoundGetter);
            // A nested struct's script name joins the outer and inner names with a backquote, each
            // without c__.
            Assert.Equal("w_main`str_row", conv.TypeToPS(conv.GetType("c__w_main+c__str_row")).typeName);
            // System.String is neither an application nor a runtime type and gets no description.
            Assert.Null(conv.TypeToPS(typeof(string)));
        }

        [Fact]
        public void MapsScriptTypeNamesToCSharp()
        {
            // Integer maps to PBint although the names differ, and window maps into the Win
            // namespace; an unknown name gives null.
            Assert.Equal("Sybase.PowerBuilder.PBint", conv.TypeNameToCS("Integer"));
            Assert.Equal("c__s_point", conv.TypeNameToCS("s_point"));
            Assert.Equal("c__w_main+c__str_row", conv.TypeNameToCS("w_main`str_row"));
            Assert.Equal("Sybase.PowerBuilder.Win.PBwindow", conv.TypeNameToCS("window"));
            Assert.Null(conv.TypeNameToCS("nothing"));
        }

        [Fact]
        public void FindsTheNearestSystemAncestor()
        {
            // c__w_main derives directly from PBwindow, which is marked PBSystem.
            Assert.Equal("Sybase.PowerBuilder.Win.PBwindow", conv.GetNearestSystemAncestor(conv.GetType("c__w_main")));
        }

        [Fact]
        public void FindsFunctionsByNameAndArgumentCount()
        {
            // Function names match regardless of case, but the argument count must match, so
            // of_add with two arguments finds nothing.
            Assert.Equal("of_add", Assert.Single(conv.GetMethods(conv.GetType("c__w_main"), "OF_ADD", 1)).Name);
            Assert.Empty(conv.GetMethods(conv.GetType("c__w_main"), "of_add", 2));
            Assert.Equal("f_sum", Assert.Single(conv.GetMethods(conv.GetType("c__f_sum"), "f_sum", 2)).Name);
            // With no class given, system functions are searched: len lies in the runtime's group
            // class and isvalid in the Win namespace's class.
            Assert.Equal("Sybase.PowerBuilder.PBSystemFunctions", Assert.Single(conv.GetMethods(null, "len", 1)).DeclaringType.FullName);
            Assert.Equal("Sybase.PowerBuilder.Win.PBSystemFunctions", Assert.Single(conv.GetMethods(null, "isvalid", 1)).DeclaringType.FullName);
        }
    }
}
