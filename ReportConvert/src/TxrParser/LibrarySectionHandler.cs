/*
 * Parses the body of a LIBRARY section. Each pass of the loop reads one line that starts with
 * DESCRIPTION, ENDUSER, OPTION or VERSION, written either as a label or as an identifier, and
 * stores its parenthesised value in a local. Blank lines are skipped, and the loop stops at the
 * first token that fits none of these. The collected values are then passed to the listener in a
 * single call.
 */
using System;

namespace ReportConvert.TxrParser
{
public class LibrarySectionHandler : SectionHandlerBase
{
    public override void Parse(LexAnalyzer analyzer, IParseListener listener)
    {
        // Any keyword that never appears leaves its value null. If a keyword appears twice, the
        // later line overwrites the earlier value.
        string desc = null;
        string endUser = null;
        string endUserCopyright = null;
        int? options = null;
        int? version = null;
        
        while (true)
        {
            if (analyzer.MatchLabelToken(StandardTokenId.TK_DESCRIPTION) || analyzer.MatchIdentToken(StandardTokenId.TK_DESCRIPTION))
            {
                analyzer.AssertToken(Tokens.OpenRnd);
                analyzer.AssertToken(Tokens.String);
                desc = analyzer.LastMatchedToken.Text;
                analyzer.AssertToken(Tokens.CloseRnd);
                analyzer.AssertToken(Tokens.EndOfLine);
            }
            else if (analyzer.MatchLabelToken(StandardTokenId.TK_ENDUSER) || analyzer.MatchIdentToken(StandardTokenId.TK_ENDUSER))
            {
                analyzer.AssertToken(Tokens.OpenRnd);
                analyzer.AssertToken(Tokens.String);
                endUser = analyzer.LastMatchedToken.Text;
                if (analyzer.MatchToken(Tokens.Comma))
                {
                    if (analyzer.MatchToken(Tokens.String))
                        endUserCopyright = analyzer.LastMatchedToken.Text;
                }

                analyzer.AssertToken(Tokens.CloseRnd);
                analyzer.AssertToken(Tokens.EndOfLine);
            }
            else if (analyzer.MatchLabelToken(StandardTokenId.TK_OPTION) || analyzer.MatchIdentToken(StandardTokenId.TK_OPTION))
            {
                analyzer.AssertToken(Tokens.OpenRnd);
                analyzer.AssertToken(Tokens.LongNumber);
                // OPTION and VERSION only accept a LongNumber token inside the parentheses, read
                // through IntValue.
                options = analyzer.LastMatchedToken.IntValue;
                analyzer.AssertToken(Tokens.CloseRnd);
                analyzer.AssertToken(Tokens.EndOfLine);
            }
            else if (analyzer.MatchLabelToken(StandardTokenId.TK_VERSION)  || analyzer.MatchIdentToken(StandardTokenId.TK_VERSION))
            {
                analyzer.AssertToken(Tokens.OpenRnd);
                analyzer.AssertToken(Tokens.LongNumber);
                version = analyzer.LastMatchedToken.IntValue;
                analyzer.AssertToken(Tokens.CloseRnd);
                analyzer.AssertToken(Tokens.EndOfLine);
            }
            else if (analyzer.MatchToken(Tokens.EndOfLine))
            {}
            else
                break;
        }
        
        // This call is made even when no keyword line matched, in which case every argument is
        // null. Version comes first here, unlike the order the locals are declared in.
        listener.OnLibraryHeaderParsed(version, endUser, endUserCopyright, options, desc);
    }
    
    public override string SectionName 
    {
        get {return "LIBRARY";}
    }
}
}
