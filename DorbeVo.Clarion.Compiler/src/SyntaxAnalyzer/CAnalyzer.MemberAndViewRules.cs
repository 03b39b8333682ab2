using System;
using ClarionCompiler.AST;
using Clarion;

namespace ClarionCompiler.SyntaxAnalyzer
{
	public partial class CAnalyzer : CASTElement
	{
////    getter[1]: 
////    member: CProperty{CASTPropertyDecl}, CProcedure_Impl{CASTProcedureDefinition MemberOf: CLASS}

		public void getter1()
		{
			CASTProcedureDefinition oCASTProcedure = null;
			CASTPropertyDecl oCASTProperty = null;

			// After _body, the procedure definition is expected on top of m_arrElements and the
			// property declaration directly beneath it; if either is missing, no link is made.
			_body(true);
			if (m_arrElements[m_iElementsNum - 1] is CASTProcedureDefinition)
			{
				oCASTProcedure = ((CASTProcedureDefinition)m_arrElements[m_iElementsNum - 1]);
			}
			if (m_arrElements[m_iElementsNum - 2] is CASTPropertyDecl)
			{
				oCASTProperty = ((CASTPropertyDecl)m_arrElements[m_iElementsNum - 2]);
			}
			if (oCASTProcedure != null && oCASTProperty != null)
			{
				// Links both ways, so the implementation can reach its property and the property
				// can reach its getter.
				oCASTProcedure.ResolvedElement = oCASTProperty;
				oCASTProperty.SetResolvedGetter(oCASTProcedure);
			}

			// Pops the top element whether or not the link was made, leaving the property
			// declaration on top for later rules.
			m_iElementsNum--;

			// Leaves code mode in both the analyzer flag and the lexer, so the two stay in step
			// for the tokens that follow.
			m_bInCode = false;
			m_oPre.Lex.InCode(m_bInCode);
			m_oPre.Lex.InQuery = false;
		}

////    setter[0]: SETTER
////    member: CProcedure_Impl{CASTProcedureDefinition MemberOf: CLASS}
		public void setter0()
		{
			// Implicitly declared setter procedures are defined explicitly
			if (m_arrElements[m_iElementsNum - 1] is CASTProcedureDecl)
			{
				CASTProcedureDecl oProcDecl = ((CASTProcedureDecl)m_arrElements[m_iElementsNum - 1]);
				// The top of m_arrStatements is the element index of the enclosing statement, and
				// only a class statement produces a setter definition.
				CASTElement oElem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

				// Only process this if the setter is for a class
				if (oElem is CASTClassDecl)
				{
					CASTClassDecl oClassDecl = (CASTClassDecl)oElem;
					// The definition's type is named after the class and positioned at the class
					// declaration.
					CASTType oType = new CASTType(oClassDecl.Name, new CASTPosition(oClassDecl.Pos));
					CASTProcedureDefinition oProcDef;
					string sProcName, sProcNameUp;

					// An indexer declaration also passed the CASTProcedureDecl test above, and
					// every indexer setter gets the single name m_strSET_INDEXER; other members
					// get m_strSET prefixed to their own name, resolved through CLexAnalyzer.GetID
					// for both the plain and the upper-case form.
					if (m_arrElements[m_iElementsNum - 1] is CASTIndexerDecl)
					{
						sProcName = CIDInfo.m_strSET_INDEXER;
						sProcNameUp = CIDInfo.m_strSET_INDEXER;
					}
					else
					{
						sProcName = CLexAnalyzer.GetID(CIDInfo.m_strSET + oProcDecl.Name).Name;
						sProcNameUp = CLexAnalyzer.GetID(CIDInfo.m_strSET + oProcDecl.Name).NameUp;
					}

					oProcDef = new CASTProcedureDefinition(sProcName, oType);
					// The body region runs from the current token to itself.
					oProcDef.BodyReg = m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
					// The chunk name joins the class's upper-case name and the setter's upper-case
					// name with a dot.
					oProcDef.ChunkName = oClassDecl.NameUp + "." + sProcNameUp;
					oProcDef.Setter = true;

					// Copy the procedure parameters to the procedure definition
					foreach(CASTParameterDecl oParmDecl in oProcDecl.Parameters.Items)
					{
						// Each declared parameter is rebuilt with a cloned type and its flags
						// copied one by one, so the definition does not share type nodes with the
						// declaration.
						CASTType oParmType = (CASTType)oParmDecl.Type.Clone();
						CASTParameterDecl oParm = new CASTParameterDecl(oParmType, oParmDecl.OriginalName);
						oParm.Pos = new CASTPosition(oParmDecl.Pos);
						oParm.IsConst = oParmDecl.IsConst;
						oParm.IsOptional = oParmDecl.IsOptional;
						oParm.IsParams = oParmDecl.IsParams;
						oParm.ByRef = oParmDecl.ByRef;
						oParm.IsOut = oParmDecl.IsOut;
						oParm.Dimensions = oParmDecl.Dimensions;
						// The parent is first set to m_oName and then re-pointed to the definition
						// once the parameter is in the definition's collection.
						oParm.InitParent = m_oName;
						if (!oProcDef.ParametersExists)
						{
							oProcDef.Parameters = new CASTParameterCollection();
						}
						oProcDef.Parameters.Add(oParm);
						oParm.InitParent = oProcDef;
					}

					// Add a new parameter to the procedure definition for the class setter value
					{
						// The value parameter is appended after all copied parameters and takes a
						// clone of the declared return type. For example, a declaration with one
						// LONG parameter returning STRING yields a definition with that LONG
						// parameter followed by a STRING parameter named m_strVALUE.
						CASTType oParmType = (CASTType)oProcDecl.ReturnType.Clone();
						CASTParameterDecl oParm = new CASTParameterDecl(oParmType, CIDInfo.m_strVALUE);
						oParm.Pos = new CASTPosition(oParmType.Pos);
						oParm.InitParent = m_oName;
						if (!oProcDef.ParametersExists)
						{
							oProcDef.Parameters = new CASTParameterCollection();
						}
						oProcDef.Parameters.Add(oParm);
						oParm.InitParent = oProcDef;

						// Add the explicit procedure to the AST
						AddStatement(AddObject(oProcDef));
					}
				}
			}

			// Ends the profile mode that the procdecl actions switch on.
			m_oPre.Lex.InProfile = false;
		}

////    setter[1]:
////    member: CProperty{CASTPropertyDecl}, CProcedure_Impl{CASTProcedureDefinition MemberOf: CLASS}
		public void setter1()
		{
			CASTProcedureDefinition oCASTProcedure = null;
			CASTPropertyDecl oCASTProperty = null;

			// Same layout as getter1: the definition is on top and the property below it, and a
			// match registers the definition as the property's setter.
			_body(true);
			if (m_arrElements[m_iElementsNum - 1] is CASTProcedureDefinition)
			{
				oCASTProcedure = ((CASTProcedureDefinition)m_arrElements[m_iElementsNum - 1]);
			}
			if (m_arrElements[m_iElementsNum - 2] is CASTPropertyDecl)
			{
				oCASTProperty = ((CASTPropertyDecl)m_arrElements[m_iElementsNum - 2]);
			}
			if (oCASTProcedure != null && oCASTProperty != null)
			{
				oCASTProcedure.ResolvedElement = oCASTProperty;
				oCASTProperty.SetResolvedSetter(oCASTProcedure);
			}

			// Pops the definition slot even if no link was made.
			m_iElementsNum--;

			m_bInCode = false;
			m_oPre.Lex.InCode(m_bInCode);
			m_oPre.Lex.InQuery = false;
		}

        // The inline prototype essentially becomes a procedure duplicate. Need to save the  implementation
		// in the inline prototype so the implementation can be validated in ValidationPass0.
////    InlineProto[1]: 		PROCEDURE(Parameters) [ , DataType ] [ , LanguageOption ] , [ Directives ] , Execute
		public void inlineproto1()
		{
			// The body is skipped only when both m_bNoCode and m_bInCode are set; the lexer flags
			// below are reset in either case.
			if (!(m_bNoCode && m_bInCode))
			{
				CASTProcedureDefinition oCASTProc = null;
				CASTProcedureDecl oCASTProcDecl = null;

				// Get the procedure implementation
				if (m_arrElements[m_iElementsNum - 1] is CASTProcedureDefinition)
				{
					oCASTProc = ((CASTProcedureDefinition)m_arrElements[m_iElementsNum - 1]);
					// The implementation's body region is extended to end at the current token,
					// which closes the inline prototype.
					oCASTProc.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
					oCASTProc.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
					oCASTProc.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
					oCASTProc.Inline = true;
				}

				// Pops the implementation unconditionally, exposing the declaration beneath it.
				m_iElementsNum--;

				// Add the procedure declaration
				if (m_arrElements[m_iElementsNum - 1] is CASTProcedureDecl)
				{
					oCASTProcDecl = ((CASTProcedureDecl)m_arrElements[m_iElementsNum - 1]);
					oCASTProcDecl.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
					oCASTProcDecl.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
					oCASTProcDecl.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
					oCASTProcDecl.Inline = true;
				}

				// Save the prototype implementation
				if (oCASTProc != null && oCASTProcDecl != null)
				{
					// The link is made only when both the implementation and the declaration were
					// found.
					oCASTProc.ResolvedElement = oCASTProcDecl;
					oCASTProcDecl.ResolvedElement = oCASTProc;
				}
			}

			m_bInCode = false;
			m_oPre.Lex.InCode(m_bInCode);
			m_oPre.Lex.InQuery = false;
		}

////    InlineDotNetProto[1]: 		PROCEDURE(Parameters) DATA.Net[(.Net TypeName [ , .Net TypeName ])] [ DATA Native DataType ] Execute
		public void inlinednetproto1()
		{
			if (!(m_bNoCode && m_bInCode))
			{
				// Requires more than one element before inspecting the top. Only the declaration
				// is extended and marked inline, since this form has no implementation to link.
				if ((m_iElementsNum > 1) && (m_arrElements[m_iElementsNum - 1] is CASTProcedureDecl))
				{
					CASTProcedureDecl oCASTProcDecl = ((CASTProcedureDecl)m_arrElements[m_iElementsNum - 1]);
					oCASTProcDecl.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
					oCASTProcDecl.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
					oCASTProcDecl.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
					oCASTProcDecl.Inline = true;
				}
			}

			m_bInCode = false;
			m_oPre.Lex.InCode(m_bInCode);
			m_oPre.Lex.InQuery = false;
		}

////    ProcDecl[0]: 		ID LPAR
		public void procdecl0()
		{
			// A declaration is built only when the current token is an identifier, and both its
			// name and its body region come from that single token.
			if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
			{
				CASTProcedureDecl oCASTProcDecl = new CASTProcedureDecl(m_arrTokensStack[m_iStackPos].ID.Name, m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]));
				oCASTProcDecl.ChunkName = ((CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos].ID.Name)).NameUp);

				// The CONSTRUCT and DESTRUCT keywords mark the declaration as a constructor or
				// destructor; any other keyword leaves both flags off.
				switch (m_arrTokensStack[m_iStackPos].ID.Keyword)
				{
					case KeywordEnum.CONSTRUCT:
						oCASTProcDecl.IsConstructor = true;
						break;
					case KeywordEnum.DESTRUCT:
						oCASTProcDecl.IsDestructor = true;
						break;
				}

				AddObject(oCASTProcDecl);
			}

			// Records the current token as both the right and the left parenthesis marker.
			// m_iPositionEnd, m_iLineRPAR and m_iColumnRPAR are later read as a body start by
			// procdecl1, procdecl2, eventdecl1 and view1.
			m_iIndexRPAR = m_arrTokensStack[m_iStackPos].Index;
			m_iLineRPAR = m_arrTokensStack[m_iStackPos].LineEnd;
			m_iColumnRPAR = m_arrTokensStack[m_iStackPos].ColumnEnd;
			m_iPositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;

			m_iIndexLPAR = m_iIndexRPAR;
			m_iLineLPAR = m_iLineRPAR;
			m_iColumnLPAR = m_iColumnRPAR;

			// Switches the lexer into profile mode for the parameter list; it is turned off again
			// in setter0, propertydecl0 and view1.
			m_oPre.Lex.InProfile = true;
		}

////    ProcDecl[1]: 		SLABEL ProperIDorKeyword LPAR
		public void procdecl1()
		{
			// The token two below the top must be a statement label and the token below the top
			// must be PROCEDURE or FUNCTION. The body region runs from the label to that keyword,
			// and the null test guards the slot two below.
			if ((m_arrTokensStack[m_iStackPos - 2] != null) && (m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.SLABEL))
			{
				if ((m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.PROCEDURE) || (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.FUNCTION))
				{
					CASTProcedureDecl oCASTProcDecl = new CASTProcedureDecl(m_arrTokensStack[m_iStackPos - 2].ID.Name, m_arrTokensStack[m_iStackPos - 2].BodyReg(m_arrTokensStack[m_iStackPos - 1]));
					oCASTProcDecl.ChunkName = ((CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 2].ID.Name)).NameUp);

					switch (m_arrTokensStack[m_iStackPos - 2].ID.Keyword)
					{
						case KeywordEnum.CONSTRUCT:
							oCASTProcDecl.IsConstructor = true;
							break;
						case KeywordEnum.DESTRUCT:
							oCASTProcDecl.IsDestructor = true;
							break;
					}

					// Names containing __CLN__ are reported as invalid identifier characters; the
					// check applies to the label name, before any replacement below.
					if (oCASTProcDecl.OriginalName.Contains("__CLN__"))
					{
						CError.Report(ErrorCode.CF_InvalidIDChars, oCASTProcDecl.Pos, oCASTProcDecl.OriginalName);
					}

					// When no namespace, imported procedure declarations may have a ProperIDorKeyword
					// processed after the procedure identifier
					if (m_arrElements[m_iElementsNum - 1] is CASTType)
					{
						// A CASTType on top is the ProperIDorKeyword parsed as a type. Its name
						// replaces OriginalName while ChunkName keeps the label's name, each of
						// its generic arguments becomes a generic parameter, and the type is
						// popped.
						CASTType oCASTType = (CASTType)m_arrElements[m_iElementsNum - 1];
						oCASTProcDecl.OriginalName = oCASTType.Name;
						if (oCASTType.GenericArgsExists)
						{
							foreach(CASTType oCASTGenType in oCASTType.GenericArgs)
							{
								CASTGenericParam oCASTGenericParam = new CASTGenericParam(oCASTGenType);
								oCASTGenericParam.InitParent = m_oName;
								if (!oCASTProcDecl.GenericParamsExists)
								{
									oCASTProcDecl.GenericParams = new CASTGenericParamCollection();
								}
								oCASTProcDecl.GenericParams.Add(oCASTGenericParam);
								oCASTGenericParam.InitParent = oCASTProcDecl;
							}
						}
						m_iElementsNum--;
					}

					// The body start uses the markers left by the previous action, so it must be
					// read before the markers are overwritten below.
					oCASTProcDecl.BodyReg.PositionBody = m_iPositionEnd;
					oCASTProcDecl.BodyReg.LineBody = m_iLineRPAR;
					oCASTProcDecl.BodyReg.ColumnBody = m_iColumnRPAR;

					AddObject(oCASTProcDecl);
				}
			}

			// New markers come from the token below the top, which is the PROCEDURE or FUNCTION
			// keyword whenever a declaration was built.
			m_iIndexRPAR = m_arrTokensStack[m_iStackPos - 1].Index;
			m_iLineRPAR = m_arrTokensStack[m_iStackPos - 1].LineEnd;
			m_iColumnRPAR = m_arrTokensStack[m_iStackPos - 1].ColumnEnd;
			m_iPositionEnd = m_arrTokensStack[m_iStackPos - 1].PositionEnd;

			m_iIndexLPAR = m_iIndexRPAR;
			m_iLineLPAR = m_iLineRPAR;
			m_iColumnLPAR = m_iColumnRPAR;

			m_oPre.Lex.InProfile = true;
		}

////    ProcDecl[2]: 		LabelID DOT ID LPAR
		public void procdecl2()
		{
			// The label sits five tokens below the top and the member name two below; the body
			// region runs from the label to the current token.
			if ((m_arrTokensStack[m_iStackPos - 5].Kind == LexemEnum.SLABEL) && (m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.ID))
			{
				// When the current statement is not a class declaration, only the markers and
				// profile mode are updated.
				CASTElement oElem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
				if (oElem is CASTClassDecl) //statement must be class declaration
				{
					CASTClassDecl oClass = (CASTClassDecl)oElem;
					CASTType oIFace = null;
					CASTType oType = new CASTType(oClass.Name, new CASTPosition(oClass.Pos));
					CASTType oReturn = null;
					// Up to two types are popped: the top one supplies generic parameters and the
					// one beneath it is stored as Interface. For example, with [..., T1, T2] on
					// the stack, T2 gives the generics and T1 becomes Interface. When the top is
					// not a type, neither test succeeds.
					if (m_arrElements[m_iElementsNum - 1] is CASTType)
					{
						oIFace = ((CASTType)m_arrElements[m_iElementsNum - 1]);
						m_iElementsNum--;
					}
					if (m_arrElements[m_iElementsNum - 1] is CASTType)
					{
						oReturn = ((CASTType)m_arrElements[m_iElementsNum - 1]);
						m_iElementsNum--;
					}
					CASTProcedureDecl oCASTProcDecl = new CASTProcedureDecl(m_arrTokensStack[m_iStackPos - 2].ID.Name, m_arrTokensStack[m_iStackPos - 5].BodyReg(m_arrTokensStack[m_iStackPos]));
					oCASTProcDecl.Interface = oReturn;
					oCASTProcDecl.ChunkName = ((CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 2].ID.Name)).NameUp);

					if (oCASTProcDecl.OriginalName.Contains("__CLN__"))
					{
						CError.Report(ErrorCode.CF_InvalidIDChars, oCASTProcDecl.Pos, oCASTProcDecl.OriginalName);
					}

					if (oIFace != null && oIFace.GenericArgsExists)
					{
						foreach(CASTType oCASTGenType in oIFace.GenericArgs)
						{
							CASTGenericParam oCASTGenericParam = new CASTGenericParam(oCASTGenType);
							oCASTGenericParam.InitParent = m_oName;
							if (!oCASTProcDecl.GenericParamsExists)
							{
								oCASTProcDecl.GenericParams = new CASTGenericParamCollection();
							}
							oCASTProcDecl.GenericParams.Add(oCASTGenericParam);
							oCASTGenericParam.InitParent = oCASTProcDecl;
						}
					}

					oCASTProcDecl.BodyReg.PositionBody = m_iPositionEnd;
					oCASTProcDecl.BodyReg.LineBody = m_iLineRPAR;
					oCASTProcDecl.BodyReg.ColumnBody = m_iColumnRPAR;

					AddObject(oCASTProcDecl);
				}
			}

			m_iIndexRPAR = m_arrTokensStack[m_iStackPos - 1].Index;
			m_iLineRPAR = m_arrTokensStack[m_iStackPos - 1].LineEnd;
			m_iColumnRPAR = m_arrTokensStack[m_iStackPos - 1].ColumnEnd;
			m_iPositionEnd = m_arrTokensStack[m_iStackPos - 1].PositionEnd;

			m_iLineLPAR = m_iLineRPAR;
			m_iColumnLPAR = m_iColumnRPAR;
			m_iIndexLPAR = m_iIndexRPAR;

			m_oPre.Lex.InProfile = true;
		}

////    ProcType[1]: 	RPAR
		public void proctype1()
		{
			// The declaration is expected one below the top, with its return type above it.
			if (m_arrElements[m_iElementsNum - 2] is CASTProcedureDecl)
			{
				CASTProcedureDecl oCASTProcDecl = ((CASTProcedureDecl)m_arrElements[m_iElementsNum - 2]);
				// Scans down for the first element at or before the declaration's source index,
				// normally the declaration itself, and the element just above it becomes the
				// return type. For [decl at index 10, type at index 15], the type is skipped, the
				// decl matches, ReturnType becomes the type, and m_iElementsNum drops so the decl
				// is on top.
				for (int iCount = (m_iElementsNum - 1); iCount > -1; iCount--)
				{
					if (m_arrElements[iCount].Pos.Index <= oCASTProcDecl.Pos.Index)
					{
						if (oCASTProcDecl.ReturnType == null)
						{
							oCASTProcDecl.ReturnType = ((CASTType)m_arrElements[iCount + 1]);
							oCASTProcDecl.ReturnType.InitParent = oCASTProcDecl;
							oCASTProcDecl.ReturnType.IsRefCompatible = true;
						}
						else
						{
							// A second return type on the same declaration is reported and not
							// attached, but the stack is still trimmed.
							CError.Report(ErrorCode.CF_ImproperDataDeclaration, m_arrTokensStack[m_iStackPos].Pos);
						}
						m_iElementsNum = iCount + 1;
						break;
					}
				}

				// Both the body end and the body start are set to the end of the closing
				// parenthesis.
				oCASTProcDecl.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
				oCASTProcDecl.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
				oCASTProcDecl.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
				oCASTProcDecl.BodyReg.PositionBody = m_arrTokensStack[m_iStackPos].PositionEnd;
				oCASTProcDecl.BodyReg.LineBody = m_arrTokensStack[m_iStackPos].LineEnd;
				oCASTProcDecl.BodyReg.ColumnBody = m_arrTokensStack[m_iStackPos].ColumnEnd;
			}
		}

////    ProcType[2]: 	AMP RPAR
		// REF Return value
		public void proctype2()
		{
			if (m_arrElements[m_iElementsNum - 2] is CASTProcedureDecl)
			{
				CASTProcedureDecl oCASTProcDecl = ((CASTProcedureDecl)m_arrElements[m_iElementsNum - 2]);
				for (int iCount = (m_iElementsNum - 1); iCount > -1; iCount--)
				{
					if (m_arrElements[iCount].Pos.Index <= oCASTProcDecl.Pos.Index)
					{
						if (oCASTProcDecl.ReturnType == null)
						{
							oCASTProcDecl.ReturnType = ((CASTType)m_arrElements[iCount + 1]);
							oCASTProcDecl.ReturnType.InitParent = oCASTProcDecl;
							// A MUL token before the current one marks a reference return;
							// otherwise the return is only ref-compatible, as in proctype1.
							if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.MUL)
							{
								oCASTProcDecl.ReturnType.IsReference = true;
							}
							else
							{
								oCASTProcDecl.ReturnType.IsRefCompatible = true;
							}
						}
						else
						{
							CError.Report(ErrorCode.CF_ImproperDataDeclaration, m_arrTokensStack[m_iStackPos].Pos);
						}
						m_iElementsNum = iCount + 1;
						break;
					}
				}

				oCASTProcDecl.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
				oCASTProcDecl.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
				oCASTProcDecl.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
				oCASTProcDecl.BodyReg.PositionBody = m_arrTokensStack[m_iStackPos].PositionEnd;
				oCASTProcDecl.BodyReg.LineBody = m_arrTokensStack[m_iStackPos].LineEnd;
				oCASTProcDecl.BodyReg.ColumnBody = m_arrTokensStack[m_iStackPos].ColumnEnd;
			}
		}

////    ProcType[3]: 	LBRKT NUMBER RBRKT
		public void proctype3()
		{
			if (m_arrElements[m_iElementsNum - 1] is CASTProcedureDecl)
			{
				CASTProcedureDecl oCASTProcDecl = ((CASTProcedureDecl)m_arrElements[m_iElementsNum - 1]);
				// ReturnType is dereferenced without a null test, so a return type must already be
				// attached. The first bracket sets Dimensions and marks an array reference; for
				// example, [3][4] gives Dimensions 3 and then ExtDims {4}.
				if (oCASTProcDecl.ReturnType.Dimensions == 0)
				{
					oCASTProcDecl.ReturnType.IsArrayReference = true;
					oCASTProcDecl.ReturnType.IsRefCompatible = true;
					oCASTProcDecl.ReturnType.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
				}
				else
				{
					// Each later bracket grows ExtDims by one slot and stores its number in the
					// new last slot.
					if (oCASTProcDecl.ReturnType.ExtDims == null)
					{
						oCASTProcDecl.ReturnType.ExtDims = new int[1];
					}
					else
					{
						int[] arrInt = oCASTProcDecl.ReturnType.ExtDims;
						Array.Resize<int>(ref arrInt, arrInt.Length + 1);
						oCASTProcDecl.ReturnType.ExtDims = arrInt;
					}

					oCASTProcDecl.ReturnType.ExtDims[oCASTProcDecl.ReturnType.ExtDims.Length - 1] = m_arrTokensStack[m_iStackPos - 2].IntData;
				}
			}
		}

////    EventDecl[0]: 		EVENT COLON ID
		public void eventdecl0()
		{
			// The event is named by the token below the top, with a body region from that token to
			// the current one, and is pushed for eventdecl1 to complete.
			CASTEventDecl oCASTEvent = new CASTEventDecl(m_arrTokensStack[m_iStackPos - 1].ID.Name);
			oCASTEvent.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);

			if (oCASTEvent.OriginalName.Contains("__CLN__"))
			{
				CError.Report(ErrorCode.CF_InvalidIDChars, oCASTEvent.Pos, oCASTEvent.OriginalName);
			}

			AddObject(oCASTEvent);
		}

////    EventDecl[1]:      EVENT COLON ID
////    member: EventProperty{CASTPropertyDecl} of Events
////    Type: Event declarations
		public void eventdecl1()
		{
			// This is the CASTEventDecl
			if (m_arrElements[m_iElementsNum - 2] is CASTEventDecl)
			{
				// Expects the event one below the top and its type on top; the type is attached
				// and then popped.
				CASTEventDecl oCASTEvent = ((CASTEventDecl)m_arrElements[m_iElementsNum - 2]);
				oCASTEvent.Type = ((CASTType)m_arrElements[m_iElementsNum - 1]);
				oCASTEvent.Type.InitParent = oCASTEvent;
				m_iElementsNum--;

				// The body end and the body start both come from the shared m_iPositionEnd,
				// m_iLineRPAR and m_iColumnRPAR markers.
				oCASTEvent.BodyReg.PositionEnd = m_iPositionEnd;
				oCASTEvent.BodyReg.LineEnd = m_iLineRPAR;
				oCASTEvent.BodyReg.ColumnEnd = m_iColumnRPAR;
				oCASTEvent.BodyReg.PositionBody = m_iPositionEnd;
				oCASTEvent.BodyReg.LineBody = m_iLineRPAR;
				oCASTEvent.BodyReg.ColumnBody = m_iColumnRPAR;

				AddComments(oCASTEvent);
			}
		}

////    PropertyDecl[0]: 	ProperIDorKeyword BEEP
		public void propertydecl0()
		{
			// The property starts with a type built from its own name token, which propertydecl1
			// replaces with the declared type.
			CASTType oReturn = new CASTType(m_arrTokensStack[m_iStackPos - 1], m_arrTokensStack[m_iStackPos - 1].Pos);
			CASTPropertyDecl oCASTProperty = new CASTPropertyDecl(m_arrTokensStack[m_iStackPos - 1].ID.Name, oReturn);
			oCASTProperty.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);

			if (oCASTProperty.OriginalName.Contains("__CLN__"))
			{
				CError.Report(ErrorCode.CF_InvalidIDChars, oCASTProperty.Pos, oCASTProperty.OriginalName);
			}

			AddObject(oCASTProperty);

			// Turns profile mode off once the property name has been taken.
			m_oPre.Lex.InProfile = false;
		}

////    PropertyDecl[1]: 	Decl
		public void propertydecl1()
		{
			if (m_arrElements[m_iElementsNum - 1] is CASTParameterDecl)
			{
				// The Decl is parsed as a parameter declaration, and its type becomes the
				// property's return type; it is popped whether or not a property lies beneath it.
				CASTParameterDecl oCASTParam = ((CASTParameterDecl)m_arrElements[m_iElementsNum - 1]);
				CASTType oReturn = oCASTParam.Type;
				m_iElementsNum--;
				if (m_arrElements[m_iElementsNum - 1] is CASTPropertyDecl)
				{
					CASTPropertyDecl oCASTProperty = ((CASTPropertyDecl)m_arrElements[m_iElementsNum - 1]);

					// A by-reference declaration is reported, but the property is still completed
					// with that type.
					if (oCASTParam.ByRef)
					{
						CError.Report(ErrorCode.CF_PropertyCantBeReference, oCASTParam.Pos);
					}
					oCASTProperty.ReturnType = oReturn;
					oCASTProperty.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
					oCASTProperty.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
					oCASTProperty.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
					oCASTProperty.BodyReg.PositionBody = m_arrTokensStack[m_iStackPos].PositionEnd;
					oCASTProperty.BodyReg.LineBody = m_arrTokensStack[m_iStackPos].LineEnd;
					oCASTProperty.BodyReg.ColumnBody = m_arrTokensStack[m_iStackPos].ColumnEnd;
					oReturn.InitParent = oCASTProperty;

					AddComments(oCASTProperty);
				}
			}
		}

////    IndexerDecl[0]:    ID DOT ID LBRKT
		public void indexerdecl0()
		{
			// The indexer is named by the current token, with a body region of that token alone,
			// and profile mode is switched on for its parameters.
			CASTIndexerDecl oCASTIndexer = new CASTIndexerDecl(m_arrTokensStack[m_iStackPos].ID.Name);
			oCASTIndexer.BodyReg = m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);

			AddObject(oCASTIndexer);

			m_oPre.Lex.InProfile = true;
		}

////    IndexerDecl[1]:    Parameters RBRKT COLON Type
////
////    member: CProperty{CASTIndexerDecl} of CIndexers{CASTIndexerCollection} MemberOf: EXPORT
////    member: CProperty{CASTIndexerDecl} of CIndexers{CASTIndexerCollection} MemberOf: !EXPORT
		public void indexerdecl1()
		{
			if (m_arrElements[m_iElementsNum - 1] is CASTParameterDecl)
			{
				// The top parameter declaration carries the declared result, and its type becomes
				// the indexer's return type.
				CASTParameterDecl oCASTParam = ((CASTParameterDecl)m_arrElements[m_iElementsNum - 1]);
				// the indexer lies below its parameters
				int iIndexer = m_iElementsNum - 2;
				// Walks down past parameter declarations; the walk stops at slot 0, which is then
				// tested like any other slot.
				while (iIndexer > 0 && m_arrElements[iIndexer] is CASTParameterDecl)
					iIndexer--;
				if (m_arrElements[iIndexer] is CASTIndexerDecl)
				{
					CASTType oReturn = oCASTParam.Type;
					CASTIndexerDecl oCASTIndexer = ((CASTIndexerDecl)m_arrElements[iIndexer]);

					if (oCASTParam.ByRef)
					{
						CError.Report(ErrorCode.CF_IndexerCantBeReference, oCASTParam.Pos);
					}
					// The return type takes the position and the name of the current token and is
					// set to non-reference.
					oReturn.Pos = m_arrTokensStack[m_iStackPos].Pos;
					oReturn.OriginalName = m_arrTokensStack[m_iStackPos].ID.Name;
					oReturn.IsReference = false;
					oReturn.InitParent = oCASTIndexer;
					oCASTIndexer.ReturnType = oReturn;
					oCASTIndexer.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
					oCASTIndexer.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
					oCASTIndexer.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
					oCASTIndexer.BodyReg.PositionBody = m_arrTokensStack[m_iStackPos].PositionEnd;
					oCASTIndexer.BodyReg.LineBody = m_arrTokensStack[m_iStackPos].LineEnd;
					oCASTIndexer.BodyReg.ColumnBody = m_arrTokensStack[m_iStackPos].ColumnEnd;

					// Pops the return-type parameter, then scans down for the first element at or
					// before the indexer's source index and moves every parameter declaration
					// above it into Parameters in stack order. For [indexer, p1, p2], p2 and p1
					// are skipped, the indexer matches, p1 and then p2 are added, and the stack is
					// cut to end at the indexer.
					m_iElementsNum--;
					for (int iCount = (m_iElementsNum - 1); iCount > -1; iCount--)
					{
						if (m_arrElements[iCount].Pos.Index <= oCASTIndexer.Pos.Index)
						{
							for (int iCount2 = (iCount + 1); iCount2 < m_iElementsNum; iCount2++)
							{
								if (m_arrElements[iCount2] is CASTParameterDecl)
								{
									m_arrElements[iCount2].InitParent = m_oName;
									if (!oCASTIndexer.ParametersExists)
									{
										oCASTIndexer.Parameters = new CASTParameterCollection();
									}
									oCASTIndexer.Parameters.Add((CASTParameterDecl)m_arrElements[iCount2]);
									m_arrElements[iCount2].InitParent = oCASTIndexer;
								}
							}
							m_iElementsNum = iCount + 1;
							break;
						}
					}

					AddComments(oCASTIndexer);
				}
			}
		}

////    View[0]:    ID LABEL
		public void view0()
		{
			// Names the view after the token below the top and registers it both as an element and
			// as the open statement that view2 looks up.
			CASTViewDecl oCASTView = new CASTViewDecl();
			oCASTView.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
			oCASTView.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;

			if (oCASTView.OriginalName.Contains("__CLN__"))
			{
				CError.Report(ErrorCode.CF_InvalidIDChars, oCASTView.Pos, oCASTView.OriginalName);
			}

			AddStatement(AddObject(oCASTView));
		}

////    View[1]:         STRING .. 	{View} Project
		public void view1()
		{
			// Scans down for the nearest view. Each element above it is parented to the view and
			// assigned to File in turn, so the topmost one is kept. The stack is then cut back to
			// the view.
			for (int iCount = (m_iElementsNum - 1); iCount > -1; iCount--)
			{
				if (m_arrElements[iCount] is CASTViewDecl)
				{
					CASTViewDecl oCASTView = ((CASTViewDecl)m_arrElements[iCount]);
					for (int iCount2 = (iCount + 1); iCount2 < m_iElementsNum; iCount2++)
					{
						m_arrElements[iCount2].InitParent = oCASTView;
						oCASTView.File = ((CASTExpression)m_arrElements[iCount2]);
					}

					oCASTView.BodyReg.PositionBody = m_iPositionEnd;
					oCASTView.BodyReg.LineBody = m_iLineRPAR;
					oCASTView.BodyReg.ColumnBody = m_iColumnRPAR;
					m_iElementsNum = iCount + 1;

					AddComments(oCASTView);
					break;
				}
			}

			// Profile mode is turned off even when no view is found.
			m_oPre.Lex.InProfile = false;
		}

////    View[2]: DSTRING RPAR ID	{View}Reset
		public void view2()
		{
			// When the open statement is a view, m_iElementsNum is reset to just above it,
			// dropping every element pushed since view0.
			CASTElement m_oElem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
			if (m_oElem is CASTViewDecl)
			{
				CASTViewDecl oCASTView = ((CASTViewDecl)m_oElem);
				m_iElementsNum = m_arrStatements[m_iStatementsNum - 1];
				m_iElementsNum++;
				AddComments(oCASTView);
			}
		}

////    Project[0]: 	ProperIDorKeyword
		public void project0()
		{
			// A project node is built only for an identifier token; a keyword other than PROJECT
			// is reported, but the node is still pushed.
			if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
			{
				CASTViewProjDecl oCASTProject = new CASTViewProjDecl();
				oCASTProject.Pos = m_arrTokensStack[m_iStackPos].Pos;

				if (m_arrTokensStack[m_iStackPos].ID.Keyword != KeywordEnum.PROJECT)
				{
					CError.Report(ErrorCode.CF_ProjectWithoutView, oCASTProject.Pos);
				}

				AddObject(oCASTProject);
			}
		}

////    Project[1]: 	RPAR
		public void project1()
		{
			// Scans down for the nearest project node and moves every element above it into Fields
			// in stack order, casting each to CASTExpression. For example, [project, a, b] gives
			// Fields {a, b} and leaves the project on top.
			for (int iCount = (m_iElementsNum - 1); iCount > -1; iCount--)
			{
				if (m_arrElements[iCount] is CASTViewProjDecl)
				{
					CASTViewProjDecl oCASTProject = ((CASTViewProjDecl)m_arrElements[iCount]);
					for (int iCount2 = (iCount + 1); iCount2 < m_iElementsNum; iCount2++)
					{
						m_arrElements[iCount2].InitParent = m_oName;
						if (!oCASTProject.FieldsExists)
						{
							oCASTProject.Fields = new CASTExpressionCollection();
						}
						oCASTProject.Fields.Add((CASTExpression)m_arrElements[iCount2]);
						m_arrElements[iCount2].InitParent = oCASTProject;
					}

					m_iElementsNum = iCount + 1;

					AddComments(oCASTProject);
					break;
				}
			}
		}
	}
}
