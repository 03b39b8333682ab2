/*
 * Turns a character stream into tokens for a line-oriented report language, keeping one character
 * and one token of lookahead. The parser drives it through the Match and Assert methods. Each call
 * scans a token only when none is pending, consumes it only when it fits, and records it as
 * LastMatchedToken, so a failed match leaves the same token for the next attempt. Scanning tries
 * identifiers, dots, numbers, quoted strings, operators, '@' pictures, line breaks and end of
 * input in that order. All of it goes through private helpers that peek one buffered character and
 * consume it only on success. An identifier read directly after a line break becomes a Label,
 * anywhere else an Ident.
 */
using System;
using System.IO;
using System.Text;

namespace ReportConvert.TxrParser
{
    /// <summary>
    /// One scanned token; Row and Column are the zero-based position of its first character, and
    /// Text or IntValue is filled only for the kinds that carry them.
    /// </summary>
    public class Token
    {
        public Tokens Type;
        /// <summary>
        /// Set only for identifiers and labels, from TokenTable.GetTokenId on the token text.
        /// </summary>
        public StandardTokenId Id;
        public string Text;
        public int IntValue;
        public double DoubleValue;

        public int Row;
        public int Column;

        /// <summary>
        /// Builds the description used in error messages, with one-based positions: a token at Row
        /// 0, Column 4 prints "at row 1, column 5". Identifiers and labels add their text; other
        /// kinds print only the type name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder description = new StringBuilder();
            switch (Type) {
                case Tokens.Ident:
                    description.AppendFormat("Identifier '{0}'", Text);
                    break;
                case Tokens.Label:
                    description.AppendFormat("Label '{0}'", Text);
                    break;
                default:
                    description.Append(Type.ToString());
                    break;
            }
            description.AppendFormat(" at row {0}, column {1}", Row + 1, Column + 1);
            return description.ToString();
        }
    }

    public class LexAnalyzer
    {
        TextReader m_chars;
        /// <summary>
        /// Token scanned but not yet consumed; null means the next Match call must scan a new one.
        /// </summary>
        Token m_token;
        /// <summary>
        /// Token consumed by the latest successful Match or Assert call; a failed match leaves it
        /// unchanged.
        /// </summary>
        Token m_currentMatchedToken;
        /// <summary>
        /// Peeked character, or -1 when nothing is buffered; a successful Match resets it to -1.
        /// </summary>
        int m_currentChar;
        /// <summary>
        /// Character consumed by the latest successful Match or MatchNot, which the scanners append
        /// to token text.
        /// </summary>
        char m_currentMatchedChar;
        /// <summary>
        /// True when the last character read from the reader was CR or LF; it starts true so that
        /// the first character of the input counts as a line start.
        /// </summary>
        bool m_newLineRead;
        /// <summary>
        /// Whether the buffered character directly follows a line break or begins the input; this
        /// decides Label versus Ident.
        /// </summary>
        bool m_atStartOfLine;
        /// <summary>
        /// Zero-based position of the next character: the column advances per consumed character,
        /// and the row and column change only when an EndOfLine token is scanned.
        /// </summary>
        int m_rowIndex;
        int m_columnIndex;

        /// <summary>
        /// Whitespace other than CR (13) and LF (10), so that skipping it never swallows a line
        /// break, which must become an EndOfLine token.
        /// </summary>
        Match IsWhiteSpace = delegate(char c) {
            return Char.IsWhiteSpace(c) && c != 13 && c != 10;
        };

        /// <summary>
        /// Digits cannot start an identifier, so "2x" scans as a number followed by an identifier.
        /// </summary>
        Match IsIdentStart = delegate(char c) {
            return Char.IsLetter(c) || c == '?' || c == '_';
        };

        /// <summary>
        /// Because ':' is allowed inside, "Cus:Name" is a single identifier.
        /// </summary>
        Match IsIdentChar = delegate(char c) {
            return Char.IsLetterOrDigit(c) || c == ':' || c == '?' || c == '_';
        };

        /// <summary>
        /// At most one trailing mark is taken, and it stays in the text: "Total$" is one identifier
        /// with text "Total$".
        /// </summary>
        Match IsIdentEnd = delegate(char c) {
            return c == '#' || c == '$' || c == '"';
        };

        /// <summary>
        /// Used by the comment scanner to read up to, but not including, the line break.
        /// </summary>
        Match IsNotEndOfLine = delegate(char c) {
            return c != 13 && c != 10;
        };

        Match IsDigit = delegate(char c) {
            return Char.IsDigit(c);
        };

        Match AnyChar = delegate(char c) {
            return true;
        };

        /// <summary>
        /// Nothing is read from the reader until the first Match call asks for a token.
        /// </summary>
        public LexAnalyzer(TextReader chars)
        {
            m_chars = chars;
            m_token = null;
            m_currentMatchedToken = null;
            m_currentChar = -1;
            m_currentMatchedChar = '\0';
            m_newLineRead = true;
            m_atStartOfLine = false;
            m_rowIndex = 0;
            m_columnIndex = 0;
        }

        /// <summary>
        /// One-based line of the next unread character, 1 before any input; it rises only when an
        /// EndOfLine token is scanned.
        /// </summary>
        public int Line
        {
            get
            {
                return m_rowIndex + 1;
            }
        }

        /// <summary>
        /// One-based column of the next unread character, reset to 1 after each EndOfLine token.
        /// </summary>
        public int Column
        {
            get
            {
                return m_columnIndex + 1;
            }
        }

        /// <summary>
        /// Consumes the pending token only if its type equals tokenType. On a mismatch the token
        /// stays pending, so callers can test alternatives in turn.
        /// </summary>
        public bool MatchToken(Tokens tokenType)
        {
            bool match = false;
            GetCurrentToken();
            if (m_token.Type == tokenType) {
                match = true;
                m_currentMatchedToken = m_token;
                m_token = null;
            }
            return match;
        }

        /// <summary>
        /// Like MatchToken, but a mismatch throws through ReportError with the pending token in the
        /// message.
        /// </summary>
        public void AssertToken(Tokens tokenType)
        {
            if (MatchToken(tokenType)) {
                return;
            }

            ReportError();
        }

        /// <summary>
        /// Requires both the Label type and the TokenTable id. The same word indented after
        /// whitespace scans as an Ident and does not match.
        /// </summary>
        public bool MatchLabelToken(StandardTokenId tokenId)
        {
            bool match = false;
            Token token = GetCurrentToken();
            if (token.Type == Tokens.Label && token.Id == tokenId) {
                match = true;
                m_currentMatchedToken = m_token;
                m_token = null;
            }
            return match;
        }

        public void AssertLabelToken(StandardTokenId tokenId)
        {
            if (MatchLabelToken(tokenId)) {
                return;
            }

            ReportError();
        }

        /// <summary>
        /// Counterpart of MatchLabelToken for identifiers that do not start a line.
        /// </summary>
        public bool MatchIdentToken(StandardTokenId tokenId)
        {
            bool match = false;
            Token token = GetCurrentToken();
            if (token.Type == Tokens.Ident && token.Id == tokenId) {
                match = true;
                m_currentMatchedToken = m_token;
                m_token = null;
            }
            return match;
        }

        public void AssertIdentToken(StandardTokenId tokenId)
        {
            if (MatchIdentToken(tokenId)) {
                return;
            }

            ReportError();
        }

        /// <summary>
        /// Always throws. The message uses Token.ToString of the pending token, for example Invalid
        /// token "Identifier 'x' at row 3, column 7"; the first branch runs only when no token is
        /// pending.
        /// </summary>
        public void ReportError()
        {
            if (m_token == null) {
                throw new Exception("Unknown error");
            } else {
                throw new Exception(String.Format("Invalid token \"{0}\"", m_token));
            }
        }

        /// <summary>
        /// Callers read Text or IntValue from here after a successful match, since the match
        /// methods return only a bool.
        /// </summary>
        public Token LastMatchedToken
        {
            get
            {
                return m_currentMatchedToken;
            }
        }

        /// <summary>
        /// Scans into m_token only when nothing is pending, so repeated peeks return the same
        /// object. The order of attempts matters: because numbers are tried before the operator
        /// chain, '+' and '-' come out of ScanNumber as Plus or Minus tokens.
        /// </summary>
        private Token GetCurrentToken()
        {
            if (m_token == null) {
                m_token = new Token();
                // End of input before any whitespace gives EndOfFile at the current position.
                if (GetCurrentChar() == -1) {
                    m_token.Row = m_rowIndex;
                    m_token.Column = m_columnIndex;
                    m_token.Type = Tokens.EndOfFile;
                } else {
                    // Skips spaces and tabs only; line breaks remain for the EndOfLine branch.
                    while (Match(IsWhiteSpace)) {
                        // do nothing;
                    }
                    // Recorded after skipping whitespace, so the position points at the token's
                    // first character.
                    m_token.Row = m_rowIndex;
                    m_token.Column = m_columnIndex;
                    // Captured before scanning because every further read overwrites
                    // m_atStartOfLine. After leading spaces it is false, so "  Total" scans as an
                    // Ident while "Total" in the first column is a Label.
                    bool atStartOfLine = m_atStartOfLine;
		    if (!ScanIdent(atStartOfLine)) {
    			// A dot followed by a digit hands the digits to ScanNumber; ".." gives DotDot and
    			// a lone dot gives Dot.
    			if (Match('.')) {
    				if (GetCurrentChar() != -1 && IsDigit((char)GetCurrentChar())) {
    					ScanNumber();
    				} else if (Match('.')) {
    					m_token.Type = Tokens.DotDot;
    				} else {
    					m_token.Type = Tokens.Dot;
    				}
    			} else if (!ScanNumber() && !ScanStringConstant()) {
    				if (Match('*')) {
    					m_token.Type = Tokens.Times;
    				} else if (Match('/')) {
    					m_token.Type = Tokens.Divide;
    				} else if (Match('~')) {
    					// '~' negates the comparison after it: "~=" is NotEqual, "~<" is GrEqual,
    					// "~>" is LessEqual, and a lone '~' is LogNot.
    					if (Match('=')) {
    						m_token.Type = Tokens.NotEqual;
    					} else if (Match('<')) {
    						m_token.Type = Tokens.GrEqual;
    					} else if (Match('>')) {
    						m_token.Type = Tokens.LessEqual;
    					} else {
    						m_token.Type = Tokens.LogNot;
    					}
    				} else if (Match('!')) {
    					if (Match('!')) {
    					    ScanIdent(atStartOfLine);
    					} else {
    						StringBuilder comment = new StringBuilder();
    						while (Match(IsNotEndOfLine)) {
    							comment.Append(CurrentMatchedChar);
    						}
    						m_token.Text = comment.ToString();
    						m_token.Type = Tokens.Comment;
    					}
    				} else if (Match('<')) {
    					// "<=" and "<>" are two-character operators; the reversed forms "=<" and
    					// "=>" below mean the same as "<=" and ">=".
    					if (Match('=')) {
    						m_token.Type = Tokens.LessEqual;
    					} else if (Match('>')) {
    						m_token.Type = Tokens.NotEqual;
    					} else {
    						m_token.Type = Tokens.LessThan;
    					}
    				} else if (Match('>')) {
    					if (Match('=')) {
    						m_token.Type = Tokens.GrEqual;
    					} else {
    						m_token.Type = Tokens.GrThan;
    					}
    				} else if (Match('=')) {
    					if (Match('<')) {
    						m_token.Type = Tokens.LessEqual;
    					} else if (Match('>')) {
    						m_token.Type = Tokens.GrEqual;
    					} else {
    						m_token.Type = Tokens.Equal;
    					}
    				} else if (Match('#')) {
    					m_token.Type = Tokens.Hash;
    				} else if (Match('&')) {
    					m_token.Type = Tokens.Concat;
    				} else if (Match('|')) {
    					m_token.Type = Tokens.Continue;
    				} else if (Match('(')) {
    					m_token.Type = Tokens.OpenRnd;
    				} else if (Match(')')) {
    					m_token.Type = Tokens.CloseRnd;
    				} else if (Match('[')) {
    					m_token.Type = Tokens.OpenSq;
    				} else if (Match(']')) {
    					m_token.Type = Tokens.CloseSq;
    				} else if (Match(',')) {
    					m_token.Type = Tokens.Comma;
    				} else if (Match('^')) {
    					m_token.Type = Tokens.Exponent;
    				} else if (Match('%')) {
    					m_token.Type = Tokens.Modulus;
    				} else if (ScanPicture()) {
                        m_token.Type = Tokens.Picture;
    				} else if (Match('\r')) {
    					Match('\n');
    					m_token.Type = Tokens.EndOfLine;
    					m_columnIndex = 0;
    					m_rowIndex++;
    				} else if (Match('\n')) {
    					m_token.Type = Tokens.EndOfLine;
    					m_columnIndex = 0;
    					m_rowIndex++;
    				} else if (Match('\0') || Match((char)26) || GetCurrentChar() == -1) {
    					m_token.Type = Tokens.EndOfFile;
    				} else {
    					// The unrecognized character is not consumed, so it stays buffered.
    					m_token.Type = Tokens.Unknown;
    				}
    			}
    		   }
            }
            }
            return m_token;
        }

     /// <summary>
     /// Returns false, consuming nothing, when the next character cannot start an identifier.
     /// Otherwise it stores the full text, including any end mark, and looks up its Id; the
     /// caller's flag picks Label or Ident. For example, "Cus:Name$" gives text "Cus:Name$".
     /// </summary>
     private bool ScanIdent(bool atStartOfLine)
        {
    		bool result = false;
    		if (Match(IsIdentStart)) {
    		    result = true;
    			StringBuilder sbIdent = new StringBuilder();
    			sbIdent.Append(CurrentMatchedChar);
    			while (Match(IsIdentChar)) {
    				sbIdent.Append(CurrentMatchedChar);
    			}
    			if (Match(IsIdentEnd)) {
    				sbIdent.Append(CurrentMatchedChar);
    			}
    			if (atStartOfLine) {
    				m_token.Type = Tokens.Label;
    			} else {
    				m_token.Type = Tokens.Ident;
    			}
    			m_token.Text = sbIdent.ToString();
    			m_token.Id = TokenTable.GetTokenId(m_token.Text);
    		}
    		return result;
    	}

        private bool ScanPicture()
        {
            bool result = false;
    		if (Match('@')) {
                StringBuilder sbPic = new StringBuilder();
                sbPic.Append(CurrentMatchedChar);
                // "@s" succeeds only when at least one digit follows, as in "@s20".
                if (Match('s') || Match('S')) {
                    sbPic.Append(CurrentMatchedChar);
                    if (Match(IsDigit)) {
                        result = true;
                        sbPic.Append(CurrentMatchedChar);
                        while (Match(IsDigit)) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                    }
                } else if (Match('n') || Match('N')) {
                    sbPic.Append(CurrentMatchedChar);
                    if (Match('$')) {
                        sbPic.Append(CurrentMatchedChar);
                    } else if (Match('~')) {
                        sbPic.Append(CurrentMatchedChar);
                        while (MatchNot('~')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match('~')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                    }
                    // Remembers an opening '(' so that a closing ')' is accepted only after one.
                    bool paren = false;
                    if (Match('-')) {
                        sbPic.Append(CurrentMatchedChar);
                    } else if (Match('(')) {
                        paren = true;
                        sbPic.Append(CurrentMatchedChar);
                    }
                    if (Match('0')) {
                        sbPic.Append(CurrentMatchedChar);
                    } else if (Match('_')) {
                        sbPic.Append(CurrentMatchedChar);
                    } else if (Match('*')) {
                        sbPic.Append(CurrentMatchedChar);
                    }
                    if (Match(IsDigit)) {
                        sbPic.Append(CurrentMatchedChar);
                        while (Match(IsDigit)) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        // The first slot takes a grouping mark and the second a decimal mark; in
                        // "@n10.2" the dot fills the first slot and the 2 is still read by the
                        // digit loop below.
                        if (Match('.')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('-')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('_')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match('.')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('`')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('v')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match(IsDigit)) {
                            sbPic.Append(CurrentMatchedChar);
                            while (Match(IsDigit)) {
                                sbPic.Append(CurrentMatchedChar);
                            }
                        }
                        if (Match('-')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (paren && Match(')')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match('$')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('~')) {
                            sbPic.Append(CurrentMatchedChar);
                            while (MatchNot('~')) {
                                sbPic.Append(CurrentMatchedChar);
                            }
                            if (Match('~')) {
                                sbPic.Append(CurrentMatchedChar);
                            }
                        }
                    }
                    // The numeric form succeeds whatever followed, even for a bare "@n".
                    result = true;
                } else if (Match('e') || Match('E')) {
                    sbPic.Append(CurrentMatchedChar);
                    if (Match(IsDigit)) {
                        sbPic.Append(CurrentMatchedChar);
                        while (Match(IsDigit)) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match('.')) {
                            sbPic.Append(CurrentMatchedChar);
                            if (Match('.')) {
                                sbPic.Append(CurrentMatchedChar);
                            }
                        } else if (Match('`')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('_') && Match('.')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match(IsDigit)) {
                            sbPic.Append(CurrentMatchedChar);
                            while (Match(IsDigit)) {
                                sbPic.Append(CurrentMatchedChar);
                            }
                            if (Match('b') || Match('B')) {
                                sbPic.Append(CurrentMatchedChar);
                            }
                            result = true;
                        }
                    }
                } else if (Match('d') || Match('D')) {
                    sbPic.Append(CurrentMatchedChar);
                    if (Match('0')) {
                        sbPic.Append(CurrentMatchedChar);
                    }
                    if (Match(IsDigit)) {
                        sbPic.Append(CurrentMatchedChar);
                        if (Match(IsDigit)) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match('.')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('`')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('-')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('_')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match('<') || Match('>')) {
                            sbPic.Append(CurrentMatchedChar);
                            if (Match(IsDigit)) {
                                sbPic.Append(CurrentMatchedChar);
                                while (Match(IsDigit)) {
                                    sbPic.Append(CurrentMatchedChar);
                                }
                            }
                        }
                        if (Match('b') || Match('B')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        result = true;
                    }
                } else if (Match('t') || Match('T')) {
                    sbPic.Append(CurrentMatchedChar);
                    if (Match('0')) {
                        sbPic.Append(CurrentMatchedChar);
                    }
                    if (Match(IsDigit)) {
                        sbPic.Append(CurrentMatchedChar);
                        if (Match('.')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('`')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('-')) {
                            sbPic.Append(CurrentMatchedChar);
                        } else if (Match('_')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        if (Match('b') || Match('B')) {
                            sbPic.Append(CurrentMatchedChar);
                        }
                        result = true;
                    }
                } else if (Match('p') || Match('P')) {
                    sbPic.Append(CurrentMatchedChar);
                    while (Match(AnyChar)) {
                        sbPic.Append(CurrentMatchedChar);
                        if (CurrentMatchedChar == 'p') {
                            result = true;
                            break;
                        } else if (CurrentMatchedChar == 'P') {
                            result = true;
                            break;
                        }
                    }
                } else if (Match('k') || Match('K')) {
                    sbPic.Append(CurrentMatchedChar);
                    while (Match(AnyChar)) {
                        sbPic.Append(CurrentMatchedChar);
                        if (CurrentMatchedChar == 'k') {
                            result = true;
                            break;
                        } else if (CurrentMatchedChar == 'K') {
                            result = true;
                            break;
                        }
                    }
                }
                // A final 'b' or 'B' is accepted after any of the forms.
                if (Match('b') || Match('B')) {
                    sbPic.Append(CurrentMatchedChar);
                }
                if (result) {
                    m_token.Text = sbPic.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false without consuming anything when no quote is next. Inside the quotes, "''"
        /// gives one quote, "{{" one brace and "&lt;&lt;" one '&lt;'. A group like &lt;65,66&gt;
        /// appends the characters with those codes, so 'A&lt;65,66&gt;' yields "AAB". Any other
        /// character, line breaks included, is copied as is without advancing the row. End of input
        /// before the closing quote throws.
        /// </summary>
        private bool ScanStringConstant()
        {
            bool result = false;
            if (Match('\'')) {
                result = true;
                StringBuilder sb = new StringBuilder();
                while (true) {
                    if (Match('\'')) {
                        if (Match('\'')) {
                            sb.Append('\'');
                            continue;
                        } else {
                            break;
                        }
                    } else if (Match('{')) {
                        if (Match('{')) {
                            sb.Append('{');
                            continue;
                        } else if (ScanNumber()) {
                            if (Match('}')) {
                                continue;
                            } else {
                                throw new Exception();
                            }
                        } else {
                            throw new Exception();
                        }
                    } else if (Match('<')) {
                        if (Match('<')) {
                            sb.Append('<');
                            continue;
                        } else {
                            // Each comma-separated number goes through Convert.ToChar, so a
                            // negative code such as <-1> throws an OverflowException. ScanNumber
                            // overwrites m_token.Type, which is why String is assigned only after
                            // the loop.
                            do {
                                if (ScanNumber()) {
                                    sb.Append(Convert.ToChar(m_token.IntValue));
                                }
                            } while (Match(','));
                            if (Match('>')) {
                                continue;
                            } else {
                                throw new Exception();
                            }
                        }
                    } else if (Match(AnyChar)) {
                        sb.Append(CurrentMatchedChar);
                        continue;
                    }

                    throw new Exception();
                }
                m_token.Type = Tokens.String;
                m_token.Text = sb.ToString();
            }
            return result;
        }

        /// <summary>
        /// Reads an optional sign and a decimal digit run. A sign with no digits gives a Plus or
        /// Minus token; with digits it gives LongNumber with the sign applied, so "-12" yields
        /// IntValue -12. A run too large for int makes TryParse fail and leaves IntValue 0. It
        /// returns false, consuming nothing, when neither a sign nor a digit is next.
        /// </summary>
        private bool ScanNumber()
        {
            bool result = false;
            bool isNeg = false;
            if (Match('+')) {
                result = true;
                m_token.Type = Tokens.Plus;
            } else if (Match('-')) {
                result = true;
                m_token.Type = Tokens.Minus;
    		    isNeg = true;
            }
            if (Match(IsDigit)) {
                result = true;
                StringBuilder decLong = new StringBuilder();
                decLong.Append(CurrentMatchedChar);
                while (Match(IsDigit)) {
                    decLong.Append(CurrentMatchedChar);
                }
                int.TryParse(decLong.ToString(), out m_token.IntValue);
                if (isNeg) {
                    m_token.IntValue = -m_token.IntValue;
                }
                m_token.Type = Tokens.LongNumber;
            }
            return result;
        }

        #region CharMatching

        /// <summary>
        /// Equality test wrapped as a predicate for the general Match.
        /// </summary>
        private bool Match(char c)
        {
            return Match(delegate(char d) {
                return c == d;
            });
        }

        /// <summary>
        /// Consumes the next character unless it equals c; the picture scanner uses it to read up
        /// to a closing '~'.
        /// </summary>
        private bool MatchNot(char c)
        {
            return MatchNot(delegate(char d) {
                return c == d;
            });
        }

        /// <summary>
        /// Consumes the buffered character only if d accepts it, clearing the buffer and advancing
        /// the column. At end of input it returns false without calling d, so every loop over Match
        /// stops there.
        /// </summary>
        private bool Match(Match d)
        {
            bool result = false;
            int i = GetCurrentChar();
            if (i != -1 && d((char)i)) {
                result = true;
                m_currentMatchedChar = (char)i;
                m_currentChar = -1;
                m_columnIndex++;
            }
            return result;
        }

        /// <summary>
        /// Inverse test, but it also fails at end of input, so "while (MatchNot('~'))" stops at EOF
        /// as well as at a tilde.
        /// </summary>
        private bool MatchNot(Match d)
        {
            bool result = false;
            int i = GetCurrentChar();
            if (i != -1 && !d((char)i)) {
                result = true;
                m_currentMatchedChar = (char)i;
                m_currentChar = -1;
                m_columnIndex++;
            }
            return result;
        }

        /// <summary>
        /// Reads from the TextReader only when nothing is buffered, so repeated peeks return the
        /// same character and leave the line-start flags alone. Each real read shifts m_newLineRead
        /// into m_atStartOfLine: in "\nX", reading X sets m_atStartOfLine true. At end of input
        /// Read returns -1, which leaves the buffer empty, so later calls read again.
        /// </summary>
        private int GetCurrentChar()
        {
            if (m_currentChar == -1) {
                m_currentChar = m_chars.Read();
                m_atStartOfLine = m_newLineRead;
                m_newLineRead = m_currentChar == 13 || m_currentChar == 10;
            }
            return m_currentChar;
        }

        private char CurrentMatchedChar { get { return m_currentMatchedChar; } }

        #endregion
    }
}
