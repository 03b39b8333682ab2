/*
 * Drives the runtime's decimal stack and its value wrappers (the Ufo types) directly over raw
 * memory. The tests push and pop packed DECIMAL and PDECIMAL bytes, do arithmetic on stacked
 * decimals, and read bound or unbound fields as REAL or LONG. Memory comes from stackalloc or
 * fixed, so it lives as long as each wrapper uses it, and the wrappers are released with delete.
 */
using Clarion;
using Clarion.Driver;
using Clarion.RefWraps;
using Xunit;

namespace DorbeVo.Clarion.FileIO.Tests
{
    // The decimal stack of the value layer in Clarion.Driver/src/Driver: DECIMAL and PDECIMAL fields pushed,
    // worked on and popped back into their packed bytes.
    public unsafe class DecimalStackTests
    {
        /// <summary>
        /// Upper-case hex with two digits per byte, so bytes 0x01 0x23 0x45 read as "012345".
        /// </summary>
        static string Hex(byte* b, int n)
        {
            string s = "";
            for (int i = 0; i < n; i++)
                s += b[i].ToString("X2");
            return s;
        }

        [Fact]
        public void PackedDigitsComeBackWhole()
        {
            // DECIMAL(5,2) 123.45: the sign nibble, then the digits two to a byte
            byte* src = stackalloc byte[3];
            src[0] = 0x01; src[1] = 0x23; src[2] = 0x45;
            byte* dst = stackalloc byte[3];
            // Length 3 and 2 places are used on both sides, so the digits come back in the same
            // layout.
            Cla.DPushDec(src, 3, 2);
            Cla.DPopDec(dst, 3, 2);
            Assert.Equal("012345", Hex(dst, 3));
            // PDECIMAL(5,2): the digits first, the sign nibble last
            Cla.DPushDec(src, 3, 2);
            Cla.DPopPdec(dst, 3, 2);
            Assert.Equal("12345F", Hex(dst, 3));
        }

        [Fact]
        public void SubtractFromZeroAndNegativePower()
        {
            DECIMALSTACK* ds = DECIMALSTACK.CURRENT();
            STACKEDDECIMAL* a = ds->push();
            a->__Assign(0);
            STACKEDDECIMAL* b = ds->push();
            b->__Assign(1234);
            // a becomes 0 - 1234 = -1234. Popping b first leaves a on top of the stack for
            // DPopReal.
            a->__Subtract(ref *b);
            ds->pop();
            Assert.Equal(-1234.0, Cla.DPopReal());
            a = ds->push();
            a->__Assign(4);
            // 4 to the power -2 is 1/16 = 0.0625.
            a->__XOR(-2);
            Assert.Equal(0.0625, Cla.DPopReal());
        }

        [Fact]
        public void BoundDecimalWithEvenDigitsIsPushed()
        {
            byte* m = stackalloc byte[3];
            // Four digits with two places is an even digit count. The value is bound as the
            // field's value, and the three bytes of m are the field's storage.
            Clarion_ClaDecimalRefVar d = new Clarion_ClaDecimalRefVar(new ClaDecimal(4, 2, 12.34m));
            Ufo* u = (Ufo*)DecimalUfo.@new((sbyte*)m, 3, 2, 0, d);
            u->DPush();
            Assert.Equal(12.34, Cla.DPopReal());
            u->delete();
        }

        [Fact]
        public void UlongAboveTheLongRangeReadsAsReal()
        {
            uint* m = stackalloc uint[1];
            *m = 3000000000;
            UlongUfo* u = UlongUfo.@new((sbyte*)m, 0);
            Assert.Equal(3000000000.0, u->Real());
            u->delete();
            u = UlongUfo.@new((sbyte*)m, 0, new System_UInt64RefVar(3000000000));
            Assert.Equal(3000000000.0, u->Real());
            // As a LONG the value wraps: 3000000000 - 4294967296 = -1294967296.
            Assert.Equal(-1294967296, u->Long());
            u->delete();
        }

        [Fact]
        public void BStringPopTakesTheStackedString()
        {
            Ufo* u = (Ufo*)BStringUfo.@new(null, 1);
            Cla.PushCString("abc");
            u->Pop();
            // The field's address holds a pointer to the string buffer, whose length BStringLen
            // reads. Clear(0) sets that pointer back to null.
            ushort* b = *(ushort**)((BStringUfo*)u)->address;
            Assert.Equal("abc", new string((char*)b, 0, (int)Cla.BStringLen(b)));
            u->Clear(0);
            Assert.True(*(ushort**)((BStringUfo*)u)->address == null);
            u->Free();
            u->delete();
        }

        [Fact]
        public void RealWithAPictureStoresItsText()
        {
            byte* m = stackalloc byte[6];
            // The picture is passed as a NUL-terminated byte string, and fixed keeps it pinned for
            // the wrapper's whole life.
            fixed (byte* p = System.Text.Encoding.ASCII.GetBytes("@n6.1\0"))
            {
                PicDesc pic = new PicDesc();
                pic.h.width = 6;
                pic.h.dtype = PicDesc.PICREAL;
                pic.picture = (sbyte*)p;
                PictureUfoR* u = PictureUfoR.@new((sbyte*)m, pic, 0);
                u->Assign(12.5);
                // 12.5 formatted with @n6.1 is right-justified in the 6 bytes.
                Assert.Equal("  12.5", new string((sbyte*)m, 0, 6));
                Assert.Equal(12.5, u->Real());
                u->Free();
                u->delete();
            }
        }
    }
}
