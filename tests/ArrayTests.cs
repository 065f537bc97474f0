/*
 * Checks the array helpers: the indexer's argument types and getter for a given rank, the
 * subscripts for a flat element index, and the element type getter.
 */
using System;
using Xunit;

namespace Sybase.PowerBuilder.Debugger.SymbolMapping.Tests
{
    [Collection("SampleApp")]
    public class ArrayTests
    {
        private ISymbolConverter conv;

        public ArrayTests(SampleAppFixture fixture)
        {
            conv = fixture.conv;
        }

        [Fact]
        public void IndexerArgTypesFollowRank()
        {
            // Rank 2 takes two Int32 arguments, while rank 4, beyond PBArray's three-argument
            // indexer, takes one Int32[]; rank 0 gives null.
            Assert.Equal(new[] { typeof(Int32), typeof(Int32) }, conv.GetArrayIndexerArgTypes(null, 2));
            Assert.Equal(new[] { typeof(Int32[]) }, conv.GetArrayIndexerArgTypes(null, 4));
            Assert.Null(conv.GetArrayIndexerArgTypes(null, 0));
        }

        [Fact]
        public void SubscriptsVaryFirstDimensionFastest()
        {
            ArrayBound[] bounds = { new ArrayBound { lowerBound = 1, upperBound = 3 }, new ArrayBound { lowerBound = 0, upperBound = 1 } };
            // Dimension 1 spans 1..3 (3 values) and dimension 2 spans 0..1, so index 4 gives 4 % 3
            // = 1 → 2, then 4 / 3 = 1 → 1, which is {2, 1}; index 6 is past the 6 elements.
            Assert.Equal(new[] { 2, 1 }, conv.GenerateSubscripts(bounds, 4));
            Assert.Null(conv.GenerateSubscripts(bounds, 6));
        }

        [Fact]
        public void FindsIndexerAndElementTypeGetters()
        {
            Type array = conv.GetType("Sybase.PowerBuilder.PBBoundedArray");
            // Ranks 2 and 5 both name PBArray's get_Item, the class that declares the indexers; a
            // struct with no indexer gives null.
            Assert.Equal("Sybase.PowerBuilder.PBArray.get_Item", conv.GetArrayIndexer(array, 2));
            Assert.Equal("Sybase.PowerBuilder.PBArray.get_Item", conv.GetArrayIndexer(array, 5));
            Assert.Null(conv.GetArrayIndexer(conv.GetType("c__s_point"), 2));
            Assert.Equal("Sybase.PowerBuilder.PBArray.get_ElementType", conv.GetArrayElementTypeGetter(array));
        }
    }
}
