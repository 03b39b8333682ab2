/*
 * Parser actions that run when a declaration block ends: each one takes the flat elements that
 * follow the innermost open statement, attaches them to that statement's AST node, and then
 * shortens the element list. They all share one set of state. m_arrElements is a flat list of
 * parsed elements holding m_iElementsNum live entries. m_arrStatements is a stack of element
 * indexes, one for each open container, with m_iStatementsNum entries. m_arrTokensStack, read at
 * m_iStackPos, supplies the end positions. After a container is closed and popped, the new
 * innermost statement (a procedure, routine or namespace) takes the results, and the list is cut
 * back to end just after that statement's element. Map, module, .NET attribute and label rules
 * follow the same stacks with their own steps.
 */
using System;
using System.Collections;
using Clarion;
using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
	public partial class CAnalyzer : CASTElement
	{
		#region Declaration

		/// <summary>
		/// Closes a FILE and, when it is still open, its record group. The group is handled first,
		/// so that it sits as the last element when the file gathers its children. Example: a
		/// procedure at element 3, the file at 4, a group at 6, another element at 5, fields at 7
		/// and 8, and m_iElementsNum 9. The group takes 7 and 8 and the count drops to 7. The file
		/// takes 5 and 6 and the count drops to 5. The procedure then takes element 4 if it is a
		/// CASTDeclaration, and the count ends at 4.
		/// </summary>
		public void filedecl()
		{
			// With at most one open statement there is no enclosing statement to read at
			// m_iStatementsNum - 1 after a pop, so nothing is done.
			if (this.m_iStatementsNum <= 1)
				return;
			CASTElement cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			// If the innermost statement is the file itself rather than a group, ERR_EndMissed is
			// reported at the file's position. The file is then still closed by the block below,
			// because the element read again there is the same file.
			if (cASTElement is CASTFileDecl)
			{
				CError.Report(ErrorCode.ERR_EndMissed, cASTElement.Pos);
			}
			else if (cASTElement is CASTGroupDecl)
			{
				CASTGroupDecl cASTGroupDecl = (CASTGroupDecl)cASTElement;
				// Every element after the group's own slot, up to the live count, becomes a child.
				// InitParent is set to m_oName while AddChild runs and only afterwards to the
				// container, as in most child attachments in this file.
				for (int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; i < this.m_iElementsNum; i++)
				{
					this.m_arrElements[i].InitParent = this.m_oName;
					cASTGroupDecl.AddChild(this.m_arrElements[i]);
					this.m_arrElements[i].InitParent = cASTGroupDecl;
				}
				// A group closed here is flagged as the record. Its body end comes from the token
				// two below the top of the stack, while the file further down uses the top token.
				cASTGroupDecl.IsRecord = true;
				cASTGroupDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos - 2].PositionEnd;
				cASTGroupDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos - 2].LineEnd;
				cASTGroupDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos - 2].ColumnEnd;
				// Popping the statement and setting the count to the group's index + 1 drops the
				// group's children from the flat list but keeps the group itself, so the file loop
				// below picks it up.
				this.m_iStatementsNum--;
				this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
				this.m_iElementsNum++;
				this.AddComments(cASTGroupDecl);
			}
			// The innermost statement is read again because a pop above may have changed it.
			cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTFileDecl)
			{
				CASTFileDecl cASTFileDecl = (CASTFileDecl)cASTElement;
				for (int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; i < this.m_iElementsNum; i++)
				{
					this.m_arrElements[i].InitParent = this.m_oName;
					cASTFileDecl.AddChild(this.m_arrElements[i]);
					this.m_arrElements[i].InitParent = cASTFileDecl;
				}
				cASTFileDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
				cASTFileDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
				cASTFileDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
				this.m_iStatementsNum--;
				this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
				this.m_iElementsNum++;
				this.AddComments(cASTFileDecl);
			}
			cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			// Only CASTDeclaration elements are moved into an enclosing procedure or routine; any
			// other element left in range is discarded by the cut at the end.
			if (cASTElement is CASTProcedureDefinition)
			{
				CASTProcedureDefinition cASTProcedureDefinition = (CASTProcedureDefinition)cASTElement;
				for (int j = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; j < this.m_iElementsNum; j++)
				{
					if (this.m_arrElements[j] is CASTDeclaration)
					{
						this.m_arrElements[j].InitParent = this.m_oName;
						cASTProcedureDefinition.AddChild(this.m_arrElements[j]);
						this.m_arrElements[j].InitParent = cASTProcedureDefinition;
					}
				}
			}
			else if (cASTElement is CASTRoutineDefinition)
			{
				CASTRoutineDefinition cASTRoutineDefinition = (CASTRoutineDefinition)cASTElement;
				for (int k = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; k < this.m_iElementsNum; k++)
				{
					if (this.m_arrElements[k] is CASTDeclaration)
					{
						this.m_arrElements[k].InitParent = this.m_oName;
						cASTRoutineDefinition.AddChild(this.m_arrElements[k]);
						this.m_arrElements[k].InitParent = cASTRoutineDefinition;
					}
				}
			}
			else
			{
				// Under a namespace the results are handed to AddData instead of being attached
				// here.
				if (cASTElement is CASTNamespace)
				{
					this.AddData((CASTNamespace)cASTElement);
				}
			}
			// Whatever branch ran, the list now ends right after the enclosing statement's
			// element, so no closed element is seen a second time.
			this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
			this.m_iElementsNum++;
		}

		/// <summary>
		/// Closes a window-style container in the same way as filedecl, with two differences. In
		/// REPORT compile mode it may record the container for the cursor. Declarations go into an
		/// enclosing procedure or routine only in CompileMode NONE.
		/// </summary>
		public void appdecl()
		{
			if (this.m_iStatementsNum <= 1)
				return;
			CASTElement cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTWindowContainerDecl)
			{
				CASTWindowContainerDecl cASTWindowContainerDecl = (CASTWindowContainerDecl)cASTElement;
				int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1;
				while (i < this.m_iElementsNum)
				{
					this.m_arrElements[i].InitParent = this.m_oName;
					cASTWindowContainerDecl.AddChild(this.m_arrElements[i]);
					this.m_arrElements[i].InitParent = cASTWindowContainerDecl;
					i++;
				}
				cASTWindowContainerDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
				cASTWindowContainerDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
				cASTWindowContainerDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
				this.m_iStatementsNum--;
				this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
				this.m_iElementsNum++;
				// This check runs only while m_bReport is set, in REPORT mode, and with a known
				// cursor position.
				if (this.m_bReport && this.m_oMod.CompileMode == ECompileMode.REPORT && this.m_posCursor != null)
				{
					// A cursor on or before the container's last line selects it. Parsing is then
					// flagged to stop through m_bExit, m_oReport keeps the container, and the
					// container is also added to m_oName.
					if (this.m_posCursor.Line <= cASTWindowContainerDecl.BodyReg.LineEnd)
					{
						this.m_bExit = true;
						this.m_oReport = cASTWindowContainerDecl;
						cASTWindowContainerDecl.InitParent = this.m_oName;
						this.m_oName.AddChild(cASTWindowContainerDecl, this.m_oMod, ref this.m_bAddName);
					}
					// m_bReport is cleared whether or not the cursor matched, so only the first
					// such container closed after it was set is checked.
					this.m_bReport = false;
				}
			}
			cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTProcedureDefinition)
			{
				CASTProcedureDefinition cASTProcedureDefinition = (CASTProcedureDefinition)cASTElement;
				for (int j = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; j < this.m_iElementsNum; j++)
				{
					// In any other compile mode nothing is attached to a procedure or routine. The
					// namespace branch below is not gated, so AddData still runs.
					if ((this.m_oMod.CompileMode == ECompileMode.NONE) && (this.m_arrElements[j] is CASTDeclaration))
					{
						this.m_arrElements[j].InitParent = this.m_oName;
						cASTProcedureDefinition.AddChild(this.m_arrElements[j]);
						this.m_arrElements[j].InitParent = cASTProcedureDefinition;
					}
				}
			}
			else if (cASTElement is CASTRoutineDefinition)
			{
				CASTRoutineDefinition cASTRoutineDefinition = (CASTRoutineDefinition)cASTElement;
				for (int k = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; k < this.m_iElementsNum; k++)
				{
					if ((this.m_oMod.CompileMode == ECompileMode.NONE) && (this.m_arrElements[k] is CASTDeclaration))
					{
						this.m_arrElements[k].InitParent = this.m_oName;
						cASTRoutineDefinition.AddChild(this.m_arrElements[k]);
						this.m_arrElements[k].InitParent = cASTRoutineDefinition;
					}
				}
			}
			else
			{
				if (cASTElement is CASTNamespace)
				{
					this.AddData((CASTNamespace)cASTElement);
				}
			}
			this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
			this.m_iElementsNum++;
		}

		/// <summary>
		/// Closes a report container in the same way as appdecl. Here the CompileMode NONE check
		/// covers the whole enclosing step, including AddData for a namespace.
		/// </summary>
		public void rptdecl()
		{
			if (this.m_iStatementsNum <= 1)
				return;
			CASTElement cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTReportContainerDecl)
			{
				CASTReportContainerDecl cASTReportContainerDecl = (CASTReportContainerDecl)cASTElement;
				int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1;
				while (i < this.m_iElementsNum)
				{
					this.m_arrElements[i].InitParent = this.m_oName;
					cASTReportContainerDecl.AddChild(this.m_arrElements[i]);
					this.m_arrElements[i].InitParent = cASTReportContainerDecl;
					i++;
				}
				cASTReportContainerDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
				cASTReportContainerDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
				cASTReportContainerDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
				this.m_iStatementsNum--;
				this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
				this.m_iElementsNum++;
				if (this.m_bReport && this.m_oMod.CompileMode == ECompileMode.REPORT && this.m_posCursor != null)
				{
					if (this.m_posCursor.Line <= cASTReportContainerDecl.BodyReg.LineEnd)
					{
						this.m_bExit = true;
						this.m_oReport = cASTReportContainerDecl;
						cASTReportContainerDecl.InitParent = this.m_oName;
						this.m_oName.AddChild(cASTReportContainerDecl, this.m_oMod, ref this.m_bAddName);
					}
					this.m_bReport = false;
				}
			}
			cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			// Outside CompileMode NONE the enclosing statement receives nothing, and the cut below
			// still drops the closed report from the list.
			if (this.m_oMod.CompileMode == ECompileMode.NONE)
			{
				if (cASTElement is CASTProcedureDefinition)
				{
					CASTProcedureDefinition cASTProcedureDefinition = (CASTProcedureDefinition)cASTElement;
					for (int j = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; j < this.m_iElementsNum; j++)
					{
						if (this.m_arrElements[j] is CASTDeclaration)
						{
							this.m_arrElements[j].InitParent = this.m_oName;
							cASTProcedureDefinition.AddChild(this.m_arrElements[j]);
							this.m_arrElements[j].InitParent = cASTProcedureDefinition;
						}
					}
				}
				else if (cASTElement is CASTRoutineDefinition)
				{
					CASTRoutineDefinition cASTRoutineDefinition = (CASTRoutineDefinition)cASTElement;
					for (int k = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; k < this.m_iElementsNum; k++)
					{
						if (this.m_arrElements[k] is CASTDeclaration)
						{
							this.m_arrElements[k].InitParent = this.m_oName;
							cASTRoutineDefinition.AddChild(this.m_arrElements[k]);
							this.m_arrElements[k].InitParent = cASTRoutineDefinition;
						}
					}
				}
				else
				{
					if (cASTElement is CASTNamespace)
					{
						this.AddData((CASTNamespace)cASTElement);
					}
				}
			}
			this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
			this.m_iElementsNum++;
		}

		/// <summary>
		/// Closes a VIEW. JOIN elements are collected into Joins, and projection elements are
		/// merged into a single Project. Other element types in range are not attached and are
		/// dropped by the cut at the end.
		/// </summary>
		public void viewdecl()
		{
			if (this.m_iStatementsNum <= 1)
				return;
			CASTElement cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTViewDecl)
			{
				// bReported limits ERR_FIELDS_INSIDE_JOIN to one report per view. bJoinSeen records that a
				// JOIN has already been seen.
				bool bReported = false;
				bool bJoinSeen = false;
				CASTViewDecl cASTViewDecl = (CASTViewDecl)cASTElement;
				int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1;
				// The order of elements matters here, because only a projection that comes after a
				// JOIN raises the error.
				while (i < this.m_iElementsNum)
				{
					if (this.m_arrElements[i] is CASTViewJoinDecl)
					{
						bJoinSeen = true;
						this.m_arrElements[i].InitParent = this.m_oName;
						if (!cASTViewDecl.JoinsExists)
						{
							cASTViewDecl.Joins = new ArrayList();
						}
						cASTViewDecl.Joins.Add((CASTViewJoinDecl)this.m_arrElements[i]);
						this.m_arrElements[i].InitParent = cASTViewDecl;
					}
					else if (this.m_arrElements[i] is CASTViewProjDecl)
					{
						CASTViewProjDecl cASTViewProjDecl = (CASTViewProjDecl)this.m_arrElements[i];
						if (bJoinSeen && !bReported)
						{
							bReported = true;
							CError.Report(ErrorCode.ERR_FIELDS_INSIDE_JOIN, cASTViewProjDecl.Pos);
						}
						// If the view already has a Project with no fields, the new projection
						// replaces it whole. Otherwise, with no Project or one that already has
						// fields, its fields are copied one by one into the view's Project.
						if (cASTViewDecl.Project != null && !cASTViewDecl.Project.FieldsExists)
						{
							cASTViewProjDecl.InitParent = cASTViewDecl;
							cASTViewDecl.Project = cASTViewProjDecl;
						}
						else
						{
							// Example: the view's Project holds fields a and b, and a later
							// projection has c. The Project ends with a, b, c. If Project is null
							// and the projection has no fields, no Project is created.
							for (int j = 0; j < cASTViewProjDecl.Fields.Count; j++)
							{
								if (cASTViewDecl.Project == null)
								{
									cASTViewDecl.Project = new CASTViewProjDecl();
								}
								((CASTExpression)cASTViewProjDecl.Fields[j]).InitParent = this.m_oName;
								if (!cASTViewDecl.Project.FieldsExists)
								{
									cASTViewDecl.Project.Fields = new CASTExpressionCollection();
								}
								cASTViewDecl.Project.Fields.Add((CASTExpression)cASTViewProjDecl.Fields[j]);
								((CASTExpression)cASTViewProjDecl.Fields[j]).InitParent = cASTViewDecl.Project;
							}
						}
					}
					i++;
				}
				// The view's body ends at the top token, the same as the other containers.
				cASTViewDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
				cASTViewDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
				cASTViewDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
				this.m_iStatementsNum--;
				this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
				this.m_iElementsNum++;
				this.AddComments(cASTViewDecl);
			}
			cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTProcedureDefinition)
			{
				CASTProcedureDefinition cASTProcedureDefinition = (CASTProcedureDefinition)cASTElement;
				for (int k = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; k < this.m_iElementsNum; k++)
				{
					if (this.m_arrElements[k] is CASTDeclaration)
					{
						this.m_arrElements[k].InitParent = this.m_oName;
						cASTProcedureDefinition.AddChild(this.m_arrElements[k]);
						this.m_arrElements[k].InitParent = cASTProcedureDefinition;
					}
				}
			}
			else if (cASTElement is CASTRoutineDefinition)
			{
				CASTRoutineDefinition cASTRoutineDefinition = (CASTRoutineDefinition)cASTElement;
				for (int l = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; l < this.m_iElementsNum; l++)
				{
					if (this.m_arrElements[l] is CASTDeclaration)
					{
						this.m_arrElements[l].InitParent = this.m_oName;
						cASTRoutineDefinition.AddChild(this.m_arrElements[l]);
						this.m_arrElements[l].InitParent = cASTRoutineDefinition;
					}
				}
			}
			else
			{
				if (cASTElement is CASTNamespace)
				{
					this.AddData((CASTNamespace)cASTElement);
				}
			}
			this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
			this.m_iElementsNum++;
		}

		/// <summary>
		/// Closes an enumeration block: every element after it becomes its child, then the
		/// enclosing procedure, routine or namespace is handled as in filedecl.
		/// </summary>
		public void enumdecl()
		{
			if (this.m_iStatementsNum <= 1)
				return;
			CASTElement cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTEnumDecl)
			{
				CASTEnumDecl cASTEnumDecl = (CASTEnumDecl)cASTElement;
				int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1;
				while (i < this.m_iElementsNum)
				{
					this.m_arrElements[i].InitParent = this.m_oName;
					cASTEnumDecl.AddChild(this.m_arrElements[i]);
					this.m_arrElements[i].InitParent = cASTEnumDecl;
					i++;
				}
				cASTEnumDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
				cASTEnumDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
				cASTEnumDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
				this.m_iStatementsNum--;
				this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
				this.m_iElementsNum++;
				this.AddComments(cASTEnumDecl);
			}
			cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTProcedureDefinition)
			{
				CASTProcedureDefinition cASTProcedureDefinition = (CASTProcedureDefinition)cASTElement;
				for (int j = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; j < this.m_iElementsNum; j++)
				{
					if (this.m_arrElements[j] is CASTDeclaration)
					{
						this.m_arrElements[j].InitParent = this.m_oName;
						cASTProcedureDefinition.AddChild(this.m_arrElements[j]);
						this.m_arrElements[j].InitParent = cASTProcedureDefinition;
					}
				}
			}
			else if (cASTElement is CASTRoutineDefinition)
			{
				CASTRoutineDefinition cASTRoutineDefinition = (CASTRoutineDefinition)cASTElement;
				for (int k = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; k < this.m_iElementsNum; k++)
				{
					if (this.m_arrElements[k] is CASTDeclaration)
					{
						this.m_arrElements[k].InitParent = this.m_oName;
						cASTRoutineDefinition.AddChild(this.m_arrElements[k]);
						this.m_arrElements[k].InitParent = cASTRoutineDefinition;
					}
				}
			}
			else
			{
				if (cASTElement is CASTNamespace)
				{
					this.AddData((CASTNamespace)cASTElement);
				}
			}
			this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
			this.m_iElementsNum++;
		}

		/// <summary>
		/// Closes an ITEMIZE block in the same way as enumdecl, and also clears the Itemize flag on
		/// m_oPre.
		/// </summary>
		public void itemizedecl()
		{
			// The Itemize flag is cleared on the early return as well, so it never stays set after
			// this action, whichever path is taken.
			if (this.m_iStatementsNum <= 1)
			{
				this.m_oPre.Itemize = false;
				return;
			}
			CASTElement cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTItemizeDecl)
			{
				CASTItemizeDecl cASTItemizeDecl = (CASTItemizeDecl)cASTElement;
				int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1;
				while (i < this.m_iElementsNum)
				{
					this.m_arrElements[i].InitParent = this.m_oName;
					cASTItemizeDecl.AddChild(this.m_arrElements[i]);
					this.m_arrElements[i].InitParent = cASTItemizeDecl;
					i++;
				}
				cASTItemizeDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
				cASTItemizeDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
				cASTItemizeDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
				this.m_iStatementsNum--;
				this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
				this.m_iElementsNum++;
				this.AddComments(cASTItemizeDecl);
			}
			cASTElement = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			if (cASTElement is CASTProcedureDefinition)
			{
				CASTProcedureDefinition cASTProcedureDefinition = (CASTProcedureDefinition)cASTElement;
				for (int j = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; j < this.m_iElementsNum; j++)
				{
					if (this.m_arrElements[j] is CASTDeclaration)
					{
						this.m_arrElements[j].InitParent = this.m_oName;
						cASTProcedureDefinition.AddChild(this.m_arrElements[j]);
						this.m_arrElements[j].InitParent = cASTProcedureDefinition;
					}
				}
			}
			else if (cASTElement is CASTRoutineDefinition)
			{
				CASTRoutineDefinition cASTRoutineDefinition = (CASTRoutineDefinition)cASTElement;
				for (int k = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; k < this.m_iElementsNum; k++)
				{
					if (this.m_arrElements[k] is CASTDeclaration)
					{
						this.m_arrElements[k].InitParent = this.m_oName;
						cASTRoutineDefinition.AddChild(this.m_arrElements[k]);
						this.m_arrElements[k].InitParent = cASTRoutineDefinition;
					}
				}
			}
			else
			{
				if (cASTElement is CASTNamespace)
				{
					this.AddData((CASTNamespace)cASTElement);
				}
			}
			this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
			this.m_iElementsNum++;
			// The flag is cleared last, after the block and its enclosing statement have been
			// handled.
			this.m_oPre.Itemize = false;
		}

		/// <summary>
		/// Closes a MAP. Unlike the other actions, the map is not popped before its contents are
		/// distributed. The parent is read at m_iStatementsNum - 2, and the contents go straight to
		/// that parent, not to the map.
		/// </summary>
		public void mapdecl()
		{
			// More than two open statements are required because the parent lies one slot below
			// the map. A top element that is not a map leaves everything unchanged.
			if (!(this.m_iStatementsNum > 2) || !(this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTMapDecl))
				return;
			CASTMapDecl cASTMapDecl = (CASTMapDecl)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
			cASTMapDecl.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
			cASTMapDecl.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
			cASTMapDecl.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
			if (this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 2]] is CASTNamespace)
			{
				CASTNamespace cASTNamespace = (CASTNamespace)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 2]];
				for (int i = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; i < this.m_iElementsNum; i++)
				{
					// In CompileMode NONE each procedure prototype is wrapped in its own new
					// module declaration, placed at the prototype's position. That module is added
					// to the namespace.
					if ((this.m_arrElements[i] is CASTProcedureDecl) && (this.m_oMod.CompileMode == ECompileMode.NONE))
					{
						CASTProcedureDecl cASTProcedureDecl = (CASTProcedureDecl)this.m_arrElements[i];
						CASTModuleDecl cASTModuleDecl = new CASTModuleDecl(new Clarion.CASTPosition(cASTProcedureDecl.Pos));
						cASTProcedureDecl.InitParent = this.m_oName;
						if (!cASTModuleDecl.ProcPrototypesExists)
						{
							cASTModuleDecl.ProcPrototypes = new CASTDeclarationCollection();
						}
						cASTModuleDecl.ProcPrototypes.Add(cASTProcedureDecl);
						cASTProcedureDecl.InitParent = cASTModuleDecl;
						// m_htMethods is keyed by ChunkName. The first prototype with a name is
						// stored, and any later one with the same name sets the entry to null. A
						// null entry therefore marks a name that was declared more than once.
						if (m_htMethods.ContainsKey(cASTProcedureDecl.ChunkName))
						{
							m_htMethods[cASTProcedureDecl.ChunkName] = null;
						}
						else
						{
							m_htMethods.Add(cASTProcedureDecl.ChunkName, cASTProcedureDecl);
						}
						cASTModuleDecl.InitParent = cASTNamespace;
						cASTNamespace.AddChild(cASTModuleDecl);
						this.AddComments(cASTProcedureDecl);
					}
					else if (this.m_oMod.CompileMode == ECompileMode.NONE)
					{
						this.m_arrElements[i].InitParent = cASTNamespace;
						cASTNamespace.AddChild(this.m_arrElements[i]);
						this.AddComments(this.m_arrElements[i]);
					}
				}
			}
			else if (this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 2]] is CASTProcedureDefinition)
			{
				CASTProcedureDefinition cASTProcedureDefinition2 = (CASTProcedureDefinition)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 2]];
				for (int j = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; j < this.m_iElementsNum; j++)
				{
					if ((this.m_arrElements[j] is CASTProcedureDecl) && (this.m_oMod.CompileMode == ECompileMode.NONE))
					{
						CASTProcedureDecl cASTProcedureDecl2 = (CASTProcedureDecl)this.m_arrElements[j];
						CASTModuleDecl cASTModuleDecl2 = new CASTModuleDecl(new Clarion.CASTPosition(cASTProcedureDecl2.Pos));
						cASTProcedureDecl2.InitParent = this.m_oName;
						if (!cASTModuleDecl2.ProcPrototypesExists)
						{
							cASTModuleDecl2.ProcPrototypes = new CASTDeclarationCollection();
						}
						cASTModuleDecl2.ProcPrototypes.Add(cASTProcedureDecl2);
						cASTProcedureDecl2.InitParent = cASTModuleDecl2;
						if (m_htMethods.ContainsKey(cASTProcedureDecl2.ChunkName))
						{
							m_htMethods[cASTProcedureDecl2.ChunkName] = null;
						}
						else
						{
							m_htMethods.Add(cASTProcedureDecl2.ChunkName, cASTProcedureDecl2);
						}
						// Inside a procedure, the prototype's module declaration is added to the
						// procedure for each prototype.
						cASTModuleDecl2.InitParent = cASTProcedureDefinition2;
						cASTProcedureDefinition2.AddChild(cASTModuleDecl2);
						this.AddComments(cASTProcedureDecl2);
					}
					else if (this.m_oMod.CompileMode == ECompileMode.NONE)
					{
						this.m_arrElements[j].InitParent = this.m_oName;
						cASTProcedureDefinition2.AddChild(this.m_arrElements[j]);
						this.m_arrElements[j].InitParent = cASTProcedureDefinition2;
						this.AddComments(this.m_arrElements[j]);
					}
				}
			}
			// After the pop, the count is set to the parent's index + 1. The map's own element is
			// removed from the flat list together with its contents.
			this.m_iStatementsNum--;
			this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
			this.m_iElementsNum++;
		}

		/// <summary>
		/// Handles a MODULE that is reduced with at least one open statement. It builds a map
		/// around the module: the map is attached to the enclosing namespace or procedure, pushed
		/// as an open statement with the module after it, and then closed at once through mapdecl.
		/// </summary>
		public void moduledecl()
		{
			if (this.m_iStatementsNum > 1)
			{
				// map1 runs first, and the last element is inspected only after it returns.
				this.map1();
				// The module is taken off the end of the list and put back after the new map, so
				// that the map is its open statement.
				if (this.m_arrElements[this.m_iElementsNum - 1] is CASTModuleDecl)
				{
					this.m_iElementsNum--;
					CASTModuleDecl cASTModuleDecl = (CASTModuleDecl)this.m_arrElements[this.m_iElementsNum];
					// The map covers the tokens from two below the top of the stack to the top,
					// and its body starts where the top token ends.
					CASTMapDecl cASTMapDecl = new CASTMapDecl(this.m_arrTokensStack[this.m_iStackPos - 2].BodyReg(this.m_arrTokensStack[this.m_iStackPos]));
					cASTMapDecl.BodyReg.PositionBody = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
					cASTMapDecl.BodyReg.LineBody = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
					cASTMapDecl.BodyReg.ColumnBody = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
					if (this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTNamespace)
					{
						CASTNamespace cASTNamespace = (CASTNamespace)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
						cASTMapDecl.InitParent = cASTNamespace;
						cASTNamespace.AddChild(cASTMapDecl);
					}
					else if (this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTProcedureDefinition)
					{
						CASTProcedureDefinition cASTProcedureDefinition = (CASTProcedureDefinition)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
						cASTMapDecl.InitParent = cASTProcedureDefinition;
						cASTProcedureDefinition.AddChild(cASTMapDecl);
					}
					// The map becomes an element and an open statement, which puts the count above
					// the two that mapdecl requires.
					this.AddStatement(this.AddObject(cASTMapDecl));
					this.AddObject(cASTModuleDecl);
				}
				this.mapdecl();
			}
			// This error is reported at the token two below the top of the stack on every call,
			// including after the branch above has run.
			CError.Report(ErrorCode.ERR_MODULE_MISSED, this.m_arrTokensStack[this.m_iStackPos - 2].Pos);
		}

		/// <summary>
		/// Moves the elements between the .NET attribute's start token and the last declaration
		/// into that declaration's Attributes, then puts the declaration back at the end of the
		/// list.
		/// </summary>
		public void dnetattrdecl()
		{
			if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTDeclaration))
				return;
			CASTDeclaration cASTDeclaration = (CASTDeclaration)this.m_arrElements[this.m_iElementsNum - 1];
			this.m_iElementsNum--;
			// The scan goes backward for the nearest element at or before the token two below the
			// top of the stack. Example: elements X at index 10, A1 at 14, A2 at 18, then the
			// declaration, with the token at index 12. A1 and A2 become attributes, and the list
			// ends X, declaration.
			for (int i = this.m_iElementsNum - 1; i > -1; i--)
			{
				// If no element qualifies, nothing is attached and the elements stay in place,
				// with the declaration re-added after them.
				if (this.m_arrElements[i].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 2].Index)
				{
					for (int j = i + 1; j < this.m_iElementsNum; j++)
					{
						this.m_arrElements[j].InitParent = this.m_oName;
						if (!cASTDeclaration.AttributesExists)
						{
							cASTDeclaration.Attributes = new CASTAttributeCollection();
						}
						// Each element in the range is cast to CASTAttribute.
						cASTDeclaration.Attributes.Add((CASTAttribute)this.m_arrElements[j]);
						this.m_arrElements[j].InitParent = cASTDeclaration;
					}
					// The list is cut right after the anchor element, so the moved attributes
					// leave the flat list.
					this.m_iElementsNum = i + 1;
					break;
				}
			}
			this.AddObject(cASTDeclaration);
		}

		/// <summary>
		/// Rejects a label whose identifier contains "__CLN__" by reporting ERR_ILLEGAL_LABEL with
		/// that name. Labels without an ID pass with no check.
		/// </summary>
		public void labldecl()
		{
			if (this.m_arrTokensStack[this.m_iStackPos - 1].ID != null && this.m_arrTokensStack[this.m_iStackPos - 1].ID.Name.Contains("__CLN__"))
			{
				Clarion.CError.Report(ErrorCode.ERR_ILLEGAL_LABEL, this.m_arrTokensStack[this.m_iStackPos - 1].Pos, m_arrTokensStack[m_iStackPos - 1].ID.Name);
			}
		}

		#endregion Declaration

		#region Initialization

		/// <summary>
		/// Clears the lexer's InProfile flag, which is reached through m_oPre.
		/// </summary>
		public void simpdecl0()
		{
			m_oPre.Lex.InProfile = false;
		}

		#endregion Initialization
	}
}
