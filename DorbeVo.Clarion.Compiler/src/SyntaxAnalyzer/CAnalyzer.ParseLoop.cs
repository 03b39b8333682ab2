using System;
using System.IO;
using System.Collections;
using Clarion;
using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
	public partial class CAnalyzer : CASTElement
	{
		// Границы кодов лексем, используемые при восстановлении после ошибок
		private const int RECOVERY_FIRST_KIND = (int)LexemEnum._GT_;
		private const int RECOVERY_LAST_KIND = (int)LexemEnum.FORM;
		private const int RECOVERY_GAP_LOW = (int)LexemEnum.OR;
		private const int RECOVERY_GAP_HIGH = (int)LexemEnum.ORDERBY;

		// Граница кодов лексем при выдаче сообщения об ошибке
		private const int REPORT_KIND_LIMIT = (int)LexemEnum.MAX_ID;

		//**********************************************************************
		// Метод:		Analyzer::Process
		// Назначение:	Основной метод лексического анализатора
		//**********************************************************************
		private void Process()
		{
			ActionType ACT = ActionType.SHIFT;
			CProductionEntry oPR = null;
			COperationEntry  oOP = null;
			CStateEntry      oST = null;
			CProductionEntry oPR1 = null;
			COperationEntry  oOP1 = null;

			//  Начальная инициализация
			oState = CGrammarTables.arrStates[0];
			arrStatesStack[m_iStackPos] = CGrammarTables.arrStates[0];
			arrCheckStack [m_iStackPos] = CGrammarTables.arrStates[0];

			arrStmts      [m_iStackPos] = m_iStatementsNum;
			arrElmnts     [m_iStackPos] = m_iElementsNum;

			int i = 0;      // Счетчик итераций в случае ошибок
			iBackupPos = 0;                // Сохранить основные данные
			int iPos = 0;                 // Позиция в стеке

			bool bNextLex1 = false;  // Доп. переменные для обработки
			bool bFunc1 = false;     // результатов условной компиляции
			bool bChkData = false;   // Проверка необходимости обработки данных и кода

			bool bGetToken = true;

			if (m_bNoData || m_bNoCode)
			{
				m_oCU.EnableCheck = true;
			}

			if (!m_oPre.FileOpened)
			{
				m_bExit = true;
				m_bSkipError = true;
			}

			while (!m_bExit)
			{
				//  Новый токен запрашивается только если это не первая итерация
				//  цикла и если был совершен сдвиг или самостоятельный разбор
				//  выделенных полей в режиме синтаксического анализа с запросами,
				//  так как в таком режиме одному токену могут соответствовать
				//  несколько последовательных операций с разными кодами
				//
				//  Кроме того, токен не запрашивается и при свертке, так как
				//  по правилам грамматики для одного и того же состояния и
				//  произвольного токена код операции для свертки и состояние
				//  перехода определяется однозначно
				//
				//  Факт выбора приоритетной операции свертки проверятся следующим образом
				//
				//  Для состояния определяется, нет ли операций свертки с текущим типом
				//  токена при помощи таблицы операций, если такая операция есть, то
				//  выполняется разбор вычисленного левого дерева разбора и вычисляется
				//  новое состояние анализатора, после чего это состояние используется
				//  вместо предыдущего, и для него делается та же проверка, так как для
				//  последующих полей выражения с возможной свертки начинается с неизвестного
				//  в этом состоянии типа токена

				if (bGetToken)
				{
					GetNextToken();
					bGetToken = false;
					bFunc1 = true;
				}

				// The operations table is shared by all states: the entry at the state's base plus
				// the token kind belongs to this state only when its check value matches.
				// Otherwise the state's own default entry is used.
				oOP1 = CGrammarTables.arrOpers[oState.m_iSopr + (int)m_oToken.Kind];

				if (oOP1.m_iCheck != oState.m_iCheck)
				{
					oOP1 = oState;
				}

				//  Для текущего состояния проверяется тип операции для текущего
				//  токена. Если это операция свертки, то осуществляется переход
				//  в новое состояние, после чего дальнейшее определение типа
				//  операции для текущего токена уже будет относиться к новому
				//  состоянию, пока операцией будет свертка
				ACT = oOP1.m_eAction;
				if (bFunc1)
				{
					bFunc1 = false;
					oST = oState;
					oOP = oOP1;

					iPos = m_iStackPos;
					i = 0;
					// Simulates every reduction the current token would trigger, to find out
					// before any handler runs whether the token is finally shifted or is an error.
					// Example: with three states on the stack and a production of two arguments,
					// iPos goes from 3 to 1, the goto state is written at 2, and the check repeats
					// for that state.
					while (oOP.m_eAction == ActionType.REDUCE)
					{
						oPR = CGrammarTables.arrProds[oOP.m_iSprm];
						if (iPos >= oPR.m_iArgsNum)
						{
							iPos -= oPR.m_iArgsNum;
						}
						else
						{
							iPos = 0;
						}

						// The lookahead walks a copy of the state stack (arrCheckStack) so that a
						// chain of reductions can be simulated for the current token without
						// touching arrStatesStack; the real stack changes only when REDUCE is
						// executed below.
						oST = arrCheckStack[iPos];
						oST = CGrammarTables.arrStates
							[CGrammarTables.arrGotos[oST.m_iGotoPos
														+ oPR.m_iGotoOffset]];
						oOP = CGrammarTables.arrOpers[oST.m_iSopr
														+ (int)m_oToken.Kind];

						if (oOP.m_iCheck != oST.m_iCheck)
						{
							oOP = oST;
						}

						iPos++;
						arrCheckStack[iPos] = oST;
						// Bounds the simulated reduction chain at about a hundred steps, so a goto
						// cycle in the tables cannot hang the lookahead.
						if (i > 100)
						{
							break;
						}
						i++;
					}

					if (oOP.m_eAction == ActionType.ERROR)
					{
						if(m_oToken.Kind != LexemEnum.EOF)
						{
							ACT = ActionType.ERROR;
						}
						else  if(i > 1)
						{// EOF в середине/конце выражения - ошибка.
						//			Если не сделать этого, то получится ненужное разворачивание
						//			up EOF...
							ACT = ActionType.ERROR;
						}

						if (m_bNewToken && ACT == ActionType.ERROR)
						{
							m_bNewToken = false;
							if (!m_bSkipError)
							{
								if (m_oToken.Kind != LexemEnum.EOF || !m_bFinish)
								{
									if (m_oMod.CompileMode != ECompileMode.REPORT || m_bReport)
									{

										ReportError(oST);
									}
								}
							}
						}

						bool bExit = false;			//  признак окончания разворачивания
						bool bEOF = false;			//  признак встреченного EOF
						bool bState = false;		//  признак нахождения приемлемого состояния
						int iPos2 = 0;		//  номер позиции в стеке для обработки ошибки

						while (!bState && !bExit && !bEOF)
						{
							iPos2 = iPos;

							// Statement boundaries and closing tokens are always candidates for
							// resynchronisation; any other token is used for recovery only if its
							// kind lies inside the recovery range and outside the gap between the
							// two gap bounds, and THROW never is.
							if (!(m_oToken.Kind == LexemEnum.LABEL
								|| m_oToken.Kind == LexemEnum.SLABEL
								|| m_oToken.Kind == LexemEnum.RLABEL
								|| m_oToken.Kind == LexemEnum.LINEBREAK
								|| m_oToken.Kind == LexemEnum.RPAR
								|| m_oToken.Kind == LexemEnum.SEMICOLON
								|| m_oToken.Kind == LexemEnum.EOF
								|| m_oToken.Kind == LexemEnum.THEN))
							{
								int iKind = (int)m_oToken.Kind;
								if (iKind < RECOVERY_FIRST_KIND
									|| iKind > RECOVERY_LAST_KIND
									|| (iKind > RECOVERY_GAP_LOW && iKind < RECOVERY_GAP_HIGH)
									|| m_oToken.Kind == LexemEnum.THROW)
								{
									bExit = true;
								}
							}

							if (m_oToken.Kind != LexemEnum.EOF)
							{
								// Inside a section that may not be entered, recovery must not look
								// further ahead, so the search is abandoned and the token is
								// skipped.
								if (m_oPre.Sections[m_oPre.CurntLex] != null
									&& !m_oPre.Ins[m_oPre.CurntLex])
								{// Мы в секции и в неё нельзя заглянуть далеко
									bExit = true;
								}

								// Looks down the check stack for the nearest state that has a
								// valid entry for this token; if one is found the outer loop ends
								// with bState set and the token is kept for the ERROR branch.
								while (!bState && !bExit && iPos2 > 0)
								{
									oST = arrCheckStack[iPos2];
									oOP = CGrammarTables.arrOpers
										[oST.m_iSopr + (int)m_oToken.Kind];

									if (oOP.m_iCheck == oST.m_iCheck)
									{ // нашли совместимые состояние и тип
										bState = true;
									}
									else
									{
										iPos2--;
									}
								}

								if (bState)
								{
									continue;
								}

								// No state accepts the token, so it is dropped and the next one is
								// read; the check stack is still restored first.
								bGetToken = true;
								break;
							}

							bEOF = true;
						}

						iPos = m_iStackPos;
						// The simulation may have overwritten arrCheckStack above m_iStackPos, so
						// it is reset from the real stack before any action is taken.
						for (int j = 0; j <= iPos; j++)
						{
							arrCheckStack[j] = arrStatesStack[j];
						}

						if (bGetToken)
						{
							continue;
						}
					}
				}

				switch (ACT)
				{
					case ActionType.SHIFT:
						oState = CGrammarTables.arrStates[oOP1.m_iSprm];  //  новое состояние

						m_iStackPos++;			//  сдвиг указателя в стеке
						arrStatesStack[m_iStackPos]  = oState;
						arrCheckStack[m_iStackPos] = oState;

						// Token slots on the stack are reused; the lexer's current token object is
						// pointed at the slot's old instance before the slot takes the new token,
						// so the two never share one object.
						if (m_arrTokensStack[m_iStackPos] == null)
						{
							m_arrTokensStack[m_iStackPos] = new CTokenInfo();
						}
						m_oPre.Lex.m_oToken = m_arrTokensStack[m_iStackPos];
						m_oPre.Lex.m_oToken.Kind = m_oToken.Kind;

						m_arrTokensStack[m_iStackPos] = m_oToken;

						// Line breaks and semicolons only count lines and leave the end position
						// of the last real token unchanged, so constructs end at their last
						// visible token.
						if (m_oToken.Kind == LexemEnum.LINEBREAK
							|| m_oToken.Kind == LexemEnum.SEMICOLON)
						{
							m_iLines++;
						}
						else
						{
							m_iPositionEnd = m_oToken.PositionEnd;
							m_iLineEnd = m_oToken.LineEnd;
							m_iColumnEnd = m_oToken.ColumnEnd;
						}

						//  запоминаем всё для обработки обновления при встрече пустых полей
						//  LINEBREAK - ключевое слово
						if (m_oToken.Kind == LexemEnum.LINEBREAK)
						{
							iBackupPos = m_iStackPos;
							for (int j = 0; j < iBackupPos; j++)
							{
								arrBackupStates[j] = arrStatesStack[j];
								arrBackupStmts[j]  = arrStmts[j];
								arrBackupElmnts[j] = arrElmnts[j];
							}
						}

						bGetToken = true;
						break;

					case ActionType.REDUCE:
						oPR1 = CGrammarTables.arrProds[oOP1.m_iSprm];
						bChkData = false;
						bNextLex1 = false;

						if (oPR1.m_Handler != null)
						{
							if (m_oMod.CompileMode == ECompileMode.PRAGMA && !m_bPragma)
							{
								if (!(oPR1.m_Handler is line0 || oPR1.m_Handler is label0))
								{
									if (!m_bErrPragma)
									{
										if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
										{
											CWarning.Report(
												ErrorCode.ERR_UNRECOGNIZED_PRAGMA,
												m_arrTokensStack[m_iStackPos].Pos,
												new string[] {m_arrTokensStack[m_iStackPos].ID.Name});
										}
										else
										{
											ReportError(oState);
										}
										m_bErrPragma = true;
									}
									bNextLex1 = true;
								}
							}
							else if (m_oMod.CompileMode == ECompileMode.QUERY && !m_bQuery)
							{
								if (!(oPR1.m_Handler is queryexpr))
								{
									if (!m_bErrQuery)
									{
										ReportError(oState);
										m_bErrQuery = true;
									}
									bNextLex1 = true;
								}
							}
							else if (!m_bInOmitCompile)
							{
								// With data or code generation switched off, only reductions that
								// close bodies, accessors, code blocks, omitted parts or labels
								// still run their handlers in the suppressed part; all others are
								// skipped.
								if ((m_bNoCode && m_bInCode) || (m_bNoData && m_bInData))
								{
									if (oPR1.m_Handler is body1 || oPR1.m_Handler is body2
										|| oPR1.m_Handler is inlineproto1
										|| oPR1.m_Handler is inlinednetproto1
										|| oPR1.m_Handler is getter0 || oPR1.m_Handler is getter1
										|| oPR1.m_Handler is setter0 || oPR1.m_Handler is setter1
										|| oPR1.m_Handler is code0 || oPR1.m_Handler is code1
										|| oPR1.m_Handler is omitcompile0 || oPR1.m_Handler is lablstmt)
									{
										bNextLex1 = false;
									}
									else
									{
										bNextLex1 = true;

										// Skipping one of these declarations also clears the
										// lexer's InProfile flag, which the skipped handler would
										// otherwise have dealt with.
										if (oPR1.m_Handler is simpdecl0
											|| oPR1.m_Handler is basetype0
											|| oPR1.m_Handler is basetype1
											|| oPR1.m_Handler is basetype2
											|| oPR1.m_Handler is view1
											|| oPR1.m_Handler is join1
											|| oPR1.m_Handler is file0
											|| oPR1.m_Handler is key0
											|| oPR1.m_Handler is record1
											|| oPR1.m_Handler is include0
											|| oPR1.m_Handler is include1)
										{
											m_oPre.Lex.InProfile = false;
										}
									}

								}
							}

							if (!bNextLex1)
							{
								// Outside any section every handler runs. Inside a section,
								// handlers run only if the section is entered, or for the section
								// rule itself; while m_bIncludeNamespace is set, the namespace
								// directives run first and any other rule switches that mode off
								// and suppresses errors.
								if (m_oPre.Sections[m_oPre.CurntLex] == null)
								{
									oPR1.m_Handler.Call(this);
									bChkData = true;
								}
								else
								{
									if (m_bIncludeNamespace)
									{
										if (oPR1.m_Handler is namespacedir0
											|| oPR1.m_Handler is namespacedir1
											|| oPR1.m_Handler is namespacedir2)
										{
											oPR1.m_Handler.Call(this);
											bChkData = true;
										}
										else
										{
											m_bSkipError = true;
											m_bIncludeNamespace = false;
										}
									}

									if (!bChkData)
									{
										if (m_oPre.Ins[m_oPre.CurntLex])
										{
											oPR1.m_Handler.Call(this);
											bChkData = true;
										}
										else if (oPR1.m_Handler is section)
										{
											oPR1.m_Handler.Call(this);
											bChkData = true;
										}
									}
								}
							}
						}

						// Pops the production's arguments, clamped at the bottom so a malformed
						// table entry cannot make the position negative, then pushes the goto
						// state.
						if (m_iStackPos >= oPR1.m_iArgsNum)
						{
							m_iStackPos -= oPR1.m_iArgsNum;
						}
						else
						{
							m_iStackPos = 0;
						}

						oState = arrStatesStack[m_iStackPos];
						oState = CGrammarTables.arrStates[
							CGrammarTables.arrGotos[oState.m_iGotoPos + oPR1.m_iGotoOffset]];

						m_iStackPos++;
						arrStatesStack[m_iStackPos] = oState;
						arrCheckStack [m_iStackPos] = oState;

						// The statement and element counters are recorded for every pushed state
						// so that error recovery can cut both arrays back to the length they had
						// when that state was entered.
						arrStmts  [m_iStackPos] = m_iStatementsNum; // сделано только для RETURN
						arrElmnts [m_iStackPos] = m_iElementsNum;

						// After a reduction the same token is examined again in the new state.
						bGetToken = false;
						break;

					case ActionType.ACCEPT:
						m_bExit = true;
						break;

					case ActionType.ERROR:
						int iPos1 = 0;
						bool bState1 = false;

						iPos1 = m_iStackPos;
						// Finds the deepest state, from the top down, that can accept the current
						// token; the parse resumes from there.
						while (!bState1 && iPos1 > 0)
						{
							oST = arrStatesStack[iPos1];
							oOP = CGrammarTables.arrOpers[oST.m_iSopr + (int)m_oToken.Kind];

							if (oOP.m_iCheck == oST.m_iCheck)
							{
								// нашли совместимые состояние и тип
								bState1 = true;
							}
							else
							{
								iPos1--;
							}
						}

						if (m_oToken.Kind == LexemEnum.EOF)
						{ // вечор был конец файла
							m_bExit = true;
						}

						if (!m_bExit)
						{
							if (bState1)
							{
								// восстановить 1) указатель стека
								// 2) состояния до последнего LINEBREAK'а
								if (iBackupPos != 0 && m_oToken.Kind == LexemEnum.LINEBREAK)
								{
									m_iStackPos = iBackupPos - 1;
									for (int j = 0; j < iBackupPos; j++)
									{
										arrStatesStack[j] = arrBackupStates[j];
										arrCheckStack[j]  = arrBackupStates[j];
										arrStmts[j] =  arrBackupStmts[j];
										arrElmnts[j] = arrBackupElmnts[j];
									}
									iBackupPos = 0;
								}
								else
								{
									m_iStackPos = iPos1;
								}

								oState = arrStatesStack[m_iStackPos];

								// The statements and elements built above the resume point are
								// dropped by resetting the counters to the values saved for that
								// state.
								m_iStatementsNum = arrStmts[m_iStackPos];
								m_iElementsNum = arrElmnts[m_iStackPos];

								bGetToken = false;
							}
							else
							{
								bGetToken = true;
							}

							// Remembers the token index of the error; ReportError will not report
							// another error within the next three tokens unless the token kind is
							// below the report limit.
							m_iIndex = m_oToken.Index;
						}

						m_bInOmitCompile = false;
						break;
				}
			} // while

			// Обработка CLOSE PROGRAM при переполнении стека
			if (!m_bFinish)
			{
				CGrammarTables.arrProds[0].m_Handler.Call(this);
			}

			// These collections hold per-file state and are emptied so that the next file analysed
			// starts without them.
			m_arrProcedures.Clear();
			m_htNamespaces.Clear();
			m_htMethods.Clear();

			if (m_arrComments != null)
			{
				m_arrComments.Clear();
			}

			m_oCU.EnableCheck = false;
		}
		public override void Cleanup()
		{
			m_oPre.Cleanup();
			m_oMod = null;
			m_oName = null;
			m_oPre = null;
			m_oReport = null;
			arrStmts = null;
			arrElmnts = null;
			arrStatesStack = null;
			arrCheckStack = null;
			arrBackupStates = null;
			arrBackupStmts = null;
			arrBackupElmnts = null;
			m_arrStatements = null;
			m_arrElements = null;
			m_arrTokensStack = null;
			m_htIncludePaths.Clear();
		}
		public void GetNextToken()
		{
			m_bNewToken = true;
			m_oToken = m_oPre.GetToken();

			// In a program or member file, the words PROGRAM and MEMBER are keywords only at the
			// start; in column 1 they become a label whose kind depends on whether PROCEDURE,
			// ROUTINE or something else follows, and elsewhere they become an identifier.
			if (m_bIsProgram || m_bIsMember)
			{
				if (m_oToken.Kind == LexemEnum.PROGRAM
					|| m_oToken.Kind == LexemEnum.MEMBER)
				{
					if (m_oToken.Column == 1)
					{
						if (m_oPre.TokenNext.Kind == LexemEnum.PROCEDURE)
						{
							m_oToken.Kind = LexemEnum.SLABEL;
						}
						else if (m_oPre.TokenNext.Kind == LexemEnum.ROUTINE)
						{
							m_oToken.Kind = LexemEnum.RLABEL;
						}
						else
						{
							m_oToken.Kind = LexemEnum.LABEL;
						}

					}
					else
					{
						m_oToken.Kind = LexemEnum.ID;
					}
				}
			}

			// Any identifier that names a program-level equate is recorded once in the module's
			// used equates, so that only referenced constants from other files are carried over.
			if (m_oToken.Kind == LexemEnum.ID
				|| (m_oToken.ID != null && m_oToken.ID.Kind == LexemEnum.ID))
			{
				CEquateInfo oEquate1 = (CEquateInfo) m_htProgEquates[m_oToken.ID.NameUp];
				if (oEquate1 != null && !m_oMod.UsedEquates.Contains(m_oToken.ID.NameUp))
				{
					m_oMod.UsedEquates.Add(m_oToken.ID.NameUp, oEquate1);
				}
			}

			// From working only in CODE section
			if (m_oToken.Kind == LexemEnum.FROM && !m_bInCode)
			{
				m_oToken.Kind = LexemEnum.ID;
			}

			//  У лексемы типа LINEBREAK текущие значения строки и конечной
			//  позиции в строке указывает на строку, содержащую символ #13,
			//  а не символ #10
			if (m_oToken.Kind == LexemEnum.LINEBREAK)
			{
				m_oToken.Line--;
				m_oToken.LineEnd = m_oToken.Line;
			}
			else if (m_iErrLine < m_oToken.Line)
			{
				m_bErrToken = false;
			}

			if (m_bErrToken)
			{
				m_iErrCol = m_oToken.Column;
				m_iErrLine = m_oToken.Line;
				m_bErrToken = false;
			}

			// When the next token is the EOF of an included file, the file is closed here, before
			// its EOF reaches the parser.
			if (m_oPre.TokenNext.Kind == LexemEnum.EOF
				&& m_oPre.RecursPos > 0)
			{ // конец включаемого файла
				if (m_oPre.Sections[m_oPre.CurntLex] != null
					&& !m_oPre.Ins[m_oPre.CurntLex])
				{// закрываем секцию в конце файла
					CError.Report(
						ErrorCode.ERR_RESERVED_WORD,
						m_posIncFile,
						new string[] { m_sIncSection });
				}

				if (m_oMod.CompileMode == ECompileMode.PRAGMA
					|| m_oMod.CompileMode == ECompileMode.QUERY)
				{
					m_oMod.CompileMode = (m_posCursor == null)
										 ? ECompileMode.NORMAL
										 : ECompileMode.REPORT;

					if ((m_bErrPragma || m_bErrQuery) && iBackupPos != 0)
					{
						// Ошибки в описании прагмы или запроса
						//  Очищаем всё самостоятельно выделенное
						m_iStackPos = iBackupPos - 1;
						for (int j = 0; j < iBackupPos; j++)
						{
							arrStatesStack[j] = arrBackupStates[j];
							arrCheckStack[j]  = arrBackupStates[j];
							arrStmts[j] =  arrBackupStmts[j];
							arrElmnts[j] = arrBackupElmnts[j];
						}

						oState = arrStatesStack[m_iStackPos];
					}
				}

				m_oPre.RemoveLexer();
				m_bSkipError = false;
			}
		}
		private  void ReportError(CStateEntry oState)
		{
			m_bErrToken = true;

			// Only the first error at or before a column on a line is reported; later errors to
			// the right on the same line are treated as follow-on errors.
			if (m_iErrLine == m_oToken.Line && m_iErrCol <= m_oToken.Column)
			{
				return;
			}

			m_iErrCol = m_oToken.Column;
			m_iErrLine = m_oToken.Line;

			// Tokens with kinds at or above the report limit are reported only if at least three
			// tokens have passed since the last recovery.
			if ((int)m_oToken.Kind < REPORT_KIND_LIMIT || m_iIndex + 3 <= m_oToken.Index)
			{// Сначала смотрим, что не было синтаксической ошибки
				// In files that are neither a program nor a member, an error at EOF is not
				// reported.
				if (m_bIsProgram || m_bIsMember
					|| (!m_bIsProgram && !m_bIsMember && m_oToken.Kind != LexemEnum.EOF))
				{
					GetErrorMessage();
					// Формируется сообщение об ошибке
					// Определять типы уже не нужно, так
					// как правильный
					// тип токена определяется на ранних стадиях
					// синтаксического
					// анализа, а следующие операции сверток его не меняют
					// Есть только один нюанс: для ключевых слов, которые
					// могут употребляться как имена полей, синтаксический
					// анализатор не сообщает об ошибке, а переходит к
					// обработке правил разбора для IDENT, но точное
					// местоположение такой ошибки на текущей строке можно
					// определить следующим образом - поместить в конец её
					// список, в соответствующий список игнорирования (любой
					// из четырёх) и для каждого такого ключевого слова
					// переопределить этот список, так как в режиме
					// игнорирования левая рекурсия не работает
					// Остальные ошибки распознавания токенов определяются
					// в лексическом анализаторе
					CError.Report(ErrorCode.ERR_UNEXPECTED_TOKEN, m_oToken.Pos, new string[] { m_strErr });
				}
			}
		}


		//**********************************************************************
		// Метод:		Analyzer::GetErrorMessage
		// Назначение:	Формирует текст сообщения о неожиданной лексеме
		//**********************************************************************
		private  void GetErrorMessage()
		{
			//  Формируется сообщение об ошибке
			string strErr1 = "Unexpected ";
			string strToken = string.Empty;
			string m_strErr2 = string.Empty;

			//  Определить обработку тех полей, тип лексемы которых не соответствует
			//  грамматике, но ошибка встречена после применившегося правила свертки
			//  В таких правилах выполняется вывод сообщений об ошибке и работа
			//  продолжается как обычно. При обработке только вывод сообщений об
			//  ошибках определить не удатся, так как конечное сочетание может быть и
			//  правильным. Хотя можно считать правильным такое сочетание, при котором
			//  передается совокупность анализатору именно в этом сочетании
			//
			//  Решение заключается в изменении типа токена для данного случая перед
			LexemEnum LEX = m_oToken.Kind;
			switch (LEX)
			{
				// A semicolon that carries an identifier is described by that identifier's kind.
				case LexemEnum.SEMICOLON:
					if (m_oToken.ID != null)
					{
						LEX = m_oToken.ID.Kind;
					}
					break;
				case LexemEnum.END:
					// An END token less than three characters long is reported as a dot.
					if(m_oToken.ColumnEnd - m_oToken.Column < 3)
					{
						LEX = LexemEnum.DOT;
					}
					break;
			}
			//	выдачей сообщения

			switch (LEX)
			{
				case LexemEnum.ID:
					strToken = "identifier ";
					break;
				case LexemEnum.LABEL:
					strToken = "label ";
					break;
				case LexemEnum.SLABEL:
					strToken = "procedure label ";
					break;
				case LexemEnum.RLABEL:
					strToken = "routine label ";
					break;
				case LexemEnum.INT:
					strToken = "integer ";
					break;
				case LexemEnum.REAL:
					strToken = "real ";
					break;
				case LexemEnum.DECIMAL:
					strToken = "decimal ";
					break;
				case LexemEnum.STR:
					strToken = "string ";
					break;
				case LexemEnum.PICT:
					strToken = "picture ";
					break;
				case LexemEnum.LPAR:
				case LexemEnum.RPAR:
				case LexemEnum.LBRA:
				case LexemEnum.RBRA:
				case LexemEnum.COMMA:
				case LexemEnum.LT:
				case LexemEnum.GT:
				case LexemEnum.LCURL:
				case LexemEnum.RCURL:
				case LexemEnum._LT_:
				case LexemEnum._GT_:
					strToken = "delimiter ";
					break;
				case LexemEnum.COLON:
					strToken = "connecter ";
					break;
				case LexemEnum.SEMICOLON:
					strToken = "terminator ";
					break;
				case LexemEnum.PSEP:
				case LexemEnum.DOT:
					strToken = "terminator or connecter ";
					break;
				case LexemEnum.PLUS:
				case LexemEnum.MINUS:
				case LexemEnum.MUL:
				case LexemEnum.DIV:
				case LexemEnum.MOD:
				case LexemEnum.POW:
				case LexemEnum.CAT:
				case LexemEnum.LAMBDA:
					strToken = "operator ";
					break;
				case LexemEnum.EQ:
				case LexemEnum.AEQ:
				case LexemEnum.DAS:
					strToken = "assignment ";
					break;
				case LexemEnum.LINEBREAK:
					break;
				case LexemEnum.EOF:
					break;
				default:
					// Kinds from RECORD to INSTANCE in the enum are reported as reserved keywords,
					// all others as tokens.
					if (LEX < LexemEnum.RECORD || LEX > LexemEnum.INSTANCE)
					{
						strToken = "token ";
					}
					else
					{
						strToken = "reserved keyword ";
					}

					break;
			}

			switch (LEX)
			{
				case LexemEnum.EOF: m_strErr2 = "end of file"; break;
				case LexemEnum.ID: m_strErr2 = "'" + m_oToken.ID.Name + "'"; break;
				case LexemEnum.LABEL:
				case LexemEnum.SLABEL:
				case LexemEnum.RLABEL: m_strErr2 = "'" + m_oToken.ID.Name + "'"; break;
				case LexemEnum.INT:
				case LexemEnum.REAL:
				case LexemEnum.DECIMAL: m_strErr2 = "value " + m_oToken.Data.ToString(); break;
				case LexemEnum.STR:
				case LexemEnum.PICT: m_strErr2 = "'" + m_oToken.Data.ToString() + "'"; break;
				case LexemEnum.LINEBREAK: m_strErr2 = "end of line"; break;
				case LexemEnum.LPAR: m_strErr2 = "("; break;
				case LexemEnum.RPAR: m_strErr2 = ")"; break;
				case LexemEnum.LBRA: m_strErr2 = "["; break;
				case LexemEnum.RBRA: m_strErr2 = "]"; break;
				case LexemEnum.COMMA: m_strErr2 = ","; break;
				case LexemEnum.COLON: m_strErr2 = ":"; break;
				case LexemEnum.PLUS: m_strErr2 = "+"; break;
				case LexemEnum.MINUS:
				case LexemEnum.LAMBDA: m_strErr2 = "-"; break;
				case LexemEnum.MUL: m_strErr2 = "*"; break;
				case LexemEnum.DIV: m_strErr2 = "/"; break;
				case LexemEnum.MOD: m_strErr2 = "%"; break;
				case LexemEnum.POW: m_strErr2 = "^"; break;
				case LexemEnum.LT:
				case LexemEnum._LT_: m_strErr2 = "<"; break;
				case LexemEnum.GT:
				case LexemEnum._GT_: m_strErr2 = ">"; break;
				case LexemEnum.EQ: m_strErr2 = "="; break;
				case LexemEnum.CAT: m_strErr2 = "&"; break;
				case LexemEnum.AEQ: m_strErr2 = "&="; break;
				case LexemEnum.DAS: m_strErr2 = ":=:"; break;
				case LexemEnum.LCURL: m_strErr2 = "{"; break;
				case LexemEnum.RCURL: m_strErr2 = "}"; break;
				case LexemEnum.PSEP: m_strErr2 = "$"; break;
				case LexemEnum.DOT: m_strErr2 = "."; break;
				case LexemEnum.SEMICOLON: m_strErr2 = ";"; break;

				default: m_strErr2 = LEX.ToString(); break;
			}

			m_strErr = strErr1 + strToken + m_strErr2;
			m_strErr = strErr1 + strToken + m_strErr2;
		}
		//**********************************************************************
		// Метод:		Analyzer::AddObject
		// Назначение:	добавление нового элемента в массив элементов
		//				для дальнейшего построения СПД
		//**********************************************************************
		private int AddObject(CASTElement oObj)
		{
			// Expressions never take pending comments; those comments stay for the next
			// non-expression node.
			if(!(oObj is CASTExpression))
			{// комментарии в элементы не добавляются
				AddComments(oObj);
			}

			// Attributes parsed just before a declaration sit at the top of the element array.
			// They are moved into the declaration and the array is cut back to the last
			// non-attribute element, so each attribute is stored only in the declaration.
			if(oObj is CASTDeclaration && !(oObj is CASTParameterDecl))
			{
				CASTDeclaration oDecl = (CASTDeclaration) oObj;

				// Необходимо найти атрибуты поля декларации (но не модуля),
				// если они были
				for (int i = m_iElementsNum - 1; i > -1; i--)
				{
					if (! (m_arrElements[i] is CASTAttribute))
					{
						for (int j = i + 1; j < m_iElementsNum; j++)
						{
							m_arrElements[j].InitParent = m_oName;
							if (!oDecl.AttributesExists)
							{
								oDecl.Attributes = new CASTAttributeCollection();
							}
							oDecl.Attributes.Add((CASTAttribute) m_arrElements[j]);
							m_arrElements[j].InitParent = oDecl;
						}
						m_iElementsNum = i+1;
						break;
					}
				}
			}

			int nSize = m_iElementsNum;

			if (m_oMod.CompileMode != ECompileMode.PRAGMA)
			{
				// The list is grown with nulls so that the slot at the current count exists before
				// it is assigned.
				while (m_arrElements.Count < m_iElementsNum + 1)
				{
					m_arrElements.Add(null);
				}

				//  Узлы дерева элементов добавляются в массив в оттранслированном
				//  виде, то есть в том порядке, в котором требуется генерация
				//  кода для каждого из них, а расположение согласно дереву разбора
				//  достигается при помощи указателей на родительский и дочерние узлы
				m_arrElements[m_iElementsNum] = oObj;
				m_iElementsNum++;
			}

			return nSize;
		}

		//**********************************************************************
		// Метод:		Analyzer::AddStatement
		// Назначение:	добавление нового оператора в массив операторов
		//				для дальнейшего построения СПД
		//**********************************************************************
		private void AddStatement(int nPos)
		{
			m_arrStatements[m_iStatementsNum] = nPos;
			m_iStatementsNum++;
		}
		//**********************************************************************
		// Метод:		Analyzer::AddComments
		// Назначение:	добавляет комментарии к объекту
		//**********************************************************************
		private void AddComments(CASTElement oObj)
		{
			// Types and attributes never take comments. All pending comments are attached to one
			// node and the list is then emptied; outside REPORT mode a comment is attached only
			// when it lies on or above the node's line.
			if (!(oObj is CASTType || oObj is CASTAttribute)
				&& m_arrComments != null && m_arrComments.Count > 0
				)
			{
				CCommentInfoPos oInfo;
				for (int i = 0, iLength = m_arrComments.Count; i < iLength; i++)
				{
					oInfo = (CCommentInfoPos) m_arrComments[i];
					if (m_oMod.CompileMode == ECompileMode.REPORT
						|| oObj.Pos.Line >= oInfo.Pos.Line)
					{
						oObj.AddComment(oInfo.Comment, oInfo.Pos);
					}
				}
				m_arrComments.Clear();
			}
		}

		//**********************************************************************
		// Метод:		Analyzer::AddData
		// Назначение:	Добавляет данные (не процедуры, не функции и не
		//				классы) к описаниям пространства имён в модуле
		//**********************************************************************
		private void AddData(CASTNamespace oName)
		{
			// The elements added after the last recorded statement are the data belonging to the
			// namespace; this needs at least one recorded statement.
			for (int i = m_arrStatements[m_iStatementsNum-1]+1; i < m_iElementsNum; i++)
			{
				if(m_oMod.CompileMode == ECompileMode.NORMAL)
				{
					m_arrElements[i].InitParent = oName;
					oName.AddChild(m_arrElements[i], m_oMod, ref m_bAddName);
				}
				AddComments(m_arrElements[i]);
			}
		}
		//**********************************************************************
		// Метод:		AddEquate
		// Назначение:	Добавляет константу в словарь описанных констант
		//**********************************************************************
		private void AddEquate(string sName, CEquateInfo oEquate, bool bExist, CASTPosition oPos)
		{
			CEquateInfo oCur = oEquate;
			string strName = string.Empty;

			if (bExist)
			{
				CWarning.Report(
					ErrorCode.WARN_EQUATE_EXISTS,
					oPos,
					new string[] { sName });
			}

			// Follows a chain of equates that are defined as other equates, until a value, an
			// unknown name or an equate that names itself is reached, so the name is stored with
			// its final value. Example: A EQUATE(B) with B EQUATE(5) stores A with B's entry.
			while (oCur.Kind == LexemEnum.ID)
			{
				strName = oCur.NameUp;

				if (m_htProgEquates.ContainsKey(strName))
				{
					oCur = (CEquateInfo) m_htProgEquates[strName];
				}
				else if (m_htEquates.ContainsKey(strName))
				{
					oCur = (CEquateInfo) m_htEquates[strName];
				}
				else
				{
					break;
				}

				if (oCur.Kind == LexemEnum.ID
					&& strName.Equals(
					oCur.NameUp,
					StringComparison.CurrentCultureIgnoreCase))
				{
					break;
				}
			}

			string sVar1 = CLexAnalyzer.GetID(sName).NameUp;

			//  Добавляется только константа, описанная в текущем файле. Полное
			//  множество констант и переменных будет формироваться в модуле,
			//  из внешних файлов и модулей будут добавлены только используемые
			if (m_oMod.CompileMode != ECompileMode.REPORT || !m_sFile.Equals(oPos.File, StringComparison.CurrentCultureIgnoreCase))
			{
				if (m_bGlobalEquates)
				{
					if (m_htProgEquates.ContainsKey(sVar1))
					{
						m_htProgEquates.Remove(sVar1);
					}

					m_htProgEquates.Add(sVar1, (oCur == oEquate) ? oEquate : oCur);
				}
				else
				{
					if (m_htEquates.ContainsKey(sVar1))
					{
						m_htEquates.Remove(sVar1);
					}

					m_htEquates.Add(sVar1, (oCur == oEquate) ? oEquate : oCur);
				}
			}
		}
		//**********************************************************************
		// Метод:		AddEquates
		// Назначение:	Добавляет константы в глобальные вектор
		//				при компиляции программы и именное пространство при
		//				компиляции модуля из включенных файлов
		//**********************************************************************
		private void AddEquates(CASTPosition oPos, bool bProgram)
		{
			// From here on, equates go into the program-wide table.
			m_bGlobalEquates = true;
			if (bProgram)
			{
				m_htProgEquates.Clear();
			}

			// The standard equates are included only once, when the program table is still empty
			// and no class is being searched for.
			if(!m_bFindClass && m_htProgEquates.Count == 0)
			{
				m_oPre.IncludeEquates(oPos);
			}

			if(m_htCmdLinEquates == null)
			{
				m_htCmdLinEquates = new Hashtable();
			}

			string name;
			// Command-line equates are added last so they override equates of the same name, and
			// they are always stored as integers.
			foreach(string cl in m_htCmdLinEquates.Keys)
			{
				name = CLexAnalyzer.GetID(cl).NameUp;
				if(m_htProgEquates.ContainsKey(name))
				{
					m_htProgEquates.Remove(name);
				}

				m_htProgEquates.Add(name,
					new CEquateInfo(
					LexemEnum.INT,
					m_htCmdLinEquates[cl],
					string.Empty,
					m_htCmdLinEquates[cl].ToString()));
			}
		}
		//**********************************************************************
		// Метод:		Analyzer::finish
		// Назначение:	Заключительный этап анализа. Есть только в
		//				CASTProgramDecl и CASTModuleDecl
		//**********************************************************************
		public void finish()
		{
			m_oMod.Program = m_sProgram;
			// Значения для режима построчной отладки
			m_oMod.LastIndex = m_oToken.Index;

			// If every namespace declaration was skipped, the module's namespace is attached here
			// so the tree still has its root.
			if (!m_bAddName)
			{ // Если игнорировались все объявления CLASS, MEMBER и т.д.
				m_bAddName = true;
				m_oName.Added = true;
				m_oName.InitParent = m_oMod;
				m_oMod.AddChild(m_oName);
			}

			if (m_oMod.CompileMode == ECompileMode.NORMAL)
			{
				if (m_arrProcedures.Count > 0)
				{
					for (int i = 0, n = m_arrProcedures.Count; i < n; i++)
					{
						m_arrProcedures[i].InitParent = m_oName;
						if (!m_oName.ProceduresExists)
						{
							m_oName.Procedures = new CASTProcedureCollection();
						}
						m_oName.Procedures.Add(
							m_arrProcedures[i]);
					}
				}

				// Resolve inline method calls
				foreach (CASTProcedureDefinition oDef in m_arrProcedures)
				{
					CASTProcedureDecl oDecl;
					// NOTE: Class methods aren't checked for param names
					if (oDef.ChunkName != null
						&& m_htMethods.TryGetValue(oDef.ChunkName, out oDecl)
						&& oDecl != null
						&& oDecl.Parameters.Count == oDef.Parameters.Count
						&& !oDecl.Name
						.StartsWith(CIDInfo.m_strGET, StringComparison.CurrentCultureIgnoreCase)
						&& !oDecl.Name
						.StartsWith(CIDInfo.m_strSET, StringComparison.CurrentCultureIgnoreCase)
						&& CheckParams(oDef, oDecl))
					{
						oDecl.ResolvedElement = oDef;
						oDef.ResolvedElement = oDecl;
						oDef.InlineCompatible = true;
					}
				}
			}

			m_bFinish = true;
			m_bExit = true;
		}

		//**********************************************************************
		// Метод:		Analyzer::CheckParams
		// Назначение:	Проверяет параметры функции на совместимость
		//**********************************************************************
		public bool CheckParams(CASTProcedureDefinition oDef, CASTProcedureDecl oDecl)
		{
			// Compares parameters pairwise up to the declaration's count; the caller checks first
			// that both counts are equal. The result is true only when no pair differed.
			int i = 0, n = oDecl.Parameters.Items.Count;
			for (; i < n; i++)
			{
				CASTParameterDecl oDeclParam
					= (CASTParameterDecl) oDecl.Parameters.Items[i];
				CASTParameterDecl oDefParam
					= (CASTParameterDecl) oDef.Parameters.Items[i];
				if (oDeclParam.Type == null
					|| oDefParam.Type == null
					|| !oDeclParam.Type.Name
					.Equals(oDefParam.Type.Name,
					StringComparison.CurrentCultureIgnoreCase)
					|| oDeclParam.ByRef != oDefParam.ByRef
					|| oDeclParam.IsOut != oDefParam.IsOut
					|| oDeclParam.Type.IsReference != oDefParam.Type.IsReference
					|| oDeclParam.Type.Dimensions != oDefParam.Type.Dimensions)
				{
					break;
				}
			}

			if (i == n)
			{
				return true;
			}

			return false;
		}
		// Обработка элементов выреза дерева разбора
		public void program0()
		{
			// Production handler for PROGRAM: marks the module as a program and reloads the
			// program equates, clearing any earlier ones.
			m_oMod.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);
			m_oMod.IsProgram = true;
			m_oName.BodyReg = m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
			m_bSkipError = false;

			m_bIsProgram = true;

			// Добавление комменториев к ключевому слову PROGRAM
			AddComments(m_oName);
			// Добавление констант из командной строки
			AddEquates(m_oMod.Pos, true);
		}

		public void program1()
		{
			mcode(m_arrTokensStack[m_iStackPos]);
		}

		public void program2()
		{
			// The program and member variants differ only in where the keyword token lies on the
			// stack: at the top, two below, or three below with the program name string just under
			// the top.
			mcode(m_arrTokensStack[m_iStackPos - 2]);
		}

		public void program3()
		{
			if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR)
			{
				m_sProgram = m_arrTokensStack[m_iStackPos - 1].StrData;
			}

			mcode(m_arrTokensStack[m_iStackPos - 3]);
		}

		public void mcode(CTokenInfo oToken)
		{
			m_oMod.Reg = oToken.Reg(m_arrTokensStack[m_iStackPos]);
			m_oName.InitParent = m_oMod;
			m_oName.BodyReg = oToken.BodyReg(m_arrTokensStack[m_iStackPos]);
			m_bSkipError = false;
			m_bIsMember = true;

			// Добавление комменториев к ключевому слову MEMBER
			AddComments(m_oName);

			// Добавление констант из файла ClarionCs.clw и тех, которые из пользовательских
			// подключений в файле модуля перед #{MODULE}
			if (m_htProgEquates.Count == 0)
			{
				AddEquates(m_oMod.Pos, false);
			}
		}

		public void line0()
		{
			m_bPragma = true;
		}
	}
}
