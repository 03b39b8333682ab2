/*
 * Serves as the base for section handlers, where each subclass supplies Parse and SectionName, and
 * provides helpers that read the parenthesised parameters after a keyword. The single-value
 * helpers return null when there is no opening parenthesis or when the parentheses hold some other
 * token type. Once the opening parenthesis is matched, they all require the closing one.
 * ParseAttribParams gathers a comma-separated list with null placeholders for empty slots.
 * ParseAT, ParseMargins, ParsePaper, ParseFONT and ParseUSE map positions in that list onto fields
 * and leave missing or mistyped positions unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportConvert.TxrParser
{
public abstract class SectionHandlerBase
{
    public abstract void Parse(LexAnalyzer analyzer, IParseListener listener);
    public abstract string SectionName {get;}
    
    /// <summary>
    /// Examples: "(5)" gives 5, while "()" gives null; a string such as "(\"a\")" fails the number
    /// match, so it reaches AssertToken(CloseRnd) with the string still unread.
    /// </summary>
    protected int? ParseNumberParam(LexAnalyzer analyzer)
    {
        int? res = null;
        if (analyzer.MatchToken(Tokens.OpenRnd))
        {
            if (analyzer.MatchToken(Tokens.LongNumber))
                res = analyzer.LastMatchedToken.IntValue;
            
            analyzer.AssertToken(Tokens.CloseRnd);
        }
        return res;
   }
 
   protected string ParseStringParam(LexAnalyzer analyzer)
    {
        string res = null;
        if (analyzer.MatchToken(Tokens.OpenRnd))
        {
            if (analyzer.MatchToken(Tokens.String))
                res = analyzer.LastMatchedToken.Text;

            analyzer.AssertToken(Tokens.CloseRnd);
        }

        return res;
   }

   protected string ParsePictureParam(LexAnalyzer analyzer)
   {
       string res = null;
       if (analyzer.MatchToken(Tokens.OpenRnd))
       {
           if (analyzer.MatchToken(Tokens.Picture))
               res = analyzer.LastMatchedToken.Text;

           analyzer.AssertToken(Tokens.CloseRnd);
       }

       return res;
   }
   
   protected string ParseIdentParam(LexAnalyzer analyzer)
    {
        string res = null;
        if (analyzer.MatchToken(Tokens.OpenRnd))
        {
            if (analyzer.MatchToken(Tokens.Ident))
                res = analyzer.LastMatchedToken.Text;

            analyzer.AssertToken(Tokens.CloseRnd);
        }

        return res;
   }
   
   /// <summary>
   /// Positions map to left, top, width, height. For "(10,,30)" the list is [10, null, 30], so left
   /// is 10, width is 30, and top and height stay null.
   /// </summary>
   protected AT ParseAT(LexAnalyzer analyzer)
   {
       // Without parentheses, toks is null and an AT with no values set is returned, never null.
       AT res = new AT();
       IList<Token> toks = ParseAttribParams(analyzer);
       if (toks != null)
       {
           try 
           {
               int?[] values = new int?[] {null, null, null, null};
               foreach (int n in Enumerable.Range(0, values.Length))
               {
                   // The Count and null checks are needed because the list can be shorter than
                   // four or can hold null for empty slots. String and identifier entries are
                   // skipped the same way.
                   if (toks.Count > n && toks[n] != null && toks[n].Type == Tokens.LongNumber)
                       values[n] = toks[n].IntValue;
               }
               
               res.left = values[0];
               res.top = values[1];
               res.width = values[2];
               res.height = values[3];
           } 
           catch (Exception) 
           {
           }
       }
        
        return res;
   }
   
   /// <summary>
   /// Positions map to left, top, right, bottom, read the same way as in ParseAT.
   /// </summary>
   protected Margins ParseMargins(LexAnalyzer analyzer)
   {
       Margins res = new Margins();
       IList<Token> toks = ParseAttribParams(analyzer);
       if (toks != null)
       {
           try 
           {
               int?[] values = new int?[] {null, null, null, null};
               foreach (int n in Enumerable.Range(0, values.Length))
               {
                   if (toks.Count > n && toks[n] != null && toks[n].Type == Tokens.LongNumber)
                       values[n] = toks[n].IntValue;
               }
               
               res.left = values[0];
               res.top = values[1];
               res.right = values[2];
               res.bottom = values[3];
           } 
           catch (Exception) 
           {
           }
       }
        
        return res;
   }

   /// <summary>
   /// Only three positions are used here: type, width, height; any extra entries are ignored.
   /// </summary>
   protected Paper ParsePaper(LexAnalyzer analyzer)
   {
       Paper res = new Paper();
       IList<Token> toks = ParseAttribParams(analyzer);
       if (toks != null)
       {
           try 
           {
               int?[] values = new int?[] {null, null, null};
               foreach (int n in Enumerable.Range(0, values.Length))
               {
                   if (toks.Count > n && toks[n] != null && toks[n].Type == Tokens.LongNumber)
                       values[n] = toks[n].IntValue;
               }
               
               res.type = values[0];
               res.width = values[1];
               res.height = values[2];
           } 
           catch (Exception) 
           {
           }
       }
        
	 return res;
   }
   
   protected string ParseUSE(LexAnalyzer analyzer)
   {
       string res = null;
       IList<Token> toks = ParseAttribParams(analyzer);
       // Only the first entry is used, and only when it is an identifier; otherwise the result is
       // null.
       if (toks != null && toks.Count > 0 && toks[0].Type == Tokens.Ident)
       {
           res = toks[0].Text;
       }

       return res;
   }

    /// <summary>
    /// Position 0 must be a string and becomes the typeface; positions 1 to 4 must be numbers and
    /// become size, color, style, charset. For "(\"Mono\",10,,1)" the list is ["Mono", 10, null,
    /// 1], so Color and Charset stay unset and Style is 1.
    /// </summary>
    protected FontInfo ParseFONT(LexAnalyzer analyzer)
    {
        FontInfo res = new FontInfo();
        IList<Token> toks = ParseAttribParams(analyzer);
        if (toks != null)
        {
            if (toks.Count > 0 && toks[0] != null && toks[0].Type == Tokens.String)
                res.Typeface = toks[0].Text;

            if (toks.Count > 1 && toks[1] != null && toks[1].Type == Tokens.LongNumber)
                res.Size = toks[1].IntValue;

            if (toks.Count > 2 && toks[2] != null && toks[2].Type == Tokens.LongNumber)
                res.Color = toks[2].IntValue;

            if (toks.Count > 3 && toks[3] != null && toks[3].Type == Tokens.LongNumber)
                res.Style = toks[3].IntValue;

            if (toks.Count > 4 && toks[4] != null && toks[4].Type == Tokens.LongNumber)
                res.Charset = toks[4].IntValue;
        }
        
        return res;
    }
    
    /// <summary>
    /// A value token takes one trailing comma with it, so "(1,2)" gives [1, 2]. A comma that does
    /// not follow a value adds a null slot, so "(,5)" gives [null, 5]. Returns null without an
    /// opening parenthesis and an empty list for "()".
    /// </summary>
    protected IList<Token> ParseAttribParams(LexAnalyzer analyzer)
   {
        IList<Token> tokens = null;
        if (analyzer.MatchToken(Tokens.OpenRnd))
        {
            tokens = new List<Token>();
            
            while (true)
            {
                if (analyzer.MatchToken(Tokens.String))
                {
                    tokens.Add(analyzer.LastMatchedToken);
                    analyzer.MatchToken(Tokens.Comma);
                }
                else if (analyzer.MatchToken(Tokens.LongNumber))
                {
                    tokens.Add(analyzer.LastMatchedToken);
                    analyzer.MatchToken(Tokens.Comma);
                }
                else if (analyzer.MatchToken(Tokens.Ident))
                {
                    tokens.Add(analyzer.LastMatchedToken);
                    analyzer.MatchToken(Tokens.Comma);
                }
                else if (analyzer.MatchToken(Tokens.Comma))
                {
                    tokens.Add(null);
                }
                else if (analyzer.MatchToken(Tokens.Picture))
                {
                    tokens.Add(analyzer.LastMatchedToken);
                    analyzer.MatchToken(Tokens.Comma);
                }
                else
                {
                    // Any token other than these five kinds ends the list, whatever it is.
                    break;
                }
            }
            
            // The closing parenthesis is required right after the last recognised token, so an
            // unexpected token inside the list reaches this check.
            analyzer.AssertToken(Tokens.CloseRnd);
        }
        
        return tokens;
   }
}
}
