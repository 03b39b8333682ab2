/*
 * Feeds the parser tokens from a stack of lexers: one for the main file and one for each nested
 * include. Initialize opens the main file through Include. Include resolves file names, records
 * paths, contents and included sections in shared hashtables, then pushes a lexer with AddLexer.
 * RemoveLexer pops back to the outer file and carries the read index forward. GetToken reads from
 * the current level's token buffer or its lexer and skips tokens outside a requested section. It
 * routes comments to folding regions, task comments or the comment list, renames constructor and
 * destructor tokens, and decides whether ambiguous angle tokens are generic brackets or comparison
 * operators.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Clarion;
using ClarionCompiler.AST;

namespace ClarionCompiler
{
	#region CCommentInfoPos
	/// <summary>
	/// Pairs a comment with the region of the token that carried it.
	/// </summary>
	public class CCommentInfoPos: CCommentInfo
	{
		public CCommentInfo Comment;
		public CASTRegion Pos;

		public CCommentInfoPos(CCommentInfo oComment, CTokenInfo oToken)
		{
			this.Comment = oComment;
			this.Pos = oToken.Reg(oToken);
		}
	}
	#endregion

	#region PreProccesor
	public class PreProccesor
	{
		#region Constructors

		/// <summary>
		/// Null htFiles and htPaths are replaced with empty tables. When a module is given,
		/// includes are recorded in the module's own Includes table. The comment and equates tables
		/// are stored as given and may be null.
		/// </summary>
		public PreProccesor(CASTCompileUnit oCU, CASTModule oMod, Hashtable htFiles
			, Hashtable htPaths, ArrayList arrComments, Hashtable htProgEquates, Hashtable htEquates, bool bReport)
		{
			this.m_oCU     = oCU;
			this.m_oMod    = oMod;
			this.m_bDebug  = oCU.DebugMode;
			this.m_bC7File = oCU.C7File;
			this.m_bNoCode = oCU.NoCode;
			this.m_arrKeywords = oCU.TaskKeywords;

			this.m_htIncludes     = oMod != null ? oMod.Includes : new Hashtable();
			this.m_htFiles        = htFiles != null ? htFiles : new Hashtable();
			this.m_htIncludePaths = htPaths != null ? htPaths : new Hashtable();

			this.m_arrComments    = arrComments;
			this.m_htProgEquates  = htProgEquates;
			this.m_htEquates      = htEquates;
			this.m_bReport        = bReport;

			this.m_arrLexers = new List<CLexAnalyzer>();
			this.LexTokens = new List<List<CTokenInfo>>();
			// Sections, Ins, m_arrLexers and LexTokens are all indexed by CurntLex. m_oTokens
			// holds the current token at index 0 and the three before it.
			this.Sections = new string[MAX_INCLUDE_FILES+1];
			this.Ins = new bool[MAX_INCLUDE_FILES+1];
			this.m_oTokens = new CTokenInfo[4];
		}
		#endregion

		#region Fields

		/// <summary>
		/// RecursPos is capped at this value. Once it is reached, Include returns false without
		/// reporting an error.
		/// </summary>
		const int MAX_INCLUDE_FILES = 1000;

		/// <summary>
		/// A level that has a section is treated as entered only when its entry here is true.
		/// AddLexer sets it to false.
		/// </summary>
		public bool[] Ins;
		public string[] Sections;
		public CLexAnalyzer Lex;

		int     m_iIndex;
		public int RecursPos;
		public int CurntLex;
		public bool Itemize;
		public string ItemLabel;
		public string ItemPre;
		public object ItemizeValue;

		bool m_bC7File;
		bool m_bDebug;
		bool m_bReport;
		bool m_bNoCode;
		bool m_bFileOpened;

		Hashtable m_htIncludes;
		Hashtable m_htFiles;
		Hashtable m_htIncludePaths;
		Hashtable m_htProgEquates;
		Hashtable m_htEquates;

		string m_sParent;
		string[] m_arrIncDirs;
		object m_oRedFile;
		Type m_oRedType;

		List<CLexAnalyzer> m_arrLexers;
		ArrayList m_arrComments;
		ArrayList m_arrKeywords;

		CASTCompileUnit m_oCU;
		CASTModule      m_oMod;
		IContentGetter  m_oCont;

		CTokenInfo[] m_oTokens;
		List<CTokenInfo> m_arrTokens;
		List<List<CTokenInfo>> LexTokens;
		#endregion

		#region Methods

		public void Initialize(string sFile, string sSrc, IContentGetter oCont, string[] arrIncDirs
		                      , object oRedFile, Type oRedType, int iIndex, int iLine)
		{
			this.m_oCont    = oCont;
			this.m_arrIncDirs = arrIncDirs;
			this.m_oRedFile = oRedFile;
			this.m_oRedType = oRedType;

			// CurntLex starts at -1 so that the first pushed lexer lands at level 0.
			this.CurntLex   = -1;
			this.m_iIndex   = iIndex;
			this.Itemize    = false;
			this.m_bFileOpened = false;

			if (this.Include(new CASTPosition(), sFile, sSrc, null, false, false, iLine))
			{
				this.m_sParent = this.Lex.FilePath;
				this.RecursPos = 0;
				this.m_bFileOpened = true;
			}
			else
				this.m_sParent = sFile;
		}

		/// <summary>
		/// With sSrc null, a name without a dot gets the CLW or CLN extension, and its upper-cased
		/// form is the include key. For a known key with bOnce set, the include is skipped if the
		/// section recorded for that key matches the requested one. For example, both null gives
		/// false, and "A" against "a" gives false, but "A" against "B" includes the file again.
		/// Returns true only after a lexer is pushed.
		/// </summary>
		public bool Include(CASTPosition oPos, string sIncFileName, string sSrc, string sIncSection, bool bOnce, bool bPragma, int iLineNum)
		{
			string sIncFile = String.Empty;
			string sSection = String.Empty;
			string sIncLowr = sIncFileName;
			string sUrcLowr = CLexAnalyzer.GetID(sIncLowr).NameUp;
			string sTempSrc = sSrc;
			string sInc;

			if (this.RecursPos < MAX_INCLUDE_FILES)
			{
				if (sSrc == null)
				{
					sIncFile = sIncFileName;
					if ((sIncFileName != null) && (sIncFileName.IndexOf('.') == -1))
						if (this.m_bC7File)
							sIncFile = sIncFileName + CIDInfo.m_strCLW;
						else
							sIncFile = sIncFileName + CIDInfo.m_strCLN;

					sSection = CLexAnalyzer.GetID(sIncFile).NameUp;

					if (this.m_htIncludePaths.ContainsKey(sSection))
					{
						if (bOnce && this.m_htIncludes.ContainsKey(sSection))
						{
							sInc = (string)this.m_htIncludes[sSection];
							if ((sInc == null) && (sIncSection == null))
								return false;

							if ((sInc != null) && (sIncSection != null) && sIncSection.Equals(sInc, StringComparison.CurrentCultureIgnoreCase))
								return false;
						}

						sIncLowr = (string)this.m_htIncludePaths[sSection];
						sUrcLowr = CLexAnalyzer.GetID(sIncLowr).NameUp;
						// A previously resolved file reuses the cached content, so it is not read
						// from disk again.
						sTempSrc = (string)this.m_htFiles[sUrcLowr];
					}
					else
					{
						sIncLowr = sIncFile;
						sUrcLowr = CLexAnalyzer.GetID(sIncLowr).NameUp;
					}
				}

				sInc = sIncFile;

				CLexAnalyzer lex = new CLexAnalyzer(sIncLowr, sTempSrc, this.m_oCont, this.m_arrIncDirs, 
				                                    this.m_oRedFile, this.m_oRedType, this.m_sParent, 
				                                    this.m_bC7File, this.m_bDebug, bPragma, this.m_bReport, oPos);

				if (lex.FileExists)
				{
					if (sTempSrc == null)
					{
						sIncLowr = lex.FilePath;
						sUrcLowr = CLexAnalyzer.GetID(sIncLowr).NameUp;
					}

					if (lex.OpenFile())
					{
						// Indexing continues one before the current lexer's index. The first file
						// starts from the index given to Initialize.
						lex.Initialize(iLineNum, (this.Lex != null ? this.Lex.Index-1 : this.m_iIndex), this.m_htProgEquates, this.m_htEquates);

						// With inline source, neither the path table nor the include table is
						// updated. Only the content cache is filled, keyed by the upper-cased
						// given name.
						if ((sTempSrc == null) && !this.m_htIncludePaths.ContainsKey(sSection))
							this.m_htIncludePaths.Add(sSection, sIncLowr);
						if (!this.m_htFiles.ContainsKey(sUrcLowr))
							this.m_htFiles[sUrcLowr] = lex.Content;
						if ((sSrc == null) && (this.m_htIncludes != null) && !this.m_htIncludes.ContainsKey(sSection))
							this.m_htIncludes[sSection] = sIncSection;

						this.AddLexer(lex, sIncSection);
						return true;
					}
					else
						CError.Report(ErrorCode.ERR_FileOpen, oPos, new string[]{sInc});
				}
				else
					CError.Report(ErrorCode.ERR_FileNotFound, oPos, new string[]{sInc});
			}
			return false;
		}

		/// <summary>
		/// The new lexer inherits the IsBuiltIns and IsEquates flags, so files included from
		/// equates or built-ins files carry them too. A level left by an earlier pop reuses its
		/// slot and cleared buffer instead of growing the lists.
		/// </summary>
		void AddLexer(CLexAnalyzer oLexer, string sSection)
		{
			bool bBuiltIns = (this.Lex != null) ? this.Lex.IsBuiltIns : false;
			bool bEquates  = (this.Lex != null) ? this.Lex.IsEquates  : false;
			this.CurntLex++;
			this.RecursPos++;
			this.Lex = oLexer;
			if (bBuiltIns)
				this.Lex.IsBuiltIns = bBuiltIns;
			if (bEquates)
				this.Lex.IsEquates = bEquates;

			this.Ins[this.CurntLex] = false;
			this.Sections[this.CurntLex] = sSection;

			if (this.m_arrLexers.Count > this.CurntLex)
			{
				this.m_arrLexers[this.CurntLex] = oLexer;
				this.m_arrTokens = this.LexTokens[this.CurntLex];
				this.m_arrTokens.Clear();
			}
			else
			{
				this.m_arrLexers.Add(oLexer);
				this.m_arrTokens = new List<CTokenInfo>();
				this.LexTokens.Add(this.m_arrTokens);
			}
		}

		/// <summary>
		/// Level 0 is never popped. The outer lexer takes the inner lexer's Index. A trailing EOF
		/// in the outer buffer is dropped so reading of the outer file resumes.
		/// </summary>
		public void RemoveLexer()
		{
			if (this.CurntLex > 0)
			{
				this.CurntLex--;
				this.RecursPos--;
				this.Lex = this.m_arrLexers[this.CurntLex];
				this.Lex.Index = this.m_arrLexers[this.CurntLex+1].Index;
				this.m_arrTokens = this.LexTokens[this.CurntLex];
				if ((this.m_arrTokens.Count > 0) && (this.m_arrTokens[this.m_arrTokens.Count-1].Kind == LexemEnum.EOF))
					this.m_arrTokens.RemoveAt(this.m_arrTokens.Count-1);
			}
		}

		public bool FileOpened
		{
			get {return this.m_bFileOpened;}
		}

		/// <summary>
		/// Reads straight from the current lexer, bypassing the buffer and section handling, and
		/// consumes tokens up to and including the first token that is not a line break or comment.
		/// </summary>
		public bool IsProgramFile()
		{
			CTokenInfo oToken;

			do
			{
				oToken = this.Lex.GetToken();
			}while ((oToken.Kind == LexemEnum.LINEBREAK) || (oToken.Kind == LexemEnum.COMMENT));

			return (oToken.Kind == LexemEnum.PROGRAM);
		}

		public bool IsProgramOrMemberFile()
		{
			CTokenInfo oToken;

			do
			{
				oToken = this.Lex.GetToken();
			}while ((oToken.Kind == LexemEnum.LINEBREAK) || (oToken.Kind == LexemEnum.COMMENT));

			return ((oToken.Kind == LexemEnum.PROGRAM) || (oToken.Kind == LexemEnum.MEMBER));
		}

		public void Cleanup()
		{
			if (this.Lex != null)
				this.Lex.Cleanup();
			this.m_arrLexers.Clear();
			this.LexTokens.Clear();
		}

		public string GetFile()
		{
			return this.m_sParent;
		}

		public CTokenInfo GetToken()
		{
			do
			{
				// Buffered tokens are served first. ID tokens take their identifier's kind when
				// the lexer's Attributes flag is set.
				if (this.m_arrTokens.Count > 0)
				{
					this.m_oTokens[0] = this.m_arrTokens[0];
					if ((this.m_oTokens[0].Kind == LexemEnum.ID) && this.Lex.Attributes)
						this.m_oTokens[0].Kind = this.m_oTokens[0].ID.Kind;
					this.m_arrTokens.RemoveAt(0);
				}
				else
					this.m_oTokens[0] = this.Lex.GetToken();

				// EOF and line breaks are returned regardless of section state.
				if ((this.m_oTokens[0].Kind == LexemEnum.EOF) || (this.m_oTokens[0].Kind == LexemEnum.LINEBREAK))
					break;

				// Inside a level whose section is not yet entered, tokens are discarded. The
				// exception is when SECTION is the current token or one of the previous three, so
				// the SECTION token and the three tokens after it reach the parser.
				if ((this.Sections[this.CurntLex] != null) && !this.Ins[this.CurntLex])
				{
					if ((this.m_oTokens[0].Kind == LexemEnum.SECTION) || (this.m_oTokens[1].Kind == LexemEnum.SECTION) ||
						(this.m_oTokens[2].Kind == LexemEnum.SECTION) || (this.m_oTokens[3].Kind == LexemEnum.SECTION))
					{
						break;
					}
				}
				else if ((this.m_oTokens[0].Kind == LexemEnum.COMMENT) && (this.m_oMod != null))
				{
					CCommentInfo oCI = (CCommentInfo)this.m_oTokens[0].Data;
					if (oCI.Text != null)
					{
						string text = oCI.Text;
						// A leading '!' or '!~' and the whitespace after it are removed before
						// matching. For example, "!~  abc" becomes "abc".
						if ((text.Length > 1) && (text[0] == '!'))
						{
							if (text[1] == '~')
								text = text.Substring(2).TrimStart();
							else
								text = text.Substring(1).TrimStart();
						}

						// The region name is the text after the marker. The new region's body
						// spans a single line until an end marker extends it.
						if ((CIDInfo.m_strRegion.Length <= text.Length) && text.Substring(0, CIDInfo.m_strRegion.Length).Equals(CIDInfo.m_strRegion, StringComparison.CurrentCultureIgnoreCase))
						{
							CASTAttribute oAtr = CASTAttribute.CreateInstance(false);
							oAtr.Pos = m_oTokens[0].BodyReg(m_oTokens[0]);
							oAtr.Name = text.Substring(CIDInfo.m_strRegion.Length);
							if (this.m_oMod != null)
								this.m_oMod.FoldingRegions.Add(oAtr);
						}
						else if ((CIDInfo.m_strEndRegion.Length <= text.Length) && text.Substring(0, CIDInfo.m_strEndRegion.Length).Equals(CIDInfo.m_strEndRegion, StringComparison.CurrentCultureIgnoreCase))
						{
							// Scanning backwards closes the innermost region that is still open,
							// meaning its body starts and ends on the same line. Nested regions
							// therefore pair correctly.
							for (int i=this.m_oMod.FoldingRegions.Count; i > 0; i--)
							{
								CASTAttribute oAtr = (CASTAttribute)this.m_oMod.FoldingRegions[i-1];
								if (oAtr.BodyReg.Line == oAtr.BodyReg.LineEnd)
								{
									oAtr.BodyReg.ColumnEnd = this.m_oTokens[0].ColumnEnd;
									oAtr.BodyReg.LineEnd   = this.m_oTokens[0].LineEnd;
									break;
								}
							}
						}
						else if (this.m_arrComments != null)
						{
							bool bAdded = false;
							if ((this.m_arrKeywords != null) && (this.m_arrKeywords.Count > 0))
							{
								for (int i=0; i < this.m_arrKeywords.Count; i++)
								{
									if (this.m_arrKeywords[i] is string)
									{
										string sKeyword = (string)this.m_arrKeywords[i];
										// The first keyword that matches as a prefix, ignoring
										// case, decides the result. The comment is a task comment
										// only if the text ends there or the next character is
										// punctuation, a separator or whitespace. If that boundary
										// check fails, no later keyword is tried.
										if ((sKeyword.Length <= text.Length) && text.Substring(0, sKeyword.Length).Equals(sKeyword, StringComparison.CurrentCultureIgnoreCase))
										{
											if (text.Length == sKeyword.Length)
											{
												this.m_oMod.TaskComments.Add(new CCommentInfoPos(oCI, this.m_oTokens[0]));
												bAdded = true;
												break;
											}
											else if (Char.IsPunctuation(text[sKeyword.Length]) || Char.IsSeparator(text[sKeyword.Length]) || Char.IsWhiteSpace(text[sKeyword.Length]))
											{
												this.m_oMod.TaskComments.Add(new CCommentInfoPos(oCI, this.m_oTokens[0]));
												bAdded = true;
												break;
											}
											break;
										}
									}
								}
							}

							// Ordinary comments are collected only when a comment list was
							// supplied.
							if (!bAdded)
								this.m_arrComments.Add(new CCommentInfoPos(oCI, this.m_oTokens[0]));
						}
					}
				}
				else
					break;
			} while ((this.m_oTokens[0].Kind == LexemEnum.COMMENT) || !(this.Ins[this.CurntLex] || (this.Sections[this.CurntLex] == null)));

			if ((this.m_oTokens[0].Kind == LexemEnum.ID) || (this.m_oTokens[0].Kind == LexemEnum.LABEL) ||
				(this.m_oTokens[0].Kind == LexemEnum.SLABEL) || (this.m_oTokens[0].Kind == LexemEnum.RLABEL))
			{
				// Constructor and destructor tokens get fixed names. The AT_ variants become the
				// plain keywords and keep their original name.
				switch (this.m_oTokens[0].ID.Keyword)
				{
					case KeywordEnum.CONSTRUCT:
						this.m_oTokens[0].ID.Name = ".Construct";
						break;

					case KeywordEnum.DESTRUCT:
						this.m_oTokens[0].ID.Name = "Dispose";
						break;

					case KeywordEnum.AT_CONSTRUCT:
						this.m_oTokens[0].ID.Keyword = KeywordEnum.CONSTRUCT;
						break;

					case KeywordEnum.AT_DESTRUCT:
						this.m_oTokens[0].ID.Keyword = KeywordEnum.DESTRUCT;
						break;
				}
			}

			// Shifts the history so that index 1 holds the current token and index 2 holds the
			// previous one.
			this.m_oTokens[3] = this.m_oTokens[2];
			this.m_oTokens[2] = this.m_oTokens[1];
			this.m_oTokens[1] = this.m_oTokens[0];

			if ((this.m_arrTokens.Count == 0) && !this.Lex.InProfile && ((this.m_oTokens[0].Kind == LexemEnum._LT_) || (this.m_oTokens[0].Kind == LexemEnum._GT_)))
			{
				// Ambiguous angle tokens are resolved only when nothing is buffered, the lexer is
				// not in a profile, and the previous token is not CLASS or INTERFACE.
				if ((this.m_oTokens[2] != null) && (this.m_oTokens[2].Kind != LexemEnum.CLASS) && (this.m_oTokens[2].Kind != LexemEnum.INTERFACE))
				{
					this.m_arrTokens.Add(new CTokenInfo(this.m_oTokens[0]));
					CTokenInfo oToken;
					// Reads ahead into the buffer up to and including the first CAT, LPAR, line
					// break or semicolon, or the first token whose kind is at or after _AMPERSAND_
					// in the enum.
					do
					{
						oToken = new CTokenInfo(this.Lex.GetToken());
						this.m_arrTokens.Add(oToken);
					}while ((oToken.Kind != LexemEnum.CAT) && (oToken.Kind != LexemEnum.LPAR) &&
						(oToken.Kind != LexemEnum.LINEBREAK) && (oToken.Kind != LexemEnum.SEMICOLON) &&
						(oToken.Kind < LexemEnum._AMPERSAND_));

					List<int> oIndices = new List<int>();
					for (int i=0, n=this.m_arrTokens.Count; i < n; i++)
					{
						if ((this.m_arrTokens[i].Kind == LexemEnum._LT_) || (this.m_arrTokens[i].Kind == LexemEnum._GT_))
							oIndices.Add(i);
					}

					// A lone angle token becomes a comparison. Otherwise an unmatched closer
					// becomes GT, or the first opener at the outermost level becomes LT, and the
					// remaining pairs are treated as balanced brackets. For example, the angle
					// tokens of "a < b > c > d" give depths 1, 0 and -1, so the last '>' becomes
					// GT. The remaining pair is balanced, so it keeps the _LT_ and _GT_ kinds.
					while (oIndices.Count > 0)
					{
						if (oIndices.Count == 1)
						{
							if (this.m_arrTokens[oIndices[0]].Kind == LexemEnum._LT_)
								this.m_arrTokens[oIndices[0]].Kind = LexemEnum.LT;
							else
								this.m_arrTokens[oIndices[0]].Kind = LexemEnum.GT;
							oIndices.RemoveAt(0);
						}
						else
						{
							int iDepth = 0;
							int iFirstLT = 0;
							int iPrevCount = oIndices.Count;
							for (int i=0, n=oIndices.Count; i < n; i++)
							{
								if (this.m_arrTokens[oIndices[i]].Kind == LexemEnum._LT_)
								{
									if (iDepth == 0)
										iFirstLT = i;
									iDepth++;
								}
								else
									iDepth--;

								if (iDepth < 0)
								{
									this.m_arrTokens[oIndices[i]].Kind = LexemEnum.GT;
									oIndices.RemoveAt(i);
									break;
								}
							}

							if (iDepth > 0)
							{
								this.m_arrTokens[oIndices[iFirstLT]].Kind = LexemEnum.LT;
								oIndices.RemoveAt(iFirstLT);
							}
							else if (iPrevCount == oIndices.Count)
							{
								int i     = 0;
								int iLast = this.m_arrTokens.Count;
								for (; i < iLast; i++)
								{
									if ((this.m_arrTokens[i].Kind == LexemEnum.LT) || (this.m_arrTokens[i].Kind == LexemEnum.GT))
										break;
								}

								if ((i == iLast) || (iDepth == 0))
									oIndices.Clear();
							}
						}
					}

					// Returns the buffered copy that carries the decided kind, and removes it from
					// the buffer.
					this.m_oTokens[0] = this.m_arrTokens[0];
					this.m_arrTokens.RemoveAt(0);
				}
			}

			return this.m_oTokens[0];
		}

		/// <summary>
		/// Peeks at the next token without consuming it, using the buffer before the lexer.
		/// </summary>
		public CTokenInfo TokenNext
		{
			get 
			{
				if (this.m_arrTokens.Count == 0)
					return this.Lex.m_oTokenNext;
				else
					return m_arrTokens[0];
			}
		}

		public void IncludeEquates(CASTPosition oPos)
		{
			string sEquates = this.m_bC7File ? CIDInfo.m_strEQUATES_CLW : CIDInfo.m_strEQUATES_CLN;

			// Skips the rest of the current statement so the included file starts on a fresh line.
			while ((this.m_oTokens[0].Kind != LexemEnum.LINEBREAK) && (this.m_oTokens[0].Kind != LexemEnum.SEMICOLON) && (this.m_oTokens[0].Kind != LexemEnum.EOF))
				this.GetToken();

			// Uses bOnce, so a repeated request is skipped. The equates flag is set only when a
			// lexer was actually pushed.
			if (this.Include(oPos, sEquates, null, null, true, false, 1))
				this.Lex.IsEquates = true;
		}

		public void IncludeBuiltIns(CASTPosition oPos)
		{
			string sBuiltIns = this.m_bC7File ? CIDInfo.m_strBUILTINS_CLW : CIDInfo.m_strBUILTINS_CLN;
			string sEquates  = this.m_bC7File ? CIDInfo.m_strEQUATES_CLW  : CIDInfo.m_strEQUATES_CLN;

			while ((this.m_oTokens[0].Kind != LexemEnum.LINEBREAK) && (this.m_oTokens[0].Kind != LexemEnum.SEMICOLON) && (this.m_oTokens[0].Kind != LexemEnum.EOF))
				this.GetToken();

			// The inline source includes the equates file, then a MAP block that includes the
			// built-ins file. Both flags then go on the current lexer, and nested includes inherit
			// them through AddLexer.
			this.Include(oPos, sBuiltIns, " INCLUDE('" + sEquates + "');MAP;INCLUDE('" + sBuiltIns + "');END\r\n", null, true, false, 1);
			this.Lex.IsEquates = true;
			this.Lex.IsBuiltIns = true;
		}

		/// <summary>
		/// Hands the terminator to the current lexer's Omit or Compile routine, depending on bOmit.
		/// </summary>
		public bool OmitCompile(string sTerminator, bool bOmit, CASTRegion oPos)
		{
			if (bOmit)
				return this.Lex.Omit(sTerminator, oPos);
			else
				return this.Lex.Compile(sTerminator, oPos);
		}
		#endregion
	}
	#endregion
}
