/*
 * Turns short digit input typed into a date box into a formatted date string, with one provider
 * subclass per input mode. A caller builds a provider with the raw text, calls AnalyseDate, and
 * then reads IsValid and OutputDate. GetDate turns the raw text into a DateTime. Each AnalyseDate
 * override first asks ProvideValidation whether the text is already a date. Digit analysis runs
 * only for the de-DE culture and only when the text has no date separator. The digit analysis
 * picks a split by input length and uses the shared GetYear and GetMonth helpers. Those helpers
 * expand short years and fill in missing months according to DateBoxUsage.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Holds the raw input and the analysis results. The base AnalyseDate leaves both OutputDate
    /// and IsValid untouched.
    /// </summary>
    public class DateProvider
    {
        /// <summary>
        /// This is the pivot used by GetYear. A two-digit year more than this many years ahead of
        /// the current year is moved into the previous century.
        /// </summary>
        private const int yearOffset = 30;

        protected const int yearMinValue = 1800;

        protected const int yearMaxValue = 2099;

        /// <summary>
        /// A null or empty input becomes an empty string with Length 0. The analysis code can then
        /// call Length, Substring and IndexOf without checking for null.
        /// </summary>
        public DateProvider(string inputText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                Length = 0;
                InputText = string.Empty;
            }
            else
            {
                Length = inputText.Length;
                InputText = inputText;
            }
        }

        /// <summary>
        /// CurrentDate is set only through this constructor. In the code shown, only
        /// YearModeProvider.GetDate reads it.
        /// </summary>
        public DateProvider(string inputText, DateTime? date)
            : this(inputText)
        {
            CurrentDate = date;
        }

        public int Length { get; }

        public string InputText { get; }

        public DateTime? CurrentDate { get; }

        public string OutputDate { get; set; }

        public bool IsValid { get; set; }

        public DateBoxUsage DateBoxUsage { get; set; }

        public virtual void AnalyseDate()
        {
        }

        /// <summary>
        /// Both values are read on every access from the current thread's culture, so they follow
        /// any culture change at runtime.
        /// </summary>
        public static string DateSeparator => DateTimeFormatInfo.CurrentInfo.DateSeparator;

        public static CultureInfo Culture => Thread.CurrentThread.CurrentCulture;

        /// <summary>
        /// Parses the raw text with the current culture rather than OutputDate, so it reflects the
        /// text as entered. Blank or unparsable text gives null.
        /// </summary>
        public virtual DateTime? GetDate()
        {
            if (string.IsNullOrWhiteSpace(InputText))
            {
                return null;
            }

            if (DateTime.TryParse(InputText, Culture, DateTimeStyles.None, out var dateResult))
            {
                return dateResult;
            }

            return null;
        }

        /// <summary>
        /// Expands a typed year string into a full year. Empty gives the current year. One digit
        /// keeps the current decade. Two digits keep the current century unless that lands more
        /// than yearOffset years in the future. Four digits must lie within
        /// yearMinValue..yearMaxValue. Any other length gives null.
        /// </summary>
        protected int? GetYear(string year)
        {
            var currYear = DateTime.Now.Year;

            // These are the century digits of the current year. For example, 2024 gives 20, and
            // txtFirstPart is then 2000.
            var firstPart = (currYear / 100);
            var txtFirstPart = firstPart * 100;

            switch (year.Length)
            {
                case 0:
                    return DateTime.Now.Year;
                case 1:
                    // With a current year of 2024: (2024 - 2000) / 10 = 2, so the input "5"
                    // becomes "20" + "2" + "5" = 2025.
                    var secondPart = (DateTime.Now.Year - txtFirstPart) / 10;
                    return int.Parse($"{firstPart}{secondPart}{year}");
                case 2:
                    var enteredYear = int.Parse(year);
                    // With a current year of 2024: "95" gives 2000 + 95 - 2024 = 71, which is over
                    // 30, so the result is 1995. "40" gives 16, which is within the pivot, so the
                    // result is 2040.
                    if ((firstPart * 100) + enteredYear - currYear > yearOffset)
                    {
                        firstPart--;
                        return int.Parse($"{firstPart}{year}");
                    }

                    return int.Parse($"{firstPart}{year}");
                case 4:
                    var yr = int.Parse(year);
                    if (yr is <= yearMaxValue and >= yearMinValue)
                    {
                        return yr;
                    }

                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes "MM&lt;separator&gt;yyyy" only when both the month and the year are valid.
        /// Otherwise OutputDate is left as it was, and IsValid is never changed here.
        /// </summary>
        protected void BuildDateFromParts(string monthPart, string yearPart)
        {
            var mm = GetMonth(monthPart);
            if (mm != null)
            {
                var yy = GetYear(yearPart);
                if (yy.HasValue)
                {
                    OutputDate = mm + DateSeparator + yy;
                }
            }
        }

        /// <summary>
        /// Returns a two-digit month string or null. An empty part is filled in from DateBoxUsage:
        /// "01" for a from-date and "12" for an until-date. Any other usage falls through to null.
        /// </summary>
        protected string GetMonth(string month)
        {
            if (month.Length == 0)
            {
                switch (DateBoxUsage)
                {
                    case DateBoxUsage.FromDate:
                        return "01";

                    case DateBoxUsage.UntilDate:
                        return "12";
                }
            }
            else
            {
                var moth = 0;
                // Only values 1..12 pass, so "0", "13" or non-digits give null. "3" is padded to
                // "03".
                if (int.TryParse(month, out moth) && moth <= 12 && moth > 0)
                {
                    return $"{moth:00}";
                }
            }

            return null;
        }

        /// <summary>
        /// Validate the date without any modification.
        /// </summary>
        /// <returns>The parsed date, or null if the input is not a valid date</returns>
        protected DateTime? ValidateWithoutAnalyze()
        {
            DateTime? result = null;
            try
            {
                // DateTime.Parse uses the current culture. Unparsable text raises FormatException
                // and is mapped to null instead of being passed on.
                result = DateTime.Parse(InputText);
            }
            catch (FormatException)
            {
                result = null;
            }
            catch (ArgumentException)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Check if the specific format is applied => then we can use the original entry (for example in redemption mode)
        /// </summary>
        protected virtual bool ProvideValidation()
        {
            // The return value means "continue with digit analysis". It is false whenever this
            // method has settled the result itself or the text is unusable. For any culture other
            // than de-DE it is always false, so the digit shortcuts never run there.
            if (!Culture.Name.Equals("de-DE", StringComparison.InvariantCultureIgnoreCase))
            {
                // Outside de-DE, a parsable entry is kept exactly as typed and marked valid. An
                // unparsable one leaves IsValid unchanged.
                if (DateTime.TryParse(InputText, out var dt))
                {
                    IsValid = true;
                    OutputDate = InputText;
                    return false;
                }

                return false;
            }

            // Text containing the separator is treated as a complete date and is never split into
            // digits. It is kept as typed if it parses.
            if (InputText.IndexOf(DateSeparator) > -1)
            {
                if (!ValidateWithoutAnalyze().HasValue)
                {
                    return false;
                }

                IsValid = true;
                OutputDate = InputText;
                return false;
            }

            // Reached only for de-DE text without a separator, for example "0503", which the
            // subclasses then split by length.
            return true;
        }

        /// <summary>
        /// Search a parent in a visual tree
        /// </summary>
        /// <typeparam name="T">A parent type - use base types if u want to search for a special type</typeparam>
        /// <param name="child">The child where to start</param>
        /// <returns>The parent if element was found</returns>
        public static T FindParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            //get parent item
            var parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
            {
                return null;
            }

            //check if the parent matches the type we're looking for
            if (parentObject is T)
            {
                return (T)parentObject;
            }
            else
            {
                // The child itself is never tested. The walk continues upward until it finds the
                // nearest ancestor of type T or reaches the root.
                return FindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// Get the Date Format
        /// </summary>
        /// <param name="mode">The input mode</param>
        /// <returns>Get the formated date string for the given mode</returns>
        public static string GetFormat(DateInputMode mode)
        {
            // The culture's short date pattern decides the order of the parts. Only the separator
            // comes from DateSeparator.
            var inputFormat = Culture.DateTimeFormat.ShortDatePattern;
            inputFormat.Split(new string[] { DateSeparator }, StringSplitOptions.None);
            switch (mode)
            {
                case DateInputMode.MonthYear:
                    // The first 'm' is compared with the first 'y', ignoring case. For example,
                    // "dd.MM.yyyy" puts the month first and gives "MM.yyyy".
                    if (IsMonthAtFirst(inputFormat))
                    {
                        return "MM" + DateSeparator + "yyyy";
                    }

                    return "yyyy" + DateSeparator + "MM";
                case DateInputMode.DayMonth:
                    if (IsDayAtFirst(inputFormat))
                    {
                        return "dd" + DateSeparator + "MM";
                    }

                    return "MM" + DateSeparator + "dd";
                case DateInputMode.DayMonthYear:
                    /* If the date Format is not correct:
                        - repair it.
                        */
                    if (inputFormat.ToLower().Count(p => p == 'd') != 2)
                    {
                        // Pads each part of the pattern to fixed widths, so "d.M.yy" becomes
                        // "dd.MM.yyyy". The three counts are checked separately, so a pattern that
                        // already has the expected counts is returned unchanged.
                        inputFormat =
                                Regex.Replace(Culture.DateTimeFormat.ShortDatePattern, "d+", "dd");
                    }

                    if (inputFormat.ToUpper().Count(p => p == 'M') != 2)
                    {
                        inputFormat = Regex.Replace(inputFormat, "M+", "MM");
                    }

                    if (inputFormat.ToLower().Count(p => p == 'y') != 4)
                    {
                        inputFormat = Regex.Replace(inputFormat, "y+", "yyyy");
                    }

                    return inputFormat;
                default:
                    // Any other mode gets the culture's short date pattern as it is.
                    return inputFormat;
            }
        }

        private static bool IsMonthAtFirst(string dayMonthYearFormat)
        {
            var monthIdx = dayMonthYearFormat.ToLower().IndexOf('m');
            var yearIdx = dayMonthYearFormat.ToLower().IndexOf('y');
            return monthIdx < yearIdx;
        }

        private static bool IsDayAtFirst(string dayMonthYearFormat)
        {
            var dayIdx = dayMonthYearFormat.ToLower().IndexOf('d');
            var monthIdx = dayMonthYearFormat.ToLower().IndexOf('m');
            return dayIdx < monthIdx;
        }
    }

    /// <summary>
    /// Analyses day-and-month input without a year. It produces "dd&lt;separator&gt;MM".
    /// </summary>
    public class DayMonthModeProvider : DateProvider
    {
        public DayMonthModeProvider(string text, DateBoxUsage dateBoxUsage)
            : base(text)
        {
            DateBoxUsage = dateBoxUsage;
        }

        public DayMonthModeProvider(string text, DateTime? dt, DateBoxUsage dateBoxUsage)
            : base(text, dt)
        {
            DateBoxUsage = dateBoxUsage;
        }

        /// <summary>
        /// Empty text and text already handled by ProvideValidation return early. Otherwise the
        /// split depends on Length.
        /// </summary>
        public override void AnalyseDate()
        {
            if (string.IsNullOrEmpty(InputText))
            {
                return;
            }

            if (!ProvideValidation())
            {
                return;
            }

            switch (Length)
            {
                case 0:
                    break;
                case 1:
                case 2:
                    // One or two digits are first read as a month alone. The day then comes from
                    // DateBoxUsage: the 1st for a from-date, or the last day of the month for an
                    // until-date.
                    BuildDateFromMonth(InputText);
                    // A two-digit value that is not a month is read as day plus month. For
                    // example, "13" is not a month, so it becomes day 1, month 3, giving "01.03".
                    if (!IsValid && Length == 2)
                    {
                        var day = InputText.Substring(0, 1);
                        var month = InputText.Substring(1, 1);
                        BuildDateFromDayAndMonth(day, month);
                    }

                    break;
                case 3:
                    // A single-digit day is tried first, then a two-digit day. For example, "131"
                    // fails as day 1, month 31, and succeeds as day 13, month 1, giving "13.01".
                    var dayPart = InputText.Substring(0, 1);
                    var monthPart = InputText.Substring(1, 2);
                    BuildDateFromDayAndMonth(dayPart, monthPart);
                    if (!IsValid)
                    {
                        dayPart = InputText.Substring(0, 2);
                        monthPart = InputText.Substring(2, 1);
                        BuildDateFromDayAndMonth(dayPart, monthPart);
                    }

                    break;
                case 4:

                    // Four digits are always read as ddMM. For example, "2502" gives "25.02".
                    var day4 = InputText.Substring(0, 2);
                    var month4 = InputText.Substring(2, 2);
                    BuildDateFromDayAndMonth(day4, month4);
                    break;
            }
        }

        /// <summary>
        /// Sets OutputDate and IsValid only when every check passes. Otherwise both are left
        /// unchanged, so the caller can try another split.
        /// </summary>
        private void BuildDateFromDayAndMonth(string dayPart, string monthPart)
        {
            var dayVal = int.Parse(dayPart);
            if (dayVal <= 0 || dayVal > 31)
            {
                return;
            }

            var month = GetMonth(monthPart);
            if (month == null)
            {
                return;
            }

            var monthVal = int.Parse(month);
            if (monthVal <= 0 || monthVal >= 13)
            {
                return;
            }

            // The days in the month are counted for the current year, so day 29 of month 2 is
            // accepted only in a leap year.
            var daysInMonth = DateTime.DaysInMonth(DateTime.Now.Year, monthVal);
            if (dayVal > daysInMonth)
            {
                return;
            }

            OutputDate = string.Format("{0:00}{1}{2}", dayVal, DateSeparator, month);
            IsValid = true;
        }

        /// <summary>
        /// Marks the result valid as soon as the month parses, even for a usage that matches
        /// neither case and so leaves OutputDate unchanged.
        /// </summary>
        private void BuildDateFromMonth(string monthPart)
        {
            var month = GetMonth(monthPart);
            if (month != null)
            {
                switch (DateBoxUsage)
                {
                    case DateBoxUsage.FromDate:
                        OutputDate = "01" + DateSeparator + month;
                        break;
                    case DateBoxUsage.UntilDate:
                        // An until-date takes the last day of the month in the current year. For
                        // example, month "04" gives "30.04".
                        var daysInMonth = DateTime.DaysInMonth(DateTime.Now.Year, int.Parse(month));
                        OutputDate = string.Format("{0}{1}{2}", daysInMonth, DateSeparator, month);
                        break;
                }

                IsValid = true;
            }
        }
    }

    /// <summary>
    /// Analyses day, month and year input. Short digit runs are expanded into a full
    /// "dd&lt;separator&gt;MM&lt;separator&gt;yyyy" string.
    /// </summary>
    public class DayMonthYearModeProvider : DateProvider
    {
        public DayMonthYearModeProvider(string text, DateBoxUsage dateBoxUsage)
            : base(text)
        {
            DateBoxUsage = dateBoxUsage;
        }

        public DayMonthYearModeProvider(string text, DateTime? curDate, DateBoxUsage dateBoxUsage)
            : base(text, curDate)
        {
            DateBoxUsage = dateBoxUsage;
        }

        public override void AnalyseDate()
        {
            if (string.IsNullOrEmpty(InputText))
            {
                return;
            }

            if (!ProvideValidation())
            {
                return;
            }

            // build a date from the entered digits
            BuildDatefromNumber();
            // Validity depends only on whether the digit analysis produced an output string.
            IsValid = !string.IsNullOrEmpty(OutputDate);
        }

        /// <summary>
        /// Picks the split by length. 1–2 digits are a year; 3 are a single-digit month plus a
        /// year; 4 are a full year, then MMyy, then dMyy; 5 are dMMyy; 6 are ddMMyy, then MMyyyy; 7
        /// are dMMyyyy; and 8 are ddMMyyyy. Any other length produces nothing.
        /// </summary>
        private void BuildDatefromNumber()
        {
            switch (Length)
            {
                case 0:
                    break;
                case 1:
                case 2:
                    // A bare year expands to the whole year: the 1st of January for a from-date,
                    // or the 31st of December for an until-date.
                    var dYear = GetYear(InputText);
                    if (dYear.HasValue)
                    {
                        GetDateFromYear(dYear);
                    }

                    break;
                case 3:
                    // For example, "324" gives month "03" and year GetYear("24"), so a from-date
                    // becomes "01.03.<year>". A leading "0" fails GetMonth and produces nothing.
                    var m = GetMonth(InputText.Substring(0, 1));
                    if (m != null)
                    {
                        var year = GetYear(InputText.Substring(1));
                        if (year.HasValue)
                        {
                            switch (DateBoxUsage)
                            {
                                case DateBoxUsage.FromDate:
                                    OutputDate =
                                        $"01{DateSeparator}{m}{DateSeparator}{year}";
                                    break;
                                case DateBoxUsage.UntilDate:
                                    var mV = int.Parse(m);
                                    if (mV > 0 && mV < 13)
                                    {
                                        var daysInMonth =
                                            DateTime.DaysInMonth(year.Value, mV);
                                        OutputDate =
                                            $"{daysInMonth}{DateSeparator}{m}{DateSeparator}{year}";
                                    }

                                    break;
                            }
                        }
                    }

                    break;
                case 4:
                    // A four-digit value in the 1800..2099 range wins over the other readings. For
                    // example, "1999" is taken as a whole year.
                    var yeardDigits = GetYear(InputText);
                    if (yeardDigits.HasValue)
                    {
                        GetDateFromYear(yeardDigits);
                        return;
                    }

                    // For example, "0524" is not a valid four-digit year, so month 5 and year
                    // GetYear("24") are used. "1524" has 15 as a non-month, so it is read as day
                    // 1, month 5, year "24".
                    var mm = int.Parse(InputText.Substring(0, 2));
                    if (IsMonth(mm))
                    {
                        var yearFromMm = GetYear(InputText.Substring(2));
                        BuildDate(yearFromMm, mm);
                    }
                    else
                    {
                        var day = InputText.Substring(0, 1);
                        var month = InputText.Substring(1, 1);
                        var year = InputText.Substring(2);
                        BuildDateStartWithDay(day, month, year);
                    }

                    break;
                case 5:
                    // Five digits are always read as a one-digit day and a two-digit month, so
                    // "10524" means day 1, month 05, year "24".
                    var dayVal = InputText.Substring(0, 1);
                    var monthVal = InputText.Substring(1, 2);
                    var yearVal = InputText.Substring(3);
                    BuildDateStartWithDay(dayVal, monthVal, yearVal);
                    break;
                case 6:
                    var day1 = InputText.Substring(0, 2);
                    var month1 = InputText.Substring(2, 2);
                    var year1 = InputText.Substring(4);
                    BuildDateStartWithDay(day1, month1, year1);

                    // if not checked - then try month + year
                    if (string.IsNullOrEmpty(OutputDate))
                    {
                        month1 = InputText.Substring(0, 2);
                        year1 = InputText.Substring(2);
                        var m1 = int.Parse(InputText.Substring(0, 2));
                        if (m1 > 0 && m1 < 13)
                        {
                            var y1 = GetYear(year1);
                            if (y1.HasValue)
                            {
                                BuildDate(y1, m1);
                            }
                        }
                    }

                    break;
                case 7:
                    // Seven digits split as d, MM and yyyy. For example, "1052024" gives day 1,
                    // month 05, year 2024.
                    var dayValSav = InputText.Substring(0, 1);
                    var mothValSav = InputText.Substring(1, 2);
                    var yearValSav = InputText.Substring(3);
                    BuildDateStartWithDay(dayValSav, mothValSav, yearValSav);
                    break;
                case 8:
                    // Eight digits split as dd, MM and yyyy.
                    var dayVal1 = InputText.Substring(0, 2);
                    var monthVal1 = InputText.Substring(2, 2);
                    var yearVal1 = InputText.Substring(4);
                    BuildDateStartWithDay(dayVal1, monthVal1, yearVal1);
                    break;
            }
        }

        private static bool IsMonth(int mm)
        {
            return mm > 0 && mm < 13;
        }

        /// <summary>
        /// Each check returns silently, leaving OutputDate unchanged. Only a fully valid day, month
        /// and year writes a result.
        /// </summary>
        private void BuildDateStartWithDay(string day, string month, string year)
        {
            var dayVal = int.Parse(day);
            if (dayVal <= 0 || dayVal >= 32)
            {
                return;
            }

            var monthVal = int.Parse(month);
            if (!IsMonth(monthVal))
            {
                return;
            }

            // A year part of three digits, or a four-digit year outside 1800..2099, stops the
            // build here.
            var yearNo = GetYear(year);
            if (!yearNo.HasValue)
            {
                return;
            }

            var daysInMonth = DateTime.DaysInMonth(yearNo.Value, monthVal);
            if (dayVal > daysInMonth)
            {
                return;
            }

            try
            {
                var date = new DateTime(yearNo.Value, monthVal, dayVal);
                // In a custom format string, "/" stands for the culture's date separator, so de-DE
                // output uses dots.
                OutputDate = date.ToString("dd/MM/yyyy");
            }
            catch (FormatException)
            {
                OutputDate = null;
            }
            catch (ArgumentException)
            {
                OutputDate = null;
            }
        }

        /// <summary>
        /// Writes nothing for a usage other than a from-date or an until-date, so AnalyseDate then
        /// reports the entry as invalid.
        /// </summary>
        private void GetDateFromYear(int? yearVal)
        {
            switch (DateBoxUsage)
            {
                case DateBoxUsage.FromDate:
                    OutputDate = $"01{DateSeparator}01{DateSeparator}{yearVal}";
                    break;
                case DateBoxUsage.UntilDate:
                    OutputDate = $"31{DateSeparator}12{DateSeparator}{yearVal}";
                    break;
            }
        }

        /// <summary>
        /// A from-date takes the 1st of the month. An until-date takes the last day of that month
        /// in the given year. For example, month 2 of a leap year gives 29.
        /// </summary>
        private void BuildDate(int? year, int month)
        {
            if (year.HasValue)
            {
                switch (DateBoxUsage)
                {
                    case DateBoxUsage.FromDate:
                        OutputDate = $"01{DateSeparator}{month:00}{DateSeparator}{year}";
                        return;
                    case DateBoxUsage.UntilDate:
                        var daysInMonth = DateTime.DaysInMonth(year.Value, month);
                        OutputDate = $"{daysInMonth}{DateSeparator}{month:00}{DateSeparator}{year}";
                        return;
                }
            }
        }

        /// <summary>
        /// Works like the base check, except that a de-DE entry with separators is reformatted as
        /// "dd.MM.yyyy" instead of being kept as typed. For example, "5.3.2024" becomes
        /// "05.03.2024".
        /// </summary>
        protected override bool ProvideValidation()
        {
            if (!Culture.Name.Equals("de-DE", StringComparison.InvariantCultureIgnoreCase))
            {
                if (DateTime.TryParse(InputText, out var dt))
                {
                    IsValid = true;
                    OutputDate = InputText;
                    return false;
                }

                return false;
            }

            if (InputText.IndexOf(DateSeparator) > -1)
            {
                var mDate = ValidateWithoutAnalyze();

                if (!mDate.HasValue)
                {
                    return false;
                }

                IsValid = true;
                OutputDate = mDate.Value.ToString("dd.MM.yyyy");
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Analyses month-and-year input. It produces "MM&lt;separator&gt;yyyy", and the month is
    /// filled in from DateBoxUsage when only a year is typed.
    /// </summary>
    public class MonthYearModeProvider : DateProvider
    {
        public MonthYearModeProvider(string inpText, DateBoxUsage dateBoxUsage)
            : base(inpText)
        {
            DateBoxUsage = dateBoxUsage;
            IsValid = false;
        }

        public MonthYearModeProvider(string inpText, DateTime? curDate, DateBoxUsage dateBoxUsage)
            : base(inpText, curDate)
        {
            DateBoxUsage = dateBoxUsage;
        }

        /// <summary>
        /// Unlike the other modes, there is no early empty check. Empty text either makes
        /// ProvideValidation return false or reaches the switch with Length 0, which matches no
        /// case.
        /// </summary>
        public override void AnalyseDate()
        {
            if (!ProvideValidation())
            {
                return;
            }

            switch (Length)
            {
                case 1:
                case 2:
                    // A year alone gives January for a from-date or December for an until-date,
                    // for example "01.<year>".
                    var yy = GetYear(InputText);
                    if (yy.HasValue)
                    {
                        switch (DateBoxUsage)
                        {
                            case DateBoxUsage.FromDate:
                                OutputDate = $"01{DateSeparator}{yy}";
                                break;
                            case DateBoxUsage.UntilDate:
                                OutputDate = $"12{DateSeparator}{yy}";
                                break;
                        }

                        IsValid = true;
                    }

                    break;
                case 3:
                case 5:
                    // The first digit is the month and the rest is a two- or four-digit year, so
                    // "52024" gives "05.2024". A leading 0 produces nothing.
                    var m1 = int.Parse(InputText.Substring(0, 1));
                    if (m1 > 0)
                    {
                        var yearLong1 = GetYear(InputText.Substring(1));
                        if (yearLong1.HasValue)
                        {
                            OutputDate = $"{m1:00}{DateSeparator}{yearLong1}";
                            IsValid = true;
                        }
                    }

                    break;
                case 4:
                case 6:
                    // The first two digits are the month, so "1224" gives "12.<year from 24>" and
                    // "122024" gives "12.2024".
                    var m = int.Parse(InputText.Substring(0, 2));
                    if (IsMonth(m))
                    {
                        var yearLong = GetYear(InputText.Substring(2));
                        if (yearLong.HasValue)
                        {
                            OutputDate = $"{m:00}{DateSeparator}{yearLong}";
                            IsValid = true;
                        }
                    }
                    else if (InputText.Length == 4)
                    {
                        var year = GetYear(InputText);
                        if (year.HasValue)
                        {
                            switch (DateBoxUsage)
                            {
                                case DateBoxUsage.FromDate:
                                    OutputDate = $"01{DateSeparator}{year}";
                                    break;
                                case DateBoxUsage.UntilDate:
                                    OutputDate = $"12{DateSeparator}{year}";
                                    break;
                            }

                            IsValid = true;
                        }
                    }

                    break;
            }
        }

        protected override bool ProvideValidation()
        {
            if (!Culture.Name.Equals("de-DE", StringComparison.InvariantCultureIgnoreCase))
            {
                if (DateTime.TryParse(InputText, out var dt))
                {
                    IsValid = true;
                    OutputDate = InputText;
                    return false;
                }

                return false;
            }

            if (InputText.IndexOf(DateSeparator) > -1)
            {
                var mDate = ValidateWithoutAnalyze();

                if (!mDate.HasValue)
                {
                    return false;
                }

                IsValid = true;
                // A de-DE entry with separators is reduced to its month and year, so "15.3.2024"
                // gives "03.2024".
                OutputDate = mDate.Value.ToString("MM.yyyy");
                return false;
            }

            return true;
        }

        /// <summary>
        /// After parsing, a from-date snaps to the 1st of its month and an until-date to the last
        /// day of its month. For example, a parsed 15 February becomes the 1st, or the 28th or
        /// 29th. Any other usage returns the date as parsed.
        /// </summary>
        public override DateTime? GetDate()
        {
            if (string.IsNullOrWhiteSpace(InputText))
            {
                return null;
            }

            var dateResult = DateTime.MinValue;
            if (DateTime.TryParse(InputText, Culture, DateTimeStyles.None, out dateResult))
            {
                if (DateBoxUsage == DateBoxUsage.FromDate)
                {
                    if (dateResult.Day != 1)
                    {
                        return new DateTime(dateResult.Year, dateResult.Month, 1);
                    }
                    else
                    {
                        return dateResult;
                    }
                }
                else if (DateBoxUsage == DateBoxUsage.UntilDate)
                {
                    var lastDayOfMonth = DateTime.DaysInMonth(dateResult.Year, dateResult.Month);
                    if (dateResult.Day != lastDayOfMonth)
                    {
                        return new DateTime(dateResult.Year, dateResult.Month, lastDayOfMonth);
                    }
                }

                return dateResult;
            }

            return null;
        }

        public bool IsMonth(int month)
        {
            return month >= 1 && month <= 12;
        }
    }

    /// <summary>
    /// Analyses year-only input. OutputDate holds a four-digit year string, and ProvideValidation
    /// is not consulted here.
    /// </summary>
    public class YearModeProvider : DateProvider
    {
        public YearModeProvider(string inpText)
            : base(inpText)
        {
        }

        public YearModeProvider(string year, DateTime? date)
            : base(year, date)
        {
        }

        public override void AnalyseDate()
        {
            var firstPart = (DateTime.Now.Year / 100);
            var txtFirstPart = firstPart * 10;

            switch (Length)
            {
                case 1:
                    // This gives the current decade digit, the same result as GetYear for one
                    // digit. With a current year of 2024, (2024 - 2000) / 10 = 2, so "7" becomes
                    // "2027".
                    var secondPart = (DateTime.Now.Year - (txtFirstPart * 10)) / 10;
                    OutputDate = string.Format("{0}{1}{2}", firstPart, secondPart, InputText);
                    IsValid = true;
                    break;
                case 2:
                    var year = GetYear(InputText);
                    if (year.HasValue)
                    {
                        OutputDate = year.ToString();
                        IsValid = true;
                    }

                    break;
                case 3: // invalid
                    IsValid = false;
                    break;
                case 4:
                    var val = 0;
                    if (int.TryParse(InputText, out val) && val >= yearMinValue && val <= yearMaxValue)
                    {
                        IsValid = true;
                        OutputDate = InputText;
                    }

                    break;
                default:
                    var date = DateTime.MinValue;
                    // Inputs longer than four characters are parsed as full dates, and only their
                    // year is kept. Length 0 matches no case, so nothing is set.
                    if (Length > 4 && DateTime.TryParse(InputText, out date))
                    {
                        OutputDate = date.Year.ToString();
                        IsValid = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Expects InputText to hold just the year digits. The month and day come from CurrentDate
        /// when it is present, otherwise the 1st of January is used.
        /// </summary>
        public override DateTime? GetDate()
        {
            if (string.IsNullOrWhiteSpace(InputText))
            {
                return null;
            }

            var year = int.Parse(InputText);
            if (!CurrentDate.HasValue)
            {
                return new DateTime(year, 1, 1);
            }

            try
            {
                return new DateTime(year, CurrentDate.Value.Month, CurrentDate.Value.Day);
            }
            catch
            {
                // Falls back to the 1st of January when the kept month and day cannot form a date
                // in that year, for example the 29th of February in a non-leap year.
                return new DateTime(year, 1, 1);
            }
        }
    }
}
