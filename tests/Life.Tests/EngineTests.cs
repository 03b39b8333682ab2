/*
 * Checks the Life Engine: stepping known patterns, wrap-around at the edges, age and trail
 * counters, random fill, shifting, and editing a selection. With builds an engine from a flat list
 * of x,y pairs and sets each listed cell to 1. Cells renders the live cells as "(x,y)" with y in
 * the outer loop, so every expected string lists rows top first and cells left to right. The
 * assembly attribute runs every test of this assembly one at a time.
 */
using System.Drawing;
using Life;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Life.Tests
{
    public class EngineTests
    {
        static Engine With(int w, int h, params int[] xy)
        {
            var e = new Engine(w, h);
            // Reads the arguments two at a time as x then y; for example, 1,2,2,2,3,2 sets (1,2),
            // (2,2) and (3,2).
            for (int i = 0; i < xy.Length; i += 2)
                e.SetCell(xy[i], xy[i + 1], 1);
            return e;
        }

        static string Cells(Engine e)
        {
            var s = "";
            for (int y = 0; y < e.Height; y++)
                for (int x = 0; x < e.Width; x++)
                    if (e.GetCell(x, y) != 0) s += "(" + x + "," + y + ")";
            return s;
        }

        [Fact]
        public void BlinkerOscillatesAndBlockStays()
        {
            // The blinker is three cells in row 2 centred on (2,2). The block is the 2x2 square
            // covering x 2..3 and y 2..3.
            var blinker = With(6, 6, 1, 2, 2, 2, 3, 2);
            var block = With(6, 6, 2, 2, 3, 2, 2, 3, 3, 3);
            blinker.Step();
            block.Step();
            Assert.Equal("(2,1)(2,2)(2,3)", Cells(blinker));
            Assert.Equal("(2,2)(3,2)(2,3)(3,3)", Cells(block));
            blinker.Step();
            block.Step();
            Assert.Equal("(1,2)(2,2)(3,2)", Cells(blinker));
            Assert.Equal("(2,2)(3,2)(2,3)(3,3)", Cells(block));
            // Generation counts the Step calls: two here.
            Assert.Equal(2, blinker.Generation);
        }

        [Fact]
        public void FieldWrapsAtItsEdges()
        {
            // a blinker lying across the right edge keeps oscillating
            var e = With(6, 6, 5, 2, 0, 2, 1, 2);
            // The cells (5,2), (0,2) and (1,2) are three in a row only through the wrap, centred
            // on (0,2). One step stands them vertically in column 0, rows 1 to 3.
            e.Step();
            Assert.Equal("(0,1)(0,2)(0,3)", Cells(e));
        }

        [Fact]
        public void OldCellsAndTrails()
        {
            var e = With(6, 6, 2, 2, 3, 2, 2, 3, 3, 3, 0, 5);
            // After OldAge steps, the block's cells have lived that many generations, and IsOld
            // reports 1.
            for (int i = 0; i < e.OldAge; i++) e.Step();
            Assert.Equal(1, e.IsOld(2, 2));
            // the lone cell died in the first step: its trail is gone by now, a fresh death leaves one
            Assert.Equal(0, e.GetTrail(0, 5));
            e.SetCell(5, 0, 1);
            e.Step();
            // The lone cell at (5,0) dies in this step. Its trail starts at BlurLength and then
            // falls by one per step.
            Assert.Equal(e.BlurLength, e.GetTrail(5, 0));
            e.Step();
            Assert.Equal(e.BlurLength - 1, e.GetTrail(5, 0));
        }

        [Fact]
        public void RandomFillKeepsTheDensityAndTheArea()
        {
            var e = new Engine(100, 100);
            // 70 percent of 10,000 cells is 7000; the range allows for randomness.
            e.RandomFill(70);
            Assert.InRange(e.CountAlive(), 6500, 7500);
            e.Clear();
            // The rectangle covers x 10..14 and y 10..13: 5 × 4 = 20 cells, all filled at 100
            // percent. (14,13) is its last cell, and (15,13) lies just outside.
            e.RandomFill(100, new Rectangle(10, 10, 5, 4));
            Assert.Equal(20, e.CountAlive());
            Assert.Equal(1, e.GetCell(14, 13));
            Assert.Equal(0, e.GetCell(15, 13));
        }

        [Fact]
        public void MoveShiftsThePatternAndWraps()
        {
            var e = With(6, 6, 0, 1, 0, 2, 1, 2);
            e.Move(MovePath.Right);
            Assert.Equal("(1,1)(1,2)(2,2)", Cells(e));
            // Trace: two moves up take (1,1), (1,2), (2,2) to y−2. (1,1) wraps from −1 to 5,
            // giving (1,0), (2,0), (1,5). Two moves left and one down then give (5,0), (0,1),
            // (5,1).
            e.Move(MovePath.Top);
            e.Move(MovePath.Top);
            Assert.Equal("(1,0)(2,0)(1,5)", Cells(e));
            e.Move(MovePath.Left);
            e.Move(MovePath.Left);
            e.Move(MovePath.Bottom);
            Assert.Equal("(5,0)(0,1)(5,1)", Cells(e));
        }

        [Fact]
        public void CutCopyAndClearOfASelection()
        {
            var e = With(8, 8, 1, 1, 2, 1, 2, 2, 6, 6);
            var area = new Rectangle(1, 1, 2, 2);

            e.EditSelected(area, SelectedMode.Copy);
            Assert.Equal(4, e.CountAlive());
            // Copy leaves the count at 4. The paste puts the copied area's top-left corner (1,1)
            // at (4,4), so (2,2) lands on (5,5).
            e.Paste(4, 4);
            Assert.Equal("(1,1)(2,1)(2,2)(4,4)(5,4)(5,5)(6,6)", Cells(e));

            e.EditSelected(new Rectangle(4, 4, 3, 3), SelectedMode.Cut);
            Assert.Equal("(1,1)(2,1)(2,2)", Cells(e));
            // The cut took x and y 4..6, which holds the pasted trio and (6,6). Pasting at (0,5)
            // shifts them by (−4,+1), so (6,6) becomes (2,7).
            e.Paste(0, 5);
            Assert.Equal("(1,1)(2,1)(2,2)(0,5)(1,5)(1,6)(2,7)", Cells(e));

            e.EditSelected(area, SelectedMode.Clear);
            Assert.Equal("(0,5)(1,5)(1,6)(2,7)", Cells(e));
            // Clear leaves what was cut for the next paste
            e.Paste(5, 0);
            // The four cut cells land at (5,0), (6,0), (6,1) and (7,2), all inside the 8×8 field:
            // 4 + 4 = 8.
            Assert.Equal(8, e.CountAlive());
        }
    }
}
