/*
 * Exercises the runtime's value types. ClaDecimal is checked for storage at declared digits and
 * places, exact arithmetic and text parsing; ClaString for kind names, strings laid over raw
 * memory and their slices; ClaDate and ClaTime for day and time numbers and their DateTime
 * conversions. A ClaDecimal made with digits and places rounds and clamps each value it is
 * assigned, while one built from a value keeps whatever that value holds. One test maps a libc
 * memory block so a string can sit at a 32-bit address. Two tests change the runtime's today and
 * clock values and set them back in finally.
 */
using System;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using Clarion;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Classes.Tests
{
    // DECIMAL arithmetic and storing at the declared places; DATE and TIME numbers.
    public class ClaDecimalTests
    {
        [Fact]
        public void AssignRoundsToTheDeclaredPlaces()
        {
            // Seven digits and two places: each Assign rounds to hundredths with halves away from
            // zero, so 1.005 becomes 1.01 and -2.345 becomes -2.35.
            ClaDecimal d = new ClaDecimal(7, 2);
            d.Assign(new ClaDecimal(1.005));
            Assert.Equal("1.01", d.ToString());
            d.Assign(ClaDecimal.Parse("-2.345"));
            Assert.Equal(-2.35m, (decimal)d);
            d.Assign(new ClaDecimal(-1, -1, 12.5m));
            // Held at two places, so the record layer sees the digits 1250 at scale 2.
            SqlDecimal sd = d;
            Assert.Equal(2, (int)sd.Scale);
            // Data[0] is the low 32 bits of SqlDecimal's unscaled integer, which is 1250 for
            // 12.50.
            Assert.Equal(1250, sd.Data[0]);
        }

        [Fact]
        public void AssignBeyondTheDigitsKeepsTheLargestValue()
        {
            // Five digits with two places hold at most 999.99, stored in the Packed kind.
            ClaDecimal d = new ClaDecimal(5, 2, ClaDecimal.EDecimalKind.Packed);
            // 123456 does not fit, so the result is the largest value the digits allow, not the
            // digits cut short.
            d.Assign(new ClaDecimal(123456));
            Assert.Equal(999.99m, (decimal)d);
            // The smallest SqlDecimal clamps the other way, to -999.99.
            d.Assign(new ClaDecimal(-1, -1, SqlDecimal.MinValue));
            Assert.Equal(-999.99m, (decimal)d);
            // Assign changes the value only; the kind set at construction stays.
            Assert.Equal(ClaDecimal.EDecimalKind.Packed, d.Kind);
        }

        [Fact]
        public void ArithmeticIsExact()
        {
            ClaDecimal tenth = ClaDecimal.Parse("0.1");
            // 0.1 + 0.2 equals 0.3 exactly, which doubles would not give.
            Assert.True(tenth + ClaDecimal.Parse("0.2") == ClaDecimal.Parse("0.3"));
            Assert.Equal(3.75m, (decimal)(ClaDecimal.Parse("1.25") * 3));
            // A long on the left still yields a ClaDecimal: 0 - 5 is -5.
            Assert.Equal(-5m, (decimal)(0L - new ClaDecimal(5)));
            Assert.Equal(1m, (decimal)(new ClaDecimal(10) % 3));
            ClaDecimal third = new ClaDecimal(9, 4);
            // 10 / 3 has more than four places; storing it in the 9,4 decimal rounds it to 3.3333.
            third.Assign(new ClaDecimal(10) / new ClaDecimal(3));
            Assert.Equal("3.3333", third.ToString());
            Assert.True(new ClaDecimal(2) < new ClaDecimal(-1, -1, 2.01m));
            // Dividing by a zero ClaDecimal throws instead of giving an infinity.
            Assert.Throws<DivideByZeroException>(() => new ClaDecimal(1) / new ClaDecimal(0));
        }

        [Fact]
        public void PowerAndFix()
        {
            Assert.Equal(1024m, (decimal)ClaDecimal.Power(new ClaDecimal(2), 10));
            Assert.Equal(1.21m, (decimal)ClaDecimal.Power(ClaDecimal.Parse("1.1"), 2));
            // A negative power divides: 2 to the -2 is 1/4.
            Assert.Equal(0.25m, (decimal)ClaDecimal.Power(2m, -2));
            // Fix cuts the fraction toward zero, so -3.7 gives -3, not -4.
            Assert.Equal(-3m, (decimal)ClaDecimal.Fix(ClaDecimal.Parse("-3.7")));
        }

        [Fact]
        public void TextToNumberReadsTheLeadingNumber()
        {
            // Parse skips leading spaces, reads sign, digits, fraction and exponent, and stops at
            // the first character that does not fit: -12.5 × 10² is -1250.
            Assert.Equal(-1250m, (decimal)ClaDecimal.Parse("  -12.5e2kg"));
            // Text with no leading number gives 0, not an exception.
            Assert.Equal(0m, (decimal)ClaDecimal.Parse("abc"));
            Assert.Equal(0.015m, (decimal)ClaString.CastStringToClaDecimal("1.5E-2", ClaDecimal.EDecimalKind.Normal));
            Assert.Equal(1500m, ClaString.CastStringToDecimal("1.5e3"));
            Assert.Equal(1500.0, ClaString.CastStringToReal("+1.5E+3"));
            // Literals as the compiler reads them: bad text and too many digits throw.
            Assert.Equal(12.5m, (decimal)new ClaDecimal(-1, -1, "12.50"));
            // Unlike Parse, the text constructor throws on trailing characters.
            Assert.Throws<FormatException>(() => new ClaDecimal(-1, -1, "12x"));
            Assert.Throws<OverflowException>(() => new ClaDecimal(-1, -1, new string('9', 31)));
        }
    }

    public class EnumNameTests
    {
        // Callers turn a string's kind into a type name with ToString, so each kind must show
        // its own name, not one of its other names.
        [Fact]
        public void StringKindsShowTheirTypeNames()
        {
            Assert.Equal("CLASTRING", ClaString.EStringKind.Normal.ToString());
            Assert.Equal("ASTRING", ClaString.EStringKind.Any.ToString());
            Assert.Equal("CSTRING", ClaString.EStringKind.C.ToString());
            Assert.Equal("PSTRING", ClaString.EStringKind.Pascal.ToString());
        }

        /// <summary>
        /// mmap and munmap come from the C library, so this test runs only where libc loads.
        /// </summary>
        [DllImport("libc")]
        private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

        [DllImport("libc")]
        private static extern int munmap(IntPtr addr, UIntPtr length);

        [Fact]
        public void SliceOfAStringOverMemoryKeepsItsText()
        {
            // A block below 4 GB, as a string laid over memory takes a 32-bit address.
            IntPtr p = mmap(new IntPtr(0x10000000), new UIntPtr(4096), 3, 0x22, -1, IntPtr.Zero);
            // The address given to mmap is only a hint; this check fails the test if the call
            // failed or the block lies above 4 GB.
            Assert.InRange(p.ToInt64(), 1, uint.MaxValue);
            try
            {
                uint adr = (uint)p.ToInt64();
                // The address goes in by ref, and the 10-character string is laid over the mapped
                // bytes.
                ClaString s = new ClaString(ref adr, 10, ClaString.EStringKind.CLASTRING);
                s.AssignString("abcdefghij");
                // Slice positions are 0-based with the end left out: 2 to 5 covers c, d and e.
                ClaString r = s.GetReferenceToSlice(2, 5);
                Assert.Equal("cde", r.ToString());
                Assert.Equal("abcdefghij", s.ToString());
                // The slice writes through into s; XY is padded with a space to the slice's three
                // characters.
                r.AssignString("XY");
                Assert.Equal("abXY fghij", s.ToString());
                Assert.Equal("bXY", s.GetSlice(1, 4).ToString());
            }
            finally
            {
                // The block is unmapped even when an assertion fails.
                munmap(p, new UIntPtr(4096));
            }
        }

        [Fact]
        public void ByteStringCopyAndLongerPascalStringKeepTheirText()
        {
            ClaString b = new ClaString(5, true);
            b.AssignString("abc");
            // After abc the two unused places hold spaces, and Clone keeps them.
            Assert.Equal("abc  ", ((ClaString)b.Clone()).ToString());

            ClaString p = new ClaString("ab", ClaString.EStringKind.PSTRING);
            // Lengthening a PSTRING pads its text with spaces to the new length.
            p.Length = 5;
            Assert.Equal(5, p.Length);
            Assert.Equal("ab   ", p.ToString());
        }
    }

    public class ClaDateTimeTests
    {
        [Fact]
        public void DateNumbersRoundTripWithDateTime()
        {
            Assert.Equal(new DateTime(1801, 1, 1), (DateTime)new ClaDate(4));
            // The time of day is dropped; only the date decides the day number.
            Assert.Equal(80000, (int)(ClaDate)new DateTime(2020, 1, 9, 17, 30, 0));
            Assert.Equal(new DateTime(9999, 12, 31), (DateTime)ClaDate.MaxValue);
            Assert.Equal(2020, ClaDate.Year(80000));
            Assert.Equal(1, ClaDate.Month(80000));
            Assert.Equal(9, ClaDate.Day(80000));
            // Day 3 is before the range, so Year gives 0 instead of throwing.
            Assert.Equal(0, ClaDate.Year(3));
            // Day 0 has no date, so the cast to DateTime throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => (DateTime)new ClaDate(0));
        }

        [Fact]
        public void StringDayNumberConvertsToDateTime()
        {
            ClaString s = new ClaString("80000");
            // A ClaString holding a day number converts to a DateTime through IConvertible,
            // directly and through Convert.ChangeType.
            Assert.Equal(new DateTime(2020, 1, 9), ((IConvertible)s).ToDateTime(null));
            Assert.Equal(new DateTime(2020, 1, 9), Convert.ChangeType(s, typeof(DateTime)));
        }

        [Fact]
        public void DateOfMonthDayYearCarriesOver()
        {
            Assert.Equal(80000, ClaDate.Date(1, 9, 2020));
            // February 2023 has 28 days, so day 30 runs two days into March.
            Assert.Equal((int)(ClaDate)new DateTime(2023, 3, 2), ClaDate.Date(2, 30, 2023));
            // Day 0 is the day before the 1st: the last day of February, the 29th in leap year
            // 2024.
            Assert.Equal((int)(ClaDate)new DateTime(2024, 2, 29), ClaDate.Date(3, 0, 2024));
            Assert.Equal((int)(ClaDate)new DateTime(2021, 1, 1), ClaDate.Date(13, 1, 2020));
            // A year before 1801 gives day number 0.
            Assert.Equal(0, ClaDate.Date(1, 1, 1700));
        }

        [Fact]
        public void TodayFollowsSetToday()
        {
            // The value read here is restored in finally, so SetToday's override does not outlast
            // the test.
            int today = ClaDate.Today();
            Assert.Equal((int)(ClaDate)DateTime.Now, today);
            ClaDate.SetToday(80000);
            try
            {
                Assert.Equal(80000, ClaDate.Today());
            }
            finally
            {
                ClaDate.SetToday(today);
            }
            // 80030 is 30 days after 80000, so Age counts in days.
            Assert.Equal("30 DAYS", ClaDate.Age(80000, 80030));
            // 9 January to 31 December 2020 is eleven whole months, so Age counts in months.
            Assert.Equal("11 MOS", ClaDate.Age(80000, ClaDate.Date(12, 31, 2020)));
            Assert.Equal("25 YRS", ClaDate.Age(ClaDate.Date(1, 9, 1995), 80000));
        }

        [Fact]
        public void TimeNumbersRoundTripWithDateTime()
        {
            DateTime dt = new DateTime(2020, 1, 9, 10, 30, 15, 250);
            ClaTime t = (ClaTime)dt;
            // 10:30:15.25 is 37815 seconds and 25 hundredths, 3781525, plus 1: 3781526.
            Assert.Equal(3781526, (int)t);
            Assert.Equal(dt.TimeOfDay, ((DateTime)t).TimeOfDay);
            // 1 is midnight itself, so the time of day is zero.
            Assert.Equal(TimeSpan.Zero, ((DateTime)new ClaTime(1)).TimeOfDay);
            int h = 0, m = 0, s = 0, c = 0;
            // GetTime takes the count from midnight, so 1 is taken off first and 3781525 splits
            // into 10, 30, 15 and 25.
            ClaTime.GetTime(t.GetDataAsInt() - 1, ref h, ref m, ref s, ref c);
            Assert.Equal(new[] { 10, 30, 15, 25 }, new[] { h, m, s, c });
        }

        [Fact]
        public void ClockFollowsSetClock()
        {
            ClaTime.SetClock(360001);
            try
            {
                int clock = ClaTime.Clock();
                // Clock runs on from the value set; the 500-hundredth window allows five seconds
                // for the call.
                Assert.InRange(clock, 360001, 360001 + 500);
            }
            finally
            {
                // Setting the clock back to the current time lets later tests read the real time.
                ClaTime.SetClock((int)(ClaTime)DateTime.Now);
            }
        }
    }
}
