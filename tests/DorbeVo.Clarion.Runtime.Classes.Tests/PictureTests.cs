/*
 * Checks that ClaString.Format prints numbers under numeric, scientific, date, time, string and
 * pattern pictures, and that ClaString.Deformat reads such text back as invariant number text with
 * a validity flag. Each test compares exact strings, so width and padding count as much as digits.
 * Deformat has two modes: the default reads text in the form Format prints it, and entry mode
 * reads what a user typed, so it takes looser separators and refuses impossible dates. Only the
 * culture test changes shared state, the thread's culture, and it puts it back.
 */
using System.Globalization;
using System.Threading;
using Clarion;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Classes.Tests
{
    // FORMAT and DEFORMAT of each picture kind through ClaString.
    public class PictureTests
    {
        /// <summary>
        /// Keeps entry false unless a test asks for it; C# requires the out flag to be set on every
        /// normal return, so each check sees the flag from its own call.
        /// </summary>
        private static string Deformat(string value, string picture, out bool valid, bool entry = false)
        {
            return ClaString.Deformat(value, picture, out valid, entry);
        }

        [Fact]
        public void NumericPicturesFormat()
        {
            // Width 10 holds the eight characters of 1,234.50, so two spaces right-align it.
            Assert.Equal("  1,234.50", ClaString.Format(1234.5, "@N10.2"));
            // The '-' before the width gives a leading minus; three spaces pad the nine-character
            // amount to twelve.
            Assert.Equal("   -1,234.50", ClaString.Format(-1234.5, "@N-12.2"));
            // The grave accent swaps the marks: '.' groups thousands and ',' is the decimal point,
            // and .567 rounds up to ,57.
            Assert.Equal("    1.234,57", ClaString.Format(1234.567, "@N12`2"));
            Assert.Equal(" $1,234.50", ClaString.Format(1234.5, "@N$10.2"));
            // A 0 before the width fills the unused places with zeros instead of spaces.
            Assert.Equal("00005", ClaString.Format(5, "@N05"));
            // The trailing B blanks a zero value, so all ten places are spaces.
            Assert.Equal("          ", ClaString.Format(0, "@N10.2B"));
            // halves of the decimal shown (1.005 is 1.00499... as a double) round away from zero,
            // as ROUND and decimals do
            Assert.Equal("      1.01", ClaString.Format(1.005, "@N10.2"));
            // 123.456 is scaled past fifteen digits; the digits are still cut to the width.
            Assert.Equal(" .1234560000000E+003", ClaString.Format(123.456, "@E20."));
            // Three more places of width give three more mantissa digits; the exponent part is
            // unchanged.
            Assert.Equal(" .1234560000000000E+003", ClaString.Format(123.456, "@E23."));
        }

        [Fact]
        public void NumericPicturesFormatAmountsPastALongAndTinyFractions()
        {
            // The whole part is one more than int.MaxValue, yet every digit is kept and all
            // sixteen places are filled.
            Assert.Equal("2,147,483,648.25", ClaString.Format(2147483648.25, "@N16.2"));
            // The seven characters 0.00005 are printed in fixed form, not as 5E-05, behind three
            // spaces.
            Assert.Equal("   0.00005", ClaString.Format(0.00005, "@N10.5"));
        }

        [Fact]
        public void NumericPicturesDeformatWithTheirSign()
        {
            bool valid;
            // Deformat drops the grouping commas and padding; the result is parsed with the
            // invariant culture so the check does not depend on the machine's settings.
            Assert.Equal(1234.5m, decimal.Parse(Deformat("  1,234.50", "@N10.2", out valid), CultureInfo.InvariantCulture));
            Assert.True(valid);
            Assert.Equal(-1234.5m, decimal.Parse(Deformat("   -1,234.50", "@N-12.2", out valid), CultureInfo.InvariantCulture));
            // A picture that ends in '-' reads the trailing minus as the sign.
            Assert.Equal(-1234.5m, decimal.Parse(Deformat("  1,234.50-", "@N12.2-", out valid), CultureInfo.InvariantCulture));
            // With ".." grouping, text without any '.' is read as it stands.
            Assert.Equal("1e+005", Deformat("1e+005", "@E12..", out valid));
        }

        [Fact]
        public void DatePicturesFormat()
        {
            // Day 80000 is 9 January 2020.
            Assert.Equal("1/09/20", ClaString.Format(80000, "@D1"));
            // @D2 prints month/day/four-digit year; the day keeps two digits and the month does
            // not.
            Assert.Equal("1/09/2020", ClaString.Format(80000, "@D2"));
            // @D3 spells the month in capitals and puts a comma before the year.
            Assert.Equal("JAN 09,2020", ClaString.Format(80000, "@D3"));
            Assert.Equal("9/01/2020", ClaString.Format(80000, "@D6"));
            Assert.Equal("2020/01/09", ClaString.Format(80000, "@D10"));
            // Day 4 is the first day of the range, so it still prints as a date.
            Assert.Equal("1/01/1801", ClaString.Format(4, "@D2"));
            // Days before 1 January 1801 are outside the range and print as bare separators.
            Assert.Equal("  /  /  ", ClaString.Format(3, "@D2"));
        }

        [Fact]
        public void DatePicturesDeformat()
        {
            bool valid;
            Assert.Equal("80000", Deformat("1/09/2020", "@D2", out valid));
            // The two-digit year 20 is read as 2020 here, and a zero-padded month is accepted.
            Assert.Equal("80000", Deformat("01/09/20", "@D1", out valid));
            Assert.Equal("80000", Deformat("JAN  9,2020", "@D3", out valid));
            Assert.Equal("80000", Deformat("2020/01/09", "@D10", out valid));
        }

        [Fact]
        public void DateTextWithoutADateDeformatsToZero()
        {
            bool valid;
            // Empty text and text with no date both give the day number 0 rather than empty text.
            Assert.Equal("0", Deformat("", "@D2", out valid));
            Assert.Equal("0", Deformat("none", "@D6", out valid));
            Assert.Equal("0", Deformat("none", "@D3", out valid));
        }

        [Fact]
        public void DateEntriesAreReadInThePicturesFieldOrder()
        {
            bool valid;
            Assert.Equal("80000", Deformat("1/9/2020", "@D2", out valid, true));
            Assert.True(valid);
            // Six bare digits are split two by two in the picture's field order: 01 month, 09 day,
            // 20 year.
            Assert.Equal("80000", Deformat("010920", "@D2", out valid, true));
            // @D6 is day first, so 9.1.2020 is 9 January; '.' also works as a separator.
            Assert.Equal("80000", Deformat("9.1.2020", "@D6", out valid, true));
            Assert.Equal("80000", Deformat("jan 9 2020", "@D3", out valid, true));
            // A day-first picture also takes a month-name entry.
            Assert.Equal("80000", Deformat("9 JAN 2020", "@D6", out valid, true));
            // No month 13 and no 45th day: refused.
            Assert.Equal("", Deformat("13/45/2020", "@D2", out valid, true));
            Assert.False(valid);
            // February 2020 has 29 days, so day 30 is refused, not carried into March as
            // ClaDate.Date carries it.
            Assert.Equal("", Deformat("2/30/2020", "@D2", out valid, true));
            Assert.False(valid);
        }

        [Fact]
        public void CommaDecimalAndSpacedAmPmEntriesAreRead()
        {
            bool valid;
            // In entry mode the grave-accent picture reads '.' as grouping and ',' as the decimal
            // point.
            Assert.Equal("1234.56", Deformat("1.234,56", "@N12`2", out valid, true));
            Assert.True(valid);
            // 22:30 is 81000 seconds, 8100000 hundredths; time numbers start at 1 for midnight, so
            // 8100001.
            Assert.Equal("8100001", Deformat("10:30:00 PM", "@T4", out valid, true));
            Assert.True(valid);
        }

        [Fact]
        public void TimePicturesFormatAndDeformat()
        {
            // 360001 is 360000 hundredths after midnight, one hour; @T1 prints the hour without a
            // leading zero.
            Assert.Equal("1:00", ClaString.Format(360001, "@T1"));
            Assert.Equal("12:35:00", ClaString.Format(4530001, "@T4"));
            // 4530001 is 12:35, which is afternoon, so hour 12 is shown with PM.
            Assert.Equal("12:35PM", ClaString.Format(4530001, "@T3"));
            Assert.Equal("12:00AM", ClaString.Format(1, "@T3"));
            // The whole hour after midnight is 12 AM, not 0.
            Assert.Equal("12:30AM", ClaString.Format(180001, "@T3"));
            // 180501 is 180500 hundredths, 1805 seconds: 0:30:05, printed with seconds and AM.
            Assert.Equal("12:30:05AM", ClaString.Format(180501, "@T6"));
            bool valid;
            Assert.Equal("4530001", Deformat("12:35", "@T1", out valid));
            Assert.Equal("4530001", Deformat("12:35PM", "@T3", out valid));
            // 12 with AM maps back to hour 0: 1800 seconds, so 180001.
            Assert.Equal("180001", Deformat("12:30AM", "@T3", out valid));
            // PM adds twelve hours: 13:30 is 48600 seconds, so 4860001.
            Assert.Equal("4860001", Deformat("1:30PM", "@T3", out valid));
            // In entry mode four digits with no colon are read as hours then minutes, and
            // lower-case pm is accepted; 12 PM stays hour 12, so 45000 seconds gives 4500001.
            Assert.Equal("4500001", Deformat("1230pm", "@T4", out valid, true));
            // Nothing after the separator before the seconds: no seconds.
            Assert.Equal("4530001", Deformat("12:35:", "@T4", out valid));
            // Hour 25 is out of range: the result is -1 and the flag is false.
            Assert.Equal("-1", Deformat("25:00", "@T1", out valid));
            Assert.False(valid);
        }

        [Fact]
        public void CultureTimePictureShowsTheTimeOfTheValue()
        {
            // The culture belongs to the thread, which later tests may reuse, so it is saved here
            // and restored in finally.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // @T8 follows the current culture's long time pattern; the invariant one gives
                // two-digit hours, minutes and seconds.
                Assert.Equal("01:00:00", ClaString.Format(360001, "@T8"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void StringAndPatternPictures()
        {
            // @S5 left-aligns the number's text and pads it to five characters with spaces.
            Assert.Equal("12   ", ClaString.Format(12, "@S5"));
            bool valid;
            // Under a string picture Deformat keeps the leading number and drops the trailing kg.
            Assert.Equal("12.5", Deformat("12.5kg", "@S5", out valid));
            // Each # takes the next digit in order, and the '-' is copied as written.
            Assert.Equal("555-1234", ClaString.Format(5551234, "@P###-####P"));
            // A '<' place blanks only a leading zero; an inner zero is a digit.
            Assert.Equal("  105", ClaString.Format(105, "@P<<<<<P"));
            // Deformat removes the pattern's literal '-' and gives back the digits alone.
            Assert.Equal("5551234", Deformat("555-1234", "@P###-####P", out valid));
        }

        [Fact]
        public void BadPicturesGiveEmptyText()
        {
            // An unknown picture letter gives empty text, not an exception.
            Assert.Equal("", ClaString.Format(5, "@X9"));
            Assert.Equal("", ClaString.Format(5, "N10"));
            Assert.Equal("", ClaString.Format(5, "@N5.7"));
            bool valid;
            // A bad picture makes Deformat give empty text and set the flag to false.
            Assert.Equal("", Deformat("12", "@X9", out valid));
            Assert.False(valid);
            Assert.Equal("", Deformat("12", "@N(9.2", out valid));
            Assert.False(valid);
        }
    }
}
