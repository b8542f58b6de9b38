using Renbevia.ModuleBase.Controls;
using Xunit;

namespace Renbevia.Tests.Controls
{
    public class DataGridFilterTests
    {
        private static bool Matches(object filter, object value)
        {
            return new DataGridCommonFilter { Filter = filter }.MatchesFilter(value);
        }

        [Fact]
        public void TextIsFoundAnywhereWhateverTheCase()
        {
            Assert.True(Matches("Abc", "xxaBcxx"));
            Assert.False(Matches("Abc", "ab c"));
            Assert.False(Matches("Abc", null));
        }

        [Fact]
        public void StarStandsForAnyTextInsideOnePipeSeparatedPart()
        {
            Assert.True(Matches("a*c", "xAbbbCx"));
            Assert.False(Matches("a*c", "ca"));
            Assert.False(Matches("a*c", "a|c"));
        }

        [Fact]
        public void EscapedStarIsALiteralStar()
        {
            Assert.True(Matches(@"a\*c", "xa*cx"));
            Assert.False(Matches(@"a\*c", "abc"));
            Assert.True(Matches(@"a\**", "a*bc"));
            Assert.False(Matches(@"a\**", "abc"));
        }

        [Fact]
        public void BoolFilterMatchesOnlyThatBool()
        {
            Assert.True(Matches(true, true));
            Assert.False(Matches(true, false));
            Assert.False(Matches(true, "True"));
        }

        [Fact]
        public void EmptyFilterMatchesEverything()
        {
            Assert.True(Matches(null, null));
            Assert.True(Matches("  ", "x"));
            Assert.True(Matches("  ", null));
        }
    }
}
