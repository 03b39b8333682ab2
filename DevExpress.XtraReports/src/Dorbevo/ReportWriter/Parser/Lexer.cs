/*
 * Turns an expression string into tokens for Parser, one token at a time, with one character and
 * one token of lookahead. GetCurrentToken scans a token only when none is buffered, using Match
 * helpers that test the buffered character and consume it on success. MatchToken either consumes
 * the buffered token into MatchedToken or leaves it buffered, so the parser can try alternatives
 * in turn. Line and column counters follow the scan and are copied into each Token for error
 * messages.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using DevExpress.Data.Filtering.Exceptions;

namespace Dorbevo.ReportWriter.Parser
{
	internal class Lexer
	{
		private delegate bool  MatchDelegate(char c);
		private delegate bool  TokenCreateDelegate(ref char c);

		private TextReader		m_reader;
		/// <summary>
		/// The scanned but not yet consumed token; null means the next GetCurrentToken call scans a
		/// new one.
		/// </summary>
		private Token			m_currentToken;
		private Token			m_matchedToken;
		/// <summary>
		/// The next unconsumed character; -1 means none is buffered, and at end of input Read keeps
		/// returning -1, so the value stays there.
		/// </summary>
		private int				m_currentChar;
		private char			m_matchedChar;
		private int				m_line;
		private int				m_column;
		private Dictionary<string,Tokens>	m_keyTokens;
				
		MatchDelegate IsWhiteSpace   = delegate(char c) { return char.IsWhiteSpace(c); };
		MatchDelegate IsIdentChar    = delegate(char c) { return char.IsLetterOrDigit(c) || c == ':' || c == '?' || c == '_'; };
		MatchDelegate IsIdentStartChar    = delegate(char c) { return char.IsLetter(c) || c == ':' || c == '?' || c == '_'; };
		MatchDelegate IsDigit        = delegate(char c) { return char.IsDigit(c); };
		MatchDelegate AnyChar        = delegate(char c) { return true; };

		public Lexer(TextReader reader)
		{
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
			m_reader         = reader;
			m_currentToken   = null;
			m_currentChar    = -1;
			m_matchedChar    = '\0';
			m_matchedToken   = null;
			m_line           = 0;
			m_column         = 0;
			m_keyTokens      = null;
		}

		/// <summary>
		/// On a mismatch the token stays buffered, so a later MatchToken call with another type
		/// sees the same token.
		/// </summary>
		public bool MatchToken(Tokens tokenType)
		{
			bool res		= false;
			GetCurrentToken();
			if (m_currentToken.Type == tokenType) {
				res					= true;
				m_matchedToken		= m_currentToken;
				m_currentToken		= null;
			}
			return res;
		}

		public void AssertToken(Tokens tokenType)
		{
			if (!MatchToken(tokenType)) {
				ReportError();
			}
		}

		public Token MatchedToken {
			get { return m_matchedToken; }
		}

		/// <summary>
		/// The message comes from the buffered token, which a failed MatchToken leaves set; with
		/// nothing buffered, a plain Exception is thrown instead.
		/// </summary>
		public void ReportError()
		{
			if (m_currentToken == null) {
				throw new Exception();
			}
			throw new CriteriaParserException("Invalid token: " + m_currentToken.Type, m_currentToken.Row, m_currentToken.Column);
		}

		private Token GetCurrentToken()
		{
			if (m_currentToken == null) {
				// End of input is checked before whitespace is skipped; input that ends after
				// whitespace is caught by the check near the end of this chain.
				if (GetCurrentChar() == -1) {
					m_currentToken = new Token(Tokens.EndOfFile, null, m_line, m_column);
				} else {
					while (Match(IsWhiteSpace)) {
						// A \r\n pair counts as one line break, as does a lone \r or \n, and the
						// column restarts at 0.
						if (m_matchedChar == '\r') {
							Match('\n');
							m_line++;
							m_column = 0;
						} else if (m_matchedChar == '\n') {
							m_line++;
							m_column = 0;
						}
					}

					// These operator tokens take their position after their characters are
					// consumed, so in a+b the Plus token gets column 2. Identifiers, strings and
					// numbers record the column where they start.
					if (Match('+')) {
						m_currentToken = new Token(Tokens.Plus, null, m_line, m_column);
					} else if (Match('-')) {
						m_currentToken = new Token(Tokens.Minus, null, m_line, m_column);
					} else if (Match('*')) {
						m_currentToken = new Token(Tokens.Asterisk, null, m_line, m_column);
					} else if (Match('/')) {
						m_currentToken = new Token(Tokens.Slash, null, m_line, m_column);
					} else if (Match('&')) {
						m_currentToken = new Token(Tokens.Ampersand, null, m_line, m_column);
					} else if (Match('%')) {
						m_currentToken = new Token(Tokens.Percent, null, m_line, m_column);
					} else if (Match('^')) {
						m_currentToken = new Token(Tokens.Caret, null, m_line, m_column);
					} else if (Match('(')) {
						m_currentToken = new Token(Tokens.LeftBracket, null, m_line, m_column);
					} else if (Match(')')) {
						m_currentToken = new Token(Tokens.RightBracket, null, m_line, m_column);
					} else if (Match(',')) {
						m_currentToken = new Token(Tokens.Comma, null, m_line, m_column);
					} else if (Match('!')) {
						if (Match('=')) {
							m_currentToken = new Token(Tokens.NotEqual, null, m_line, m_column);
						} else {
							m_currentToken = new Token(Tokens.Not, null, m_line, m_column);
						}
					} else if (Match('=')) {
						m_currentToken = new Token(Tokens.Equal, null, m_line, m_column);
						// A second = is swallowed, so both = and == give Equal.
						Match('=');  
					} else if (Match('<')) {
						if (Match('=')) {
							m_currentToken = new Token(Tokens.LessEqual, null, m_line, m_column);
						} else if (Match('>')) {
							m_currentToken = new Token(Tokens.NotEqual, null, m_line, m_column);
						} else {
							m_currentToken = new Token(Tokens.Less, null, m_line, m_column);
						}
					} else if (Match('>')) {
						if (Match('=')) {
							m_currentToken = new Token(Tokens.GreaterEqual, null, m_line, m_column);
						} else {
							m_currentToken = new Token(Tokens.Greater, null, m_line, m_column);
						}
					} else if (Match(IsIdentStartChar, false)) {    
						int col			= m_column;
						int row			= m_line;
						StringBuilder sb  = new StringBuilder();
						while (Match(IsIdentChar)) {
							sb.Append(m_matchedChar);
						}
						Tokens tok;
						string str = sb.ToString();
						if (m_keyTokens == null) {
							// Built once per lexer on the first identifier. The comparer ignores
							// case, so AND and and both give Tokens.And, and the token keeps the
							// text as written.
							m_keyTokens = new Dictionary<string,Tokens>(StringComparer.InvariantCultureIgnoreCase);
							m_keyTokens.Add("and", Tokens.And);
							m_keyTokens.Add("or", Tokens.Or);
							m_keyTokens.Add("xor", Tokens.Xor);
							m_keyTokens.Add("not", Tokens.Not);
							m_keyTokens.Add("true", Tokens.True);
							m_keyTokens.Add("false", Tokens.False);
							m_keyTokens.Add("null", Tokens.Null);
							m_keyTokens.Add("iif", Tokens.IIF);
							m_keyTokens.Add("count", Tokens.Count);
							m_keyTokens.Add("min", Tokens.Min);
							m_keyTokens.Add("max", Tokens.Max);
							m_keyTokens.Add("avg", Tokens.Avg);
							m_keyTokens.Add("sum", Tokens.Sum);
						}
						if (!m_keyTokens.TryGetValue(str, out tok)) {
							tok = Tokens.Identifier;
						}
						m_currentToken	= new Token(tok, str, row, col);
					} else if (Match('\'')) {
						int col			= m_column;
						int row			= m_line;
						StringBuilder sb  = new StringBuilder();
						// A doubled quote yields one quote, so 'it''s' gives it's, and a single
						// quote ends the string. At end of input the loop stops and the text read
						// so far becomes the token. Line breaks inside the string do not advance
						// the line counter.
						while (true) {
							if (Match('\'')) {
								if (!Match('\'')) {
									break;
								}
								sb.Append(m_matchedChar);
							} else if (Match(AnyChar)) {
								sb.Append(m_matchedChar);
							} else {
								break;
							}
						}
						m_currentToken	= new Token(Tokens.String, sb.ToString(), row, col);
					} else if (Match('@')) {
						int col			= m_column;
						int row			= m_line;
						StringBuilder sb  = new StringBuilder();
						sb.Append('@');
						// After @ an identifier start character is required; otherwise the token
						// is Unknown.
						if (Match(IsIdentStartChar)) {
							sb.Append(m_matchedChar);
							bool ispf = false;
							char pc = 'P';
							// When that character is P or p, the scan stops just after the next
							// character of the same case, taking one more if it is an uppercase B:
							// @P12PB gives @P12PB and @p5p gives @p5p.
							if (m_matchedChar == 'P' || m_matchedChar == 'p') {
								pc = m_matchedChar;
								ispf = true;
							}
							while (true) {
								if (ispf && Match(pc)) {
									sb.Append(m_matchedChar);
									if (Match('B')) {
										sb.Append(m_matchedChar);
										break;
									}
									break;
								} else if (Match(',', false) || Match(')', false)) {
									break;
								}
								else if (Match(AnyChar)) {
									sb.Append(m_matchedChar);
								} else {
									break;
								}
							}
							m_currentToken	= new Token(Tokens.String, sb.ToString(), row, col);
						}
						else {
							m_currentToken	= new Token(Tokens.Unknown, null, 0, 0);
						}
					} else if (Match(IsDigit, false)) {
						int col = m_column;
						int row = m_line;
						StringBuilder sb = new StringBuilder();
						while (Match(IsDigit)) {
							sb.Append(m_matchedChar);
						}
						if (Match('.')) {
							sb.Append('.');
							while (Match(IsDigit)) {
								sb.Append(m_matchedChar);
							}
							m_currentToken = new Token(Tokens.RealNumber, sb.ToString(), row, col);
						} else {
							m_currentToken = new Token(Tokens.IntNumber, sb.ToString(), row, col);
						}
					} else if (GetCurrentChar() == -1) {
						m_currentToken = new Token(Tokens.EndOfFile, null, m_line, m_column);
					} else {
						m_currentToken = new Token(Tokens.Unknown, null, 0, 0);
					}
				}
			}
			return m_currentToken;
		}

		private Token CreateToken(Tokens type, TokenCreateDelegate d)
		{
			int col		= m_column;
			int row		= m_line;
			char c = '\0';
			StringBuilder sb = new StringBuilder();
			while (d(ref c)) {
				sb.Append(c);
			}
			return new Token(type, sb.ToString(), row, col);
		}

		private int GetCurrentChar()
		{
			if (m_currentChar == -1) {
				m_currentChar = m_reader.Read();
			}
			return m_currentChar;
		}

		private bool Match(MatchDelegate d)
		{
			return Match(d, true);
		}

		/// <summary>
		/// With advance false this only peeks, leaving the character buffered and the column
		/// unchanged. It is always false at end of input, even for AnyChar.
		/// </summary>
		private bool Match(MatchDelegate d, bool advance)
		{
			bool res	= false;
			int c		= GetCurrentChar();
			if (c != -1 && d((char)c)) {
				res		 = true;
				m_matchedChar = (char)c;
				if (advance) {
					m_column++;
					m_currentChar	= -1;
				}
			}
			return res;
		}

		private bool Match(char c)
		{
			return Match(c, true);
		}

		private bool Match(char c, bool advance)
		{
			return Match(delegate(char d) { return c == d; }, advance);
		}
	}

	internal class Token
	{
		private Tokens		m_token;
		private int			m_line;
		private int			m_column;
		private string		m_strValue;

		public Token(Tokens token, string strValue, int line, int column)
		{
			m_token	 = token;
			m_line   = line;
			m_column = column;
			m_strValue = strValue;
		}

		public Tokens Type {
			get { return m_token; }
		}

		public string Text {
			get { return m_strValue; }
		}

		public int Column {
			get { return m_column; }
		}

		public int Row {
			get { return m_line; }
		}

		/// <summary>
		/// Renders the type, the text in brackets when there is some, and the position, for example
		/// Identifier (abc) at (0, 3).
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb	= new StringBuilder();
			sb.Append(m_token);
			if (!string.IsNullOrEmpty(m_strValue)) {
				sb.AppendFormat(" ({0})", m_strValue);
			}
			sb.AppendFormat(" at ({0}, {1})", m_line, m_column);
			return sb.ToString();
		}
	}
}
