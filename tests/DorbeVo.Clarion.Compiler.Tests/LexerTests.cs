/*
 * Checks the tokens the Clarion lexer makes from short source strings: their kind, text, number
 * and line, string escapes and equate replacement. The assembly attribute below turns off parallel
 * runs for every test class in this assembly.
 */
using System.Collections;
using System.Collections.Generic;
using ClarionCompiler;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeVo.Clarion.Compiler.Tests
{
    public class LexerTests
    {
        /// <summary>
        /// Lex collects tokens until EOF. The 100-token cap ends the loop even if the lexer never
        /// reaches EOF.
        /// </summary>
        internal static List<CTokenInfo> Lex(string src, Hashtable equates)
        {
            CLexAnalyzer lex = new CLexAnalyzer("test.cln", src, null, null, null, null, null, false, false, false, false, null);
            Assert.True(lex.OpenFile());
            lex.Initialize(1, 0, equates, new Hashtable());
            List<CTokenInfo> res = new List<CTokenInfo>();
            CTokenInfo t;
            do
            {
                t = new CTokenInfo(lex.GetToken());
                res.Add(t);
            } while (t.Kind != LexemEnum.EOF && res.Count < 100);
            return res;
        }

        /// <summary>
        /// Joins the token kind names with spaces, so a whole stream can be compared as one string.
        /// </summary>
        internal static string Kinds(IEnumerable<CTokenInfo> tokens)
        {
            List<string> s = new List<string>();
            foreach (CTokenInfo t in tokens) s.Add(t.Kind.ToString());
            return string.Join(" ", s);
        }

        [Fact]
        public void DeclarationAndAssignmentGiveTheirTokens()
        {
            List<CTokenInfo> t = Lex("Total  LONG(5)\r\n  Total = 'a' & 12 + 1.5\r\n", null);
            Assert.Equal("LABEL ID LPAR INT RPAR LINEBREAK ID EQ STR CAT INT PLUS DECIMAL LINEBREAK LINEBREAK EOF", Kinds(t));
            Assert.Equal("Total", t[0].ID.Name);
            Assert.Equal(5, t[3].IntData);
            Assert.Equal(2, t[6].Line);
        }

        [Fact]
        public void LinesEndedByLineFeedOnlyAreReadLikeCarriageReturnLineFeed()
        {
            List<CTokenInfo> t = Lex("Total  LONG ! count\n\n  Total = 1\n", null);
            Assert.Equal("LABEL ID COMMENT LINEBREAK LINEBREAK ID EQ INT LINEBREAK LINEBREAK EOF", Kinds(t));
            Assert.Equal(3, t[5].Line);
        }

        [Fact]
        public void StructureWordIsKeptAfterALabelAndIsAnIdentifierInAnExpression()
        {
            // WINDOW after a label stays a WINDOW token, while Window after = is an ID.
            List<CTokenInfo> t = Lex("MyWin  WINDOW\r\n  x = Window\r\n", null);
            Assert.Equal("LABEL WINDOW LINEBREAK ID EQ ID", Kinds(t.GetRange(0, 6)));
        }

        [Fact]
        public void StringEscapesAreExpanded()
        {
            // <65> becomes A, {{ becomes a literal {, and a doubled quote inside the string
            // becomes one quote. Without the doubled brace, b{3} gives bbb.
            List<CTokenInfo> t = Lex("  s = '<65>b{{3}c'''\r\n", null);
            Assert.Equal(LexemEnum.STR, t[2].Kind);
            Assert.Equal("Ab{3}c'", t[2].StrData);
            Assert.Equal("Abbbc", Lex("  s = '<65>b{3}c'\r\n", null)[2].StrData);
        }

        [Fact]
        public void RepeatCountOfZeroAddsNoCopies()
        {
            // A repeat count of zero inside the angle brackets leaves the single A with no copies,
            // giving Ab.
            Assert.Equal("Ab", Lex("  s = '<65{0}>b'\r\n", null)[2].StrData);
            Assert.Equal("\r", Lex("  s = @LF0\r\n", null)[2].StrData);
        }

        [Fact]
        public void EquateThatNamesAnIdentifierIsReplacedOutsideColumnOne()
        {
            Hashtable equates = new Hashtable();
            // The equate maps MYALIAS to the identifier Target. MyAlias at column one stays a
            // LABEL under its own name, while the MyAlias after = is replaced by Target.
            equates["MYALIAS"] = new CEquateInfo(LexemEnum.ID, null, "Target", "Target");
            List<CTokenInfo> t = Lex("MyAlias  x = MyAlias\r\n", equates);
            Assert.Equal("MyAlias", t[0].ID.Name);
            Assert.Equal(LexemEnum.ID, t[3].Kind);
            Assert.Equal("Target", t[3].ID.Name);
        }
    }
}
