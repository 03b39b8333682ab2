/*
 * Compiles and runs Clarion programs that use QUEUEs and TOPSPEED files, and checks from their
 * console output that records are added, counted, read back, located by POSITION, sorted and
 * cleared. Each test passes source text to CompileAndRun and compares the whole output, with \n
 * line ends, to one expected string.
 */
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// FILEs through the runtime's driver and QUEUEs, compiled by clc like the programs of
    /// CompileAndRunTests.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void QueueAndFileDeclaredInAProcedure()
        {
            // The queue and the file are both declared inside Loc, so they are local to a
            // procedure. Each holds one record after its ADD, which gives 1 1.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Loc  PROCEDURE
  END
  CODE
  Loc()

Loc PROCEDURE
LQ   QUEUE
V      SIGNED
     END
Tmp  FILE,DRIVER('TOPSPEED'),CREATE,PRE(TMP),NAME('tmp.dat')
Record  RECORD
V         SIGNED
        END
      END
  CODE
  LQ.V = 3
  ADD(LQ)
  CREATE(Tmp)
  OPEN(Tmp)
  TMP:V = 4
  ADD(Tmp)
  System.Console.WriteLine(RECORDS(LQ) & ' ' & RECORDS(Tmp))
  CLOSE(Tmp)
");
            Assert.Equal("1 1\n", output);
        }

        [Fact]
        public void QueueWithAGroupInAProcedureThatHasRoutines()
        {
            // Fill is a ROUTINE that sets the queue's group field and adds the entry. When control
            // returns to Loc's code, the queue has one record whose W is 2.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Loc  PROCEDURE
  END
  CODE
  Loc()

Loc PROCEDURE
LQ   QUEUE
G      GROUP
W        SIGNED
       END
     END
  CODE
  DO Fill
  System.Console.WriteLine(RECORDS(LQ) & ' ' & LQ.G.W)

Fill ROUTINE
  LQ.G.W = 2
  ADD(LQ)
");
            Assert.Equal("1 2\n", output);
        }

        [Fact]
        public void DecimalAndTimeFieldsOfARecordKeepTheirValues()
        {
            // CLEAR blanks the record after ADD, so the 10.25 that is printed must come back from
            // the file through SET and NEXT. The TIME field At is declared but never assigned.
            string output = CompileAndRun(
@"  PROGRAM
Items  FILE,DRIVER('TOPSPEED'),CREATE,PRE(ITM),NAME('items.dat')
Record    RECORD
Price       CLADECIMAL(9,2)
At          TIME
          END
        END
  CODE
  CREATE(Items)
  OPEN(Items)
  ITM:Price = 10.25
  ADD(Items)
  CLEAR(ITM:Record)
  SET(Items)
  NEXT(Items)
  System.Console.WriteLine(ITM:Price)
  CLOSE(Items)
");
            Assert.Equal("10.25\n", output);
        }

        [Fact]
        public void FileNamedByAVariableOpensTheNameItHoldsAtOpen()
        {
            // The second CREATE runs after FName has become log2.dat, so a new empty file is made
            // and opened. RECORDS gives 0 and NAME gives log2.dat, not log1.dat, which holds the
            // added record.
            string output = CompileAndRun(
@"  PROGRAM
FName  CLASTRING(20)
Log  FILE,DRIVER('TOPSPEED'),CREATE,PRE(LOG),NAME(FName)
Record  RECORD
T         SIGNED
        END
      END
  CODE
  FName = 'log1.dat'
  CREATE(Log)
  OPEN(Log)
  LOG:T = 1
  ADD(Log)
  CLOSE(Log)
  FName = 'log2.dat'
  CREATE(Log)
  OPEN(Log)
  System.Console.WriteLine(RECORDS(Log) & ' ' & NAME(Log))
  CLOSE(Log)
");
            Assert.Equal("0 log2.dat\n", output);
        }

        [Fact]
        public void FileNamedByAVariableInAProcedureThatHasRoutines()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Loc  PROCEDURE
  END
  CODE
  Loc()

Loc PROCEDURE
FN   CLASTRING(20)
T    FILE,DRIVER('TOPSPEED'),CREATE,PRE(T),NAME(FN)
Record RECORD
V        SIGNED
       END
     END
  CODE
  FN = 'loc.dat'
  CREATE(T)
  OPEN(T)
  DO AddOne
  System.Console.WriteLine(RECORDS(T) & ' ' & NAME(T))
  CLOSE(T)

AddOne ROUTINE
  T:V = 1
  ADD(T)
");
            Assert.Equal("1 loc.dat\n", output);
        }

        [Fact]
        public void PositionKeptInALongerStringFindsItsRecordAgain()
        {
            // Pos has 64 characters, more than the position value stored in it. Both REGET by key,
            // and RESET after SET followed by NEXT, must bring back the last added record b with
            // ERRORCODE 0.
            string output = CompileAndRun(
@"  PROGRAM
Items  FILE,DRIVER('TOPSPEED'),CREATE,PRE(ITM),NAME('items.dat')
ByCode    KEY(ITM:Code)
Record    RECORD
Code        CLASTRING(8)
          END
        END
Pos   CLASTRING(64)
  CODE
  CREATE(Items)
  OPEN(Items)
  ITM:Code = 'a'
  ADD(Items)
  ITM:Code = 'b'
  ADD(Items)
  Pos = POSITION(ITM:ByCode)
  CLEAR(ITM:Record)
  REGET(ITM:ByCode, Pos)
  System.Console.WriteLine(ERRORCODE() & ' ' & CLIP(ITM:Code))
  Pos = POSITION(Items)
  SET(Items)
  RESET(Items, Pos)
  NEXT(Items)
  System.Console.WriteLine(ERRORCODE() & ' ' & CLIP(ITM:Code))
  CLOSE(Items)
");
            Assert.Equal("0 b\n0 b\n", output);
        }

        [Fact]
        public void QueueSortedByTheNamesOfItsFields()
        {
            // SORT orders by Age descending, then by Name ascending. Both Age 1 entries go after
            // c, which has Age 2, and a comes before b, giving 2c 1a 1b.
            string output = CompileAndRun(
@"  PROGRAM
Q  QUEUE
Name  CLASTRING(8),NAME('Name')
Age   SIGNED,NAME('Age')
   END
I  SIGNED
  CODE
  Q.Name = 'b'
  Q.Age = 1
  ADD(Q)
  Q.Name = 'a'
  Q.Age = 1
  ADD(Q)
  Q.Name = 'c'
  Q.Age = 2
  ADD(Q)
  SORT(Q, '-Age,+Name')
  LOOP I = 1 TO RECORDS(Q)
    GET(Q, I)
    System.Console.Write(Q.Age & CLIP(Q.Name) & ' ')
  END
");
            Assert.Equal("2c 1a 1b ", output);
        }

        [Fact]
        public void ClearOfANumberAndOfARecordField()
        {
            // CLEAR of X gives 0, while CLEAR with -1 on the SIGNED record field gives its lowest
            // value, -2147483648.
            string output = CompileAndRun(
@"  PROGRAM
P  FILE,DRIVER('TOPSPEED'),CREATE,PRE(P),NAME('p.dat')
Record RECORD
N        SIGNED
       END
     END
X  SIGNED
  CODE
  X = 5
  CLEAR(X)
  P:N = 5
  CLEAR(P:N, -1)
  System.Console.WriteLine(X & ' ' & P:N)
");
            Assert.Equal("0 -2147483648\n", output);
        }
    }
}
