using System;
using System.Globalization;
using System.Threading;
using Renbevia.ModuleBase.Controls;
using Xunit;

namespace Renbevia.Tests.Controls
{
    public class ValueHolderTests
    {
        [Fact]
        public void TextValueIsCheckedAgainstTheMaxLengthGivenWithIt()
        {
            var value = new TextStringValue("abc", 3);

            Assert.Equal("abc", value.ToString());
            Assert.Equal(3, value.Clone().MaxLength);
            Assert.Throws<ArgumentOutOfRangeException>(() => new TextStringValue("abcd", 3));
        }

        [Fact]
        public void TextValueRefusesTheSeparatorCharacters()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new TextStringValue("a#b", 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TextStringValue("a" + (char)22, 10));
        }

        [Fact]
        public void IntegerValueTakesDigitsUpToItsMaxLength()
        {
            Assert.Equal("123", new IntegerStringValue("123", 3).Clone().Value);
            Assert.Throws<ArgumentOutOfRangeException>(() => new IntegerStringValue("1234", 3));
            Assert.Throws<ArgumentException>(() => new IntegerStringValue("12a", 3));
        }

        [Fact]
        public void CurrencyValueIsShownWithoutSymbolInTheUserInterfaceCulture()
        {
            var saved = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1.234,50", new CurrencyValue(1234.5).ToString());
                Assert.Equal("", new CurrencyValue(null).ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void DateValueIsShownAsDayMonthYearWithDots()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.Equal("05.01.2024", new DateValue(new DateTime(2024, 1, 5)).ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
