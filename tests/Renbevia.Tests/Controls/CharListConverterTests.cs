using System;
using System.ComponentModel;
using Renbevia.ModuleBase.Controls;
using Xunit;

namespace Renbevia.Tests.Controls
{
    public class CharListConverterTests
    {
        [Fact]
        public void MarkupTextGivesCharactersFromCodesAndFromSingleCharacters()
        {
            var converter = TypeDescriptor.GetConverter(typeof(CharList));

            var list = (CharList)converter.ConvertFromInvariantString("22,#,,1");

            Assert.Equal(new[] { (char)22, '#', (char)1 }, list.Chars);
        }

        [Fact]
        public void EntryThatIsNeitherCodeNorCharacterIsRejected()
        {
            var exception = Assert.Throws<ArgumentException>(() => new CharListConverter().ConvertFromInvariantString("22,ab"));

            Assert.StartsWith("ab ", exception.Message);
        }

        [Fact]
        public void ListIsWrittenAsCharacterCodes()
        {
            var text = new CharListConverter().ConvertToInvariantString(new CharList(new[] { (char)22, '#' }));

            Assert.Equal("22,35", text);
        }
    }
}
