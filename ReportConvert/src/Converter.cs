/*
 * Reads an old library text file section by section and hands what it parses to a listener that
 * also gets the dictionary and new library file names. Convert runs a lexer over the file, and
 * each [name] header line picks a handler from SectionManager. That handler consumes the section's
 * tokens and reports them to the shared listener. At end of file the listener is told parsing
 * finished, and its library file name is returned through the ref parameter.
 */
using System;
using System.Text;
using System.IO;
using ReportConvert.TxrParser;
using System.IO.Compression;

namespace ReportConvert
{
    public class Converter
    {
        public static readonly string DefaultLibraryExt = ".repxl";        
        public static readonly string DefaultExt = ".repx";

        /// <summary>
        /// The result stays false unless the loop breaks at end of file, and newLibFilename is
        /// overwritten with the listener's LibraryFilename.
        /// </summary>
        public bool Convert(string oldLibFilename, string dictFilename, bool createNewDict, ref string newLibFilename)
        {
            bool result = false;

            // Decoding uses the current culture's ANSI code page, so the same file can read
            // differently under other regional settings.
            var encoding = System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
          
            using(TextReader txr = new StreamReader(oldLibFilename, encoding))
            {                                            
                LexAnalyzer lexer = new LexAnalyzer(txr);                       
                
                using(ParseListener listener = new ParseListener(oldLibFilename, dictFilename, createNewDict, newLibFilename))
                {                                    
                    while (true)
                    {
                        if (lexer.MatchToken(Tokens.OpenSq))
                        {
                            lexer.AssertToken(Tokens.Ident);

                            var sectionName = lexer.LastMatchedToken.Text;

                            lexer.AssertToken(Tokens.CloseSq);

                            // A handler runs only when the header ends its line; otherwise the
                            // loop continues without parsing a section.
                            if (lexer.MatchToken(Tokens.EndOfLine))
                            {
                                var handler = SectionManager.GetSectionHandler(sectionName);

                                if (handler == null)
                                    throw new InvalidDataException("Couldn't find section parser.");

                                handler.Parse(lexer, listener);
                            }
                        }
                        else if (!lexer.MatchToken(Tokens.EndOfLine))
                        {                            
                            // Blank lines are skipped, and any other token that is not end of file
                            // goes to ReportError.
                            if (lexer.MatchToken(Tokens.EndOfFile))
                            {
                                result = true;
                                break;
                            }
                            else
                            {
                                lexer.ReportError();
                            }
                        }
                    }

                    // Read back after OnParseFinished, since the listener chooses the file name
                    // there when none was passed in.
                    listener.OnParseFinished();
                    newLibFilename = listener.LibraryFilename;
                }
            }

            return result;
        }
    }
}
