using System;
using System.Globalization;
using System.Threading;
using Renbevia.ModuleBase.Controls;
using Xunit;

namespace Renbevia.Tests.Controls
{
    public class DateProviderTests
    {
        private static string Analyse(DateProvider provider)
        {
            provider.AnalyseDate();
            return provider.IsValid ? provider.OutputDate : null;
        }

        private static T InCulture<T>(string name, Func<T> action)
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                return action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void TwoDigitYearsUpToThirtyYearsAheadStayInThisCenturyLaterOnesGoBack()
        {
            int now = DateTime.Now.Year;
            int century = now / 100 * 100;
            string ahead30 = ((now + 30) % 100).ToString("00");
            string ahead31 = ((now + 31) % 100).ToString("00");

            Assert.Equal($"01.01.{century + (now + 30) % 100}", InCulture("de-DE", () => Analyse(new DayMonthYearModeProvider("0101" + ahead30, DateBoxUsage.Standard))));
            Assert.Equal($"01.01.{century - 100 + (now + 31) % 100}", InCulture("de-DE", () => Analyse(new DayMonthYearModeProvider("0101" + ahead31, DateBoxUsage.Standard))));
        }

        [Fact]
        public void EightDigitsAreDayMonthYearAndImpossibleDatesAreRejected()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("29.02.2024", Analyse(new DayMonthYearModeProvider("29022024", DateBoxUsage.Standard)));
                Assert.Null(Analyse(new DayMonthYearModeProvider("29022023", DateBoxUsage.Standard)));
                Assert.Null(Analyse(new DayMonthYearModeProvider("32012024", DateBoxUsage.Standard)));
                Assert.Null(Analyse(new DayMonthYearModeProvider("01132024", DateBoxUsage.Standard)));
                return 0;
            });
        }

        [Fact]
        public void FiveAndSevenDigitsStartWithASingleDigitDay()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("01.05.2024", Analyse(new DayMonthYearModeProvider("10524", DateBoxUsage.Standard)));
                Assert.Equal("01.05.2024", Analyse(new DayMonthYearModeProvider("1052024", DateBoxUsage.Standard)));
                return 0;
            });
        }

        [Fact]
        public void YearOrMonthAndYearAloneGiveTheFirstOrLastDayByUsage()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("01.01.2024", Analyse(new DayMonthYearModeProvider("2024", DateBoxUsage.FromDate)));
                Assert.Equal("31.12.2024", Analyse(new DayMonthYearModeProvider("2024", DateBoxUsage.UntilDate)));
                Assert.Equal("01.05.2024", Analyse(new DayMonthYearModeProvider("524", DateBoxUsage.FromDate)));
                Assert.Equal("29.02.2024", Analyse(new DayMonthYearModeProvider("0224", DateBoxUsage.UntilDate)));
                return 0;
            });
        }

        [Fact]
        public void TextWithSeparatorsIsTakenAsADate()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("01.02.2024", Analyse(new DayMonthYearModeProvider("1.2.2024", DateBoxUsage.Standard)));
                Assert.Null(Analyse(new DayMonthYearModeProvider("31.2.2024", DateBoxUsage.Standard)));
                return 0;
            });
        }

        [Fact]
        public void OutsideGermanCultureOnlyParseableTextIsAccepted()
        {
            InCulture("en-US", () =>
            {
                Assert.Equal("2/1/2024", Analyse(new DayMonthYearModeProvider("2/1/2024", DateBoxUsage.Standard)));
                Assert.Null(Analyse(new DayMonthYearModeProvider("01022024", DateBoxUsage.Standard)));
                return 0;
            });
        }

        [Fact]
        public void DayMonthTakesTheDayFirst()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("24.12", Analyse(new DayMonthModeProvider("2412", DateBoxUsage.Standard)));
                Assert.Equal("03.12", Analyse(new DayMonthModeProvider("312", DateBoxUsage.Standard)));
                Assert.Null(Analyse(new DayMonthModeProvider("3102", DateBoxUsage.Standard)));
                return 0;
            });
        }

        [Fact]
        public void DayMonthWithAMonthAloneGivesItsFirstOrLastDay()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("01.05", Analyse(new DayMonthModeProvider("5", DateBoxUsage.FromDate)));
                Assert.Equal("31.05", Analyse(new DayMonthModeProvider("5", DateBoxUsage.UntilDate)));
                Assert.Null(Analyse(new DayMonthModeProvider("0", DateBoxUsage.FromDate)));
                return 0;
            });
        }

        [Fact]
        public void MonthYearTakesTheMonthFirstAndAYearAloneByUsage()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("05.2024", Analyse(new MonthYearModeProvider("524", DateBoxUsage.Standard)));
                Assert.Equal("05.2024", Analyse(new MonthYearModeProvider("052024", DateBoxUsage.Standard)));
                Assert.Equal("01.2024", Analyse(new MonthYearModeProvider("2024", DateBoxUsage.FromDate)));
                Assert.Equal("12.2024", Analyse(new MonthYearModeProvider("2024", DateBoxUsage.UntilDate)));
                Assert.Null(Analyse(new MonthYearModeProvider("1324", DateBoxUsage.FromDate)));
                return 0;
            });
        }

        [Fact]
        public void ProviderGivenTheCurrentDateAnalysesItsTextAsWithoutIt()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal("01.05.2024", Analyse(new DayMonthYearModeProvider("010524", new DateTime(2020, 1, 1), DateBoxUsage.Standard)));
                Assert.Null(Analyse(new MonthYearModeProvider(null, new DateTime(2020, 1, 1), DateBoxUsage.Standard)));
                return 0;
            });
        }

        [Fact]
        public void MonthYearDateIsTheFirstOrLastDayOfTheMonth()
        {
            InCulture("de-DE", () =>
            {
                Assert.Equal(new DateTime(2024, 2, 1), new MonthYearModeProvider("02.2024", null, DateBoxUsage.FromDate).GetDate());
                Assert.Equal(new DateTime(2024, 2, 29), new MonthYearModeProvider("02.2024", null, DateBoxUsage.UntilDate).GetDate());
                return 0;
            });
        }

        [Fact]
        public void YearModeCompletesShortYearsAndKeepsTheRange()
        {
            string decade = (DateTime.Now.Year / 10).ToString();

            Assert.Equal(decade + "7", Analyse(new YearModeProvider("7")));
            Assert.Equal("2099", Analyse(new YearModeProvider("2099")));
            Assert.Null(Analyse(new YearModeProvider("1799")));
            Assert.Null(Analyse(new YearModeProvider("123")));
        }

        [Fact]
        public void YearDateKeepsDayAndMonthOfTheCurrentDateOrFallsBackToNewYear()
        {
            Assert.Equal(new DateTime(2023, 5, 17), new YearModeProvider("2023", new DateTime(2020, 5, 17)).GetDate());
            Assert.Equal(new DateTime(2023, 1, 1), new YearModeProvider("2023", new DateTime(2020, 2, 29)).GetDate());
            Assert.Equal(new DateTime(2023, 1, 1), new YearModeProvider("2023", null).GetDate());
        }

        [Fact]
        public void DisplayFormatsFollowTheCultureOrder()
        {
            Assert.Equal(new[] { "MM.yyyy", "dd.MM", "dd.MM.yyyy" }, InCulture("de-DE", () => new[]
            {
                DateProvider.GetFormat(DateInputMode.MonthYear), DateProvider.GetFormat(DateInputMode.DayMonth), DateProvider.GetFormat(DateInputMode.DayMonthYear),
            }));
            Assert.Equal(new[] { "MM/yyyy", "MM/dd", "MM/dd/yyyy" }, InCulture("en-US", () => new[]
            {
                DateProvider.GetFormat(DateInputMode.MonthYear), DateProvider.GetFormat(DateInputMode.DayMonth), DateProvider.GetFormat(DateInputMode.DayMonthYear),
            }));
        }
    }
}
