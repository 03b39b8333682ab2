/*
 * Checks definite assignment and reachability over one procedure body. It tracks reference-typed
 * local variables and OUT parameters, builds a control-flow graph on each statement's FlowInfo,
 * and carries along that graph the set of variables known to be assigned. The constructor gives
 * each tracked declaration a small integer ID, which is its bit index in every BitArray, and
 * checks declaration attributes and arguments for reads of tracked variables. Process then builds
 * the graph through m_Next and m_ForkNext toward a finish node, with GenUses recording what each
 * statement reads and assigns, and walks it depth-first, intersecting sets where paths meet until
 * nothing changes. Finally it reports reads of unassigned variables, OUT parameters left
 * unassigned at a return, declared variables never referenced, and the earliest statement no path
 * reached.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
    using global::Clarion;
	using global::ClarionCompiler;
	using global::ClarionCompiler.AST;
	using System;
	using System.Collections;
	using System.Diagnostics;

    /// <summary>
    /// Instances hold state for a single body: the ID maps, the error table and the syntax chain
    /// built through m_PrevStmt. Each instance therefore serves only the body given to its
    /// constructor.
    /// </summary>
    public class CFlowAnalysis
    {
        /// <summary>
        /// Number of tracked declarations. It is both the next ID AddDecl hands out and the length
        /// of every array made by CreBitArray. Arrays created while the constructor is still
        /// registering declarations are sized to the count at that moment.
        /// </summary>
        private int m_nDeclCou;
        /// <summary>
        /// Last statement appended to the syntax-order chain (FlowInfo.m_SyntaxNext) while the
        /// graph is built; CheckUnreach walks that chain afterwards.
        /// </summary>
        private CASTStatement m_PrevStmt;
        private CASTStatementCollection m_Body;
        /// <summary>
        /// When true, a path that falls off the end of the body makes GraphAnalysis set bAllReturn
        /// to false.
        /// </summary>
        private bool m_bHasReturnValue;
        /// <summary>
        /// Synthetic end node that the last top-level statement flows into. Reaching it means
        /// control can fall off the end, and StmtAnalysis runs the OUT parameter check on it like
        /// on a RETURN.
        /// </summary>
        private CASTFinishStatement m_Finish;
        /// <summary>
        /// Maps a declaration to its ID; m_htIDToDecl holds the reverse, so errors stored by ID can
        /// be reported with the declaration's name.
        /// </summary>
        private Hashtable m_htDeclToID     = new Hashtable();
        private Hashtable m_htIDToDecl     = new Hashtable();
        /// <summary>
        /// Every variable declaration seen by the constructor starts as false here. GenUses sets an
        /// entry to true whenever a reference resolves to that declaration, and Process warns about
        /// variable declarations still false.
        /// </summary>
        private Hashtable m_htDeclUsed     = new Hashtable();
        /// <summary>
        /// Keyed by variable ID, or by -(ID + 1) for an OUT parameter that can be left unassigned,
        /// so ID 2 is stored under -3. The value is the element where the problem was first found.
        /// </summary>
        private Hashtable m_htErrs         = new Hashtable();
        /// <summary>
        /// Has one bit set per OUT parameter ID. It stays null when there are no OUT parameters,
        /// which skips every OUT parameter check.
        /// </summary>
        private BitArray  m_OutParamBits;
        /// <summary>
        /// OUT parameter declarations in registration order. AddDecl creates the list on first use,
        /// so null means there are none.
        /// </summary>
        private ArrayList m_OutParams;

		/// <summary>
		/// Registration order matters. Local variables get IDs first and OUT parameters after them.
		/// CheckDecl runs on each data declaration as it is met, so the bit arrays it builds only
		/// know the IDs registered up to that point.
		/// </summary>
		public CFlowAnalysis( CASTDeclarationCollection data, CASTParameterCollection parms, CASTStatementCollection body, bool bReturnValue )
        {
            if ( data != null )
            {
                foreach (CASTDeclaration oDecl in data.Items)
                {
                    if ( oDecl is CASTVariableDecl )
                    {
                        CASTType oType = ((CASTVariableDecl)oDecl).Type;
                        // Only reference variables with no dimensions and no parameters, and array
                        // references, get an ID. Other variables are never flagged as read before
                        // assignment, but every variable still enters the used table.
                        if ( (oType.IsReference && oType.Dimensions == 0 && ! ((CASTVariableDecl)oDecl).HasParams) || oType.IsArrayReference )
                            this.AddDecl( (CASTVariableDecl)oDecl );
                        AddDeclForUsed( (CASTVariableDecl)oDecl );
                    }
                    
                    // Runs for every data declaration, tracked or not; for class declarations
                    // CheckDecl also descends into the members.
                    this.CheckDecl( oDecl );
                }
            }
            
            if ( parms != null )
            {
                foreach ( CASTParameterDecl oParmDecl in parms.Items )
                {
                    // Parameters that are not OUT get no ID, so reading them is never reported.
                    if ( oParmDecl.IsOut )
                    {
                        this.AddDecl( oParmDecl );
                        AddDeclForUsed( oParmDecl );
                    }
                }
                
                // Built after all registrations, so it has full length. For example, two tracked
                // locals and one OUT parameter give a 3-bit array with only bit 2 set.
                if ( this.m_OutParams != null )
                {
                    this.m_OutParamBits = this.CreBitArray();
                    foreach (CASTDeclaration oDecl in this.m_OutParams)
                    {
                        int nDeclID = this.GetDeclID( oDecl );
                        this.m_OutParamBits[nDeclID] = true;
                    }
				}
			}
            
            this.m_Body = body;
            this.m_bHasReturnValue = bReturnValue;
        }

        /// <summary>
        /// Gives the declaration the next free ID and records the mapping in both directions. Any
        /// parameter that arrives here is also kept as an OUT parameter, since the constructor only
        /// passes OUT parameters.
        /// </summary>
        private void AddDecl( CASTDeclaration decl )
        {
            if ( decl is CASTParameterDecl )
            {
                if ( this.m_OutParams == null )
                    this.m_OutParams = new ArrayList();
                this.m_OutParams.Add( decl );
            }
                
            this.m_htDeclToID[decl] = m_nDeclCou;
            this.m_htIDToDecl[m_nDeclCou] = decl;
            this.m_nDeclCou++;
        }

        /// <summary>
        /// Handles only variable and class declarations. For a class it recurses into nested
        /// declarations, so attribute and argument expressions at any depth are checked.
        /// </summary>
        private void CheckDecl( CASTDeclaration decl )
        {
            // The null test guards the IsClassDecl access; a null declaration is ignored.
            if ( decl is CASTVariableDecl || (decl != null && decl.IsClassDecl) )
            {
                this.CheckAttrs( decl );
                this.CheckArgs( decl );

                if ( decl.IsClassDecl )
                {
                    CASTClassDecl containerDecl = (CASTClassDecl)decl;
                    if ( containerDecl.DeclarationsExists ) 
                    {
                        foreach (CASTDeclaration oDecl in containerDecl.Declarations.Items)
                        {
                            CheckDecl( oDecl );
                        }
					}
				}
			}
        }

        private void CheckAttrs( CASTDeclaration decl )
        {
            foreach (CASTAttribute oAttr in decl.Attributes)
            {
				foreach (CASTExpression exp in oAttr.Arguments)
                {
                    CheckDeclExpr( exp );
                }
			}
		}

        /// <summary>
        /// Control containers and variables each carry their own argument list; every argument is
        /// checked the same way as attribute arguments.
        /// </summary>
        private void CheckArgs( CASTDeclaration decl )
        {
            if ( decl is CASTControlContainerDecl )
            {
				foreach (CASTExpression exp in ((CASTControlContainerDecl)decl).Arguments)
                {
                    CheckDeclExpr( exp );
                }
			}
            else if ( decl is CASTVariableDecl )
            {
                foreach (CASTExpression exp in ((CASTVariableDecl)decl).Arguments)
                {
                    CheckDeclExpr( exp );
                }
			}
		}

        /// <summary>
        /// Evaluates a declaration-time expression with every set empty, so any read of a tracked
        /// variable counts as a read before assignment. Only the lowest offending ID is recorded,
        /// at the expression itself. References in it also mark their declarations as used.
        /// </summary>
        private void CheckDeclExpr( CASTExpression exp )
        {
            BitArray bitUses = this.CreBitArray();
            BitArray bitAsnsTrue = this.CreBitArray();
            BitArray bitAsnsFalse = this.CreBitArray();
            BitArray bitPhatom = CreBitArray();
            
            this.GenUses( exp, bitUses, bitAsnsTrue, bitAsnsFalse, bitPhatom );

            int errIdx = GetFirstTrue( bitUses );
            if ( errIdx != -1 )
                this.AddError( errIdx, exp );
        }
		
        private void AddDeclForUsed( CASTDeclaration decl )
        {
            m_htDeclUsed[decl] = false;
        }

        /// <summary>
        /// Keeps only the first element recorded per key, so each variable or OUT parameter is
        /// reported once, at the place the walk reached first.
        /// </summary>
        private void AddError( int varIdx, CASTElement elem )
        {
            if (m_htErrs.Contains(varIdx))
                return;
            this.m_htErrs[varIdx] = elem;
        }

        /// <summary>
        /// Returns -1 for an untracked declaration; every caller tests for it before indexing a bit
        /// array.
        /// </summary>
        private int GetDeclID( CASTDeclaration decl )
        {
            Object obj = this.m_htDeclToID[ decl ];
            if ( obj == null )
                return -1;
            else
                return (int)obj;
        }

        /// <summary>
        /// Expects a non-negative ID; Process decodes negative error keys before calling.
        /// </summary>
        private CASTDeclaration GetDeclByID( int idx )
        {
            return (CASTDeclaration)this.m_htIDToDecl[idx];
        }

        /// <summary>
        /// A new array starts all false, i.e. the empty set.
        /// </summary>
        private BitArray CreBitArray()
        {
            return new BitArray( this.m_nDeclCou );
        }

        /// <summary>
        /// Walks arr1's length, so both arrays must have the same length. Arrays made by
        /// CreBitArray after the constructor has finished do.
        /// </summary>
        private static bool IsEqualSet( BitArray arr1, BitArray arr2 )
        {
            for (int i = 0; i < arr1.Count; i++)
            {
                if ( arr1[i] != arr2[i] )
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// True when every bit set in arr1 is also set in arr2; an all-false arr1 is a subset of
        /// anything.
        /// </summary>
        private static bool IsSubSet( BitArray arr1, BitArray arr2 )
        {
            for (int i = 0; i < arr1.Count; i++)
            {
                if ( arr1[i] && !arr2[i] )
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Returns the lowest set index, or -1 for an empty set. Callers use it to report a single
        /// variable per check.
        /// </summary>
        private static int GetFirstTrue( BitArray arr )
        {
            for (int i = 0; i < arr.Count; i++)
            {
                if ( arr[i] )
                    return i;
            }
            
            return -1;
        }

        /// <summary>
        /// The order is required. CreateGraph computes each statement's sets and marks referenced
        /// declarations. GraphAnalysis fills m_bIsProcessed and the error table. Only then can the
        /// unused, undefined and unreachable reports be made.
        /// </summary>
        public void Process( ref bool bAllReturn )
        {
            this.CreateGraph();
            this.GraphAnalysis( ref bAllReturn );

            // Parameters can also be entered in the used table, but only variable declarations
            // produce the warning.
            foreach (CASTDeclaration oDecl in this.m_htDeclUsed.Keys)
            {
                if ( oDecl is CASTVariableDecl && ! ((bool)m_htDeclUsed[oDecl]) )
                    CWarning.Report( ErrorCode.ERR_Var_not_used, oDecl.Pos, oDecl.GivenName );
            }

            foreach ( int nVarIdx in m_htErrs.Keys )
            {
                // Non-negative keys are variables read before assignment; negative keys encode OUT
                // parameters.
                if ( nVarIdx >= 0 )
                {
                    CASTDeclaration varDecl = GetDeclByID( nVarIdx );
                    CError.Report( ErrorCode.ERR_Var_undef, ((CASTElement)m_htErrs[nVarIdx]).Pos, varDecl.GivenName );
                }
                else
                {
                    // Reverses the -(ID + 1) encoding: key -3 gives ID 2.
                    int outParmIdx = -(nVarIdx + 1);
                    CASTDeclaration outParmDecl = GetDeclByID( outParmIdx );
					CASTPosition pos = ((CASTElement)m_htErrs[nVarIdx]).Pos;
					// When the recorded element carries no position, the parameter's own
					// declaration position is used.
					if (pos == null)
						pos = outParmDecl.Pos;
                    CError.Report( ErrorCode.ERR_OutParam_undef, pos, outParmDecl.GivenName );
                }
            }

            this.CheckUnreach();
        }
        
        /// <summary>
        /// Walks the syntax chain from the first body statement looking for statements
        /// GraphAnalysis never visited, including synthetic ones. The chain follows the order in
        /// which CreGraphStatement was called, which is not always source order (finally blocks are
        /// linked before try blocks). The line comparison therefore picks the earliest unvisited
        /// statement, and only that one is warned about.
        /// </summary>
        private void CheckUnreach()
        {
            if ( m_Body.Count > 0 )
            {
                CASTStatement oSyntaxUnreachStmt = null;
                CASTStatement stmt = (CASTStatement)(m_Body[0]);
                while ( stmt != null )
                {
                    if (!stmt.FlowInfo.m_bIsProcessed)
                    {
                        if ( oSyntaxUnreachStmt == null )
                            oSyntaxUnreachStmt = stmt;
                        else if ( stmt.Pos.Line < oSyntaxUnreachStmt.Pos.Line )
                            oSyntaxUnreachStmt = stmt;
                    }

                    stmt = stmt.FlowInfo.m_SyntaxNext;
                }

                if ( oSyntaxUnreachStmt != null )
                    CWarning.Report( ErrorCode.ERR_CodeUnreachable, oSyntaxUnreachStmt.Pos );
            }
        }

        /// <summary>
        /// The finish node gets empty use and assign sets, so analysing it can raise only the OUT
        /// parameter check and never an undefined-variable error.
        /// </summary>
        private void CreateGraph()
        {
            this.m_Finish = new CASTFinishStatement();
            CFlowInfo oFlow = new CFlowInfo();
            oFlow.m_Uses = this.CreBitArray();
            oFlow.m_AsnVars = this.CreBitArray();
            this.m_Finish.FlowInfo = oFlow;
            
            this.CreGraph( this.m_Body, this.m_Finish );
        }

        /// <summary>
        /// Sets bAllReturn to false only when the procedure returns a value and the finish node was
        /// reached, i.e. some path falls off the end. For example, a value-returning body that ends
        /// in RETURN never reaches the finish node, so bAllReturn is true.
        /// </summary>
        private void GraphAnalysis( ref bool bAllReturn )
        {
            if ( this.m_Body.Count > 0 )
            {
                // The walk starts at the first statement with nothing assigned.
                this.GraphAnls( (CASTStatement)this.m_Body[0], this.CreBitArray() );
                
                if ( this.m_Finish.FlowInfo.m_bIsProcessed && this.m_bHasReturnValue )
                    bAllReturn = false;
                else
                    bAllReturn = true;
			}
            else
            {
                if ( this.m_bHasReturnValue )
                    bAllReturn = false;
                else
                    bAllReturn = true;

                // An empty body gives StmtAnalysis nothing to visit, so an OUT parameter is
                // reported here directly, attached to the finish node. Only the lowest-ID
                // parameter is recorded.
                if ( m_OutParamBits != null ) 
                {
                    int outParamIdx = GetFirstTrue( m_OutParamBits );
                    if ( outParamIdx != -1 )
                        AddError( -outParamIdx - 1, m_Finish );
				}
			}
		}

        /// <summary>
        /// Follows the m_Next chain in a loop and recurses into each fork successor. A statement
        /// seen before stops the walk unless its assigned set shrank. Sets only lose bits when
        /// paths merge, so the walk ends even around loops. For example, a loop head first reached
        /// with {A,B} and later with {A} is analysed again with {A}, and the smaller set flows on
        /// to everything after it.
        /// </summary>
        private void GraphAnls( CASTStatement stmt, BitArray bitAssigned )
        {
            CFlowInfo oFlow = null;
            BitArray bitCurrent = bitAssigned;
            CASTStatement nextStmt = stmt;
            BitArray bitFalse;

            while (nextStmt != null)
            {
                bitCurrent = this.StmtAnalysis(nextStmt, bitCurrent, out bitFalse);
                if ( bitCurrent == null ) // He/She has been processed before
                    return;

                oFlow = nextStmt.FlowInfo;
                if ( oFlow.m_ForkNext != null )
                {
                    // Every fork successor starts from the same bitFalse; StmtAnalysis copies it,
                    // so the branches do not affect each other.
                    foreach (CASTStatement oForkStmt in oFlow.m_ForkNext)
                    {
                        this.GraphAnls( oForkStmt, bitFalse );
                    }
                }

                nextStmt = oFlow.m_Next;
            }
        }

        /// <summary>
        /// Intersects the incoming set with the set stored from earlier visits. It returns null
        /// when that leaves the stored set unchanged; otherwise it stores the set and returns it
        /// plus m_AsnVars for the m_Next successor. newAsnsFalse goes to fork successors: the same
        /// set plus m_AsnVars1, which only If nodes fill (with their false-outcome assignments), or
        /// plus m_AsnVars otherwise.
        /// </summary>
        private BitArray StmtAnalysis( CASTStatement stmt, BitArray bitAssigned, out BitArray newAsnsFalse )
        {
            CFlowInfo oFlow = stmt.FlowInfo;
            // The copy means the caller's array, which may be shared between several fork
            // successors, is never modified.
            BitArray bitNewAsns = new BitArray( bitAssigned );

            if ( oFlow.m_bIsProcessed )
            {
                bitNewAsns.And( oFlow.m_Asns );
                if ( IsEqualSet( bitNewAsns, oFlow.m_Asns ) )
                {
                    newAsnsFalse = null;
                    return null;
                }
            }
            else
                oFlow.m_bIsProcessed = true;
            
            oFlow.m_Asns = bitNewAsns;
            BitArray bitNewAsnsTrue = new BitArray( bitNewAsns );
            bitNewAsnsTrue.Or( oFlow.m_AsnVars );

            newAsnsFalse = new BitArray( bitNewAsns );
            
            if ( oFlow.m_AsnVars1 != null )
                newAsnsFalse.Or( oFlow.m_AsnVars1 );
            else
                newAsnsFalse.Or( oFlow.m_AsnVars );

            // Reads are compared with the set from before this statement's own assignments;
            // GenUses has already dropped reads that follow an assignment inside the statement.
            // For example, with A (ID 0) assigned and B (ID 1) not, a statement reading B gives
            // NOT {A} AND {B} = {B}, and ID 1 is recorded. Only the lowest undefined ID per
            // statement is recorded.
            BitArray bitUndefs = new BitArray( bitNewAsns );
            bitUndefs.Not();
            bitUndefs.And( oFlow.m_Uses );
            int nErrIdx = GetFirstTrue( bitUndefs );
            if ( nErrIdx != -1 )
                this.AddError( nErrIdx, stmt );

            // At a RETURN or at the finish node every OUT parameter must be in the assigned set;
            // the first one missing is stored under its negative key.
            if ( stmt.Kind == EStmtKind.Return || stmt.Kind == EStmtKind.Finish )
            {
                if ( this.m_OutParamBits != null )
                {
                    BitArray bitUndefOutParams = new BitArray( bitNewAsns );
                    bitUndefOutParams.Not();
                    bitUndefOutParams.And( this.m_OutParamBits );
                    int nOutParamIdx = GetFirstTrue( bitUndefOutParams );
                    if ( nOutParamIdx != -1 )
                        this.AddError( -nOutParamIdx - 1, stmt );
				}
			}
            
            return bitNewAsnsTrue;
        }

        /// <summary>
        /// Links each statement to the next in the collection and the last one to stmtNext. A
        /// statement is built only once its successor is known, which is why linking runs one
        /// element behind. An empty collection creates nothing, so callers point at stmtNext
        /// themselves for empty blocks.
        /// </summary>
        private void CreGraph( CASTStatementCollection stmts, CASTStatement stmtNext )
        {
            CASTStatement prevStmt = null;
            CASTStatement stmt;
            foreach (object oStmt in stmts)
            {
                stmt = (CASTStatement)oStmt;
                if (prevStmt != null)
                {
                    this.CreGraphStatement( prevStmt, stmt );
                }
                prevStmt = stmt;
            }
            
            if ( prevStmt != null )
                this.CreGraphStatement( prevStmt, stmtNext );
		}

        /// <summary>
        /// Creates a fresh FlowInfo and computes the statement's own reads and assignments; nested
        /// blocks get their own nodes. It then appends the statement to the syntax chain and sets
        /// successors according to the statement kind. Outside If, m_AsnVars keeps only assignments
        /// made on both outcomes of the statement's expression.
        /// </summary>
        private void CreGraphStatement( CASTStatement stmt, CASTStatement nextStmt )
        {
            stmt.FlowInfo = new CFlowInfo();
            CFlowInfo oFlow = stmt.FlowInfo;
            
            BitArray bitUses     = this.CreBitArray();
            this.CreBitArray();
            BitArray bitAsnsTrue    = this.CreBitArray();
            BitArray bitAsnsFalse   = this.CreBitArray();
            
            this.GenUses( stmt, bitUses, bitAsnsTrue, bitAsnsFalse );
            BitArray bitMustAsns  = (BitArray)bitAsnsTrue.Clone();
            bitMustAsns.And( bitAsnsFalse );
            
            oFlow.m_Uses      = bitUses;
            oFlow.m_AsnVars   = bitMustAsns;

            // Chains statements in the order this method is called; CheckUnreach relies on this
            // chain.
            if ( this.m_PrevStmt != null )
                this.m_PrevStmt.FlowInfo.m_SyntaxNext = stmt;

            this.m_PrevStmt = stmt;
            
            switch (stmt.Kind)
            {
            // If keeps the condition's true and false assignment sets apart: the true set serves
            // m_Next (the true branch) and the false set the fork. An empty branch points straight
            // at nextStmt, so an IF with no false branch still gets a fork edge.
            case EStmtKind.If:
            {
                oFlow.m_AsnVars      = bitAsnsTrue;
                oFlow.m_AsnVars1     = bitAsnsFalse;
                
                CASTIfStmt ifStmt = (CASTIfStmt)stmt;
                CASTStatementCollection trueStmts = ifStmt.TrueStatements;
                CASTStatementCollection falseStmts = ifStmt.FalseStatements;
                if ( trueStmts == null || trueStmts.Count == 0 )
                    oFlow.m_Next = nextStmt;
                else
                {
                    oFlow.m_Next = (CASTStatement)trueStmts[0];
                    this.CreGraph( trueStmts, nextStmt );
                }

                oFlow.m_ForkNext  = new ArrayList();
                if ( falseStmts == null || falseStmts.Count == 0 )
                    oFlow.m_ForkNext.Add( nextStmt );
                else
                {
                    oFlow.m_ForkNext.Add( falseStmts[0] );
                    this.CreGraph( falseStmts, nextStmt );
				}
				break;
			}
            // The locked block is the only successor; there is no fork.
            case EStmtKind.Lock:
            {
                CASTLockStmt lockStmt = (CASTLockStmt)stmt;
                
                CASTStatementCollection stmts = lockStmt.Statements;
                if ( stmts == null || stmts.Count == 0 )
                    oFlow.m_Next = nextStmt;
                else
                {
                    oFlow.m_Next = (CASTStatement)stmts[0];
                    this.CreGraph( stmts, nextStmt );
				}
				break;
			}
            case EStmtKind.TryCatchFinally:
                this.CreGraphTry( (CASTTryCatchFinallyStmt)stmt, nextStmt );
                break;
                
            case EStmtKind.Loop:
                this.CreGraphLoop( (CASTLoopStmt)stmt, nextStmt );
                break;
                
            case EStmtKind.ForEach:
                this.CreGraphForEach( (CASTForEachStmt)stmt, nextStmt );
                break;
                
            case EStmtKind.Case:
                this.CreGraphCase( (CASTCaseStmt)stmt, nextStmt );
                break;
                
            case EStmtKind.Execute:
                this.CreGraphExecute( (CASTExecuteStmt)stmt, nextStmt );
                break;

            // A yield without a value gets no successor and ends the path; one with a value
            // continues to nextStmt.
            case EStmtKind.Yield:
            {
                CASTYieldStmt yieldStmt = (CASTYieldStmt)stmt;
                if ( yieldStmt.ReturnValue == null )
                    break;
                
                oFlow.m_Next = nextStmt;
            }
            break;
                
            // BREAK jumps to the target loop's exit, its first fork successor. This works because
            // CreGraphLoop and CreGraphForEach set m_ForkNext before linking the body. When no
            // loop target resolves, an error is reported and the statement gets no successor.
            case EStmtKind.Break:
            {
                CASTStatement oDestStmt = (CASTStatement)stmt.ResolvedElement;
                if ( oDestStmt != null && ( oDestStmt is CASTLoopStmt || oDestStmt is CASTForEachStmt ) )
                {
                    CASTStatement nextStatement = (CASTStatement)oDestStmt.FlowInfo.m_ForkNext[0];
                    oFlow.m_Next = nextStatement;
                } else
                {
                    CError.Report( "No loop statements found" );
				}
			}
			break;
                
            // CYCLE jumps to the target loop's m_Next: the first header node or body statement, or
            // the variable assignment for FOREACH. Both loop builders set m_Next before linking
            // the body.
            case EStmtKind.Cycle:
            {
                CASTStatement oDestStmt = (CASTStatement)stmt.ResolvedElement;
                if ( oDestStmt != null && ( oDestStmt is CASTLoopStmt || oDestStmt is CASTForEachStmt ) )
                {
                    CASTStatement nextStatement = oDestStmt.FlowInfo.m_Next;
                    oFlow.m_Next = nextStatement;
                } else
                {
                    CError.Report( "No loop statements found" );
				}
			}
			break;
                
            // When the label did not resolve, m_Next stays null after the error, ending the path.
            case EStmtKind.Goto:
            {
                CASTStatement labeledStatement = (CASTStatement)stmt.ResolvedElement;
                if ( labeledStatement == null )
                    CError.Report( "No label found", stmt.Pos );
                oFlow.m_Next = labeledStatement;
            }
            break;
                
            case EStmtKind.BeginEnd:
            {
                CASTBeginEndStmt beginStmt = (CASTBeginEndStmt)stmt;
                if ( beginStmt.Statements.Count > 0 )
                {
                    beginStmt.FlowInfo.m_Next = (CASTStatement)beginStmt.Statements[0];
                    this.CreGraph( beginStmt.Statements, nextStmt );
				}
                else
                    beginStmt.FlowInfo.m_Next = nextStmt;
			}
			break;
                
            case EStmtKind.Checked:
            case EStmtKind.Unchecked:
            {
                CASTCheckedStmt checkedStmt = (CASTCheckedStmt)stmt;
                if ( checkedStmt.Statements.Count > 0 )
                {
                    checkedStmt.FlowInfo.m_Next = (CASTStatement)checkedStmt.Statements[0];
                    this.CreGraph( checkedStmt.Statements, nextStmt );
				}
                else
                    checkedStmt.FlowInfo.m_Next = nextStmt;
			}
			break;
                
            // The labeled statement takes over the inner statement's FlowInfo, so both form one
            // graph node whether control arrives by GOTO or by falling through. When the inner
            // statement linked nothing after itself, the chain continues from the labeled
            // statement.
            case EStmtKind.Labeled:
            {
                CASTStatement compiledStmt = ((CASTLabeledStmt)stmt).Statement;

                this.CreGraphStatement( compiledStmt, nextStmt );
                stmt.FlowInfo = compiledStmt.FlowInfo;
                if ( stmt.FlowInfo.m_SyntaxNext == null )
                    m_PrevStmt = stmt;
            }
            break;

            // These end a path: with no successor, they never reach the finish node.
            case EStmtKind.Exit:
            case EStmtKind.Return:
            case EStmtKind.Throw:
                break;

            default:
                oFlow.m_Next = nextStmt;
                break;
			}
		}

        /// <summary>
        /// The try node's m_Next enters the try block, and its forks enter the finally block and
        /// every catch clause. The try block and each catch clause flow into the finally block, or
        /// into nextStmt when there is none. Fork successors receive only what was assigned before
        /// the try statement, so catch and finally code is checked as if nothing in the try block
        /// had run.
        /// </summary>
        private void CreGraphTry( CASTTryCatchFinallyStmt stmt, CASTStatement nextStmt )
        {
            CASTStatement finallyStmt;
            bool bHasFinallyStmt = false;

            if ( ! stmt.FinallyStatementsExists || stmt.FinallyStatements.Count == 0 )
                finallyStmt = nextStmt;
            else
            {
                bHasFinallyStmt = true;
                finallyStmt = (CASTStatement)stmt.FinallyStatements[0];
                CASTStatement catchNext = null;
                // When the successor is the finish node, the finally block gets no successor, so
                // paths through it do not reach the finish node.
                if ( ! (nextStmt is CASTFinishStatement) )
                    catchNext = nextStmt;
                this.CreGraph( stmt.FinallyStatements, catchNext );
			}
                
            CASTStatement tryStmt;
            if ( stmt.TryStatements.Count == 0 )
                tryStmt = finallyStmt;
            else
            {
                tryStmt = (CASTStatement)stmt.TryStatements[0];
                this.CreGraph( stmt.TryStatements, finallyStmt );
			}

            stmt.FlowInfo.m_Next = tryStmt;
            stmt.FlowInfo.m_ForkNext = new ArrayList();
            if ( bHasFinallyStmt )
            {
                stmt.FlowInfo.m_ForkNext.Add( finallyStmt );
			}

            // An empty catch clause forks straight to the finally block or nextStmt.
            foreach (CASTCatchClause catchClause in stmt.CatchClauses)
            {
                if ( catchClause.Statements.Count > 0 )
                {
                    stmt.FlowInfo.m_ForkNext.Add( catchClause.Statements[0] );
                    this.CreGraph( catchClause.Statements, finallyStmt );
				}
                else
                    stmt.FlowInfo.m_ForkNext.Add( finallyStmt );
			}
		}

        /// <summary>
        /// Turns header expressions into synthetic expression statements so their reads are
        /// checked. Times, Step, Limit and PreWhileExpr are chained in that order ahead of the
        /// body. A post-condition becomes its own node after the body that returns to the loop
        /// statement. The header nodes sit on the path back into the body, so they are analysed
        /// again on every pass round the loop.
        /// </summary>
        private void CreGraphLoop( CASTLoopStmt stmt, CASTStatement nextStmt )
        {
            CASTExpressionStmt timesStmt = null;
            CASTExpressionStmt stepStmt  = null;
            CASTExpressionStmt toStmt    = null;
            CASTExpressionStmt whileStmt = null;
            CASTExpressionStmt postWhileStmt = null;
            ArrayList seqStmts  = new ArrayList();

            if ( stmt.Times != null )
            {
                CASTElement oParentObj = stmt.Times.ParentObject;
                timesStmt = new CASTExpressionStmt( stmt.Times, stmt.Times.Pos );
                timesStmt.InitParent = oParentObj;
                seqStmts.Add( timesStmt );
            }

            if ( stmt.Step != null )
            {
                CASTElement oParentObj = stmt.Step.ParentObject;
                stepStmt = new CASTExpressionStmt( stmt.Step, stmt.Step.Pos );
                stepStmt.InitParent = oParentObj;
                seqStmts.Add( stepStmt );
            }
            
            if ( stmt.Limit != null )
            {
                CASTElement oParentObj = stmt.Limit.ParentObject;
                toStmt = new CASTExpressionStmt( stmt.Limit, stmt.Limit.Pos );
                toStmt.InitParent = oParentObj;
                seqStmts.Add( toStmt );
            }
            
            if ( stmt.PreWhileExpr != null )
            {
                CASTElement oParentObj = stmt.PreWhileExpr.ParentObject;
                whileStmt = new CASTExpressionStmt( stmt.PreWhileExpr, stmt.PreWhileExpr.Pos );
                whileStmt.InitParent = oParentObj;
                seqStmts.Add( whileStmt );
            }
            
            if ( stmt.PostWhileExpr != null )
            {
                CASTElement oParentObj = stmt.PostWhileExpr.ParentObject;
                postWhileStmt = new CASTExpressionStmt( stmt.PostWhileExpr, stmt.PostWhileExpr.Pos );
                postWhileStmt.InitParent = oParentObj;
                // The post-condition node returns to the loop statement and forks to nextStmt, so
                // this exit is taken only after the body.
                this.CreGraphStatement( postWhileStmt, stmt );
                postWhileStmt.FlowInfo.m_ForkNext = new ArrayList();
                postWhileStmt.FlowInfo.m_ForkNext.Add( nextStmt );
            }
            
            CASTStatement oPrevStmt = null;
            CASTStatement oFirstStmt = null;
            
            foreach (CASTStatement seqStmt in seqStmts)
            {
                if ( oPrevStmt == null )
                    oFirstStmt = seqStmt;
                else
                    this.CreGraphStatement( oPrevStmt, seqStmt );
                
                oPrevStmt = seqStmt;
            }


            CASTStatement condStmt;
            
            if ( postWhileStmt != null )
                condStmt = postWhileStmt;
            else
                condStmt = stmt;
            
            
            CASTStatement startStmt;
            
            // With an empty body, the header chain leads straight to the condition node.
            if ( stmt.Statements.Count > 0 )
                startStmt = (CASTStatement)stmt.Statements[0];
            else
                startStmt = condStmt;

            if (oPrevStmt != null)
                this.CreGraphStatement( oPrevStmt, startStmt );

            CASTStatement loopStmt;
            
            if ( oFirstStmt != null )
                loopStmt = oFirstStmt;
            else
                loopStmt = startStmt;

            // For example, with Times and PreWhileExpr set, a body [s1, s2] and no post-condition:
            // loop to times, to while, to s1, to s2, back to loop, with the loop's fork leading to
            // nextStmt.
            stmt.FlowInfo.m_Next = loopStmt;
            // The exit edge exists before the body is linked, so a BREAK inside the body can read
            // m_ForkNext[0].
            stmt.FlowInfo.m_ForkNext = new ArrayList();
            stmt.FlowInfo.m_ForkNext.Add( nextStmt );
            
            this.CreGraph( stmt.Statements, condStmt );
		}

        /// <summary>
        /// The resulting graph runs FOREACH to the assignment, to the body, and back to FOREACH,
        /// with the fork as exit. An empty body makes FOREACH a plain pass-through with no fork.
        /// </summary>
        private void CreGraphForEach( CASTForEachStmt stmt, CASTStatement nextStmt )
        {
            if ( stmt.Statements == null || stmt.Statements.Count == 0 )
            {
                stmt.FlowInfo.m_Next = nextStmt;
                return;
            }

            CASTElement oParentObj = stmt.VarExpr.ParentObject;
            CASTType oType = stmt.VarExpr.GetExprType();
            EASTAssignType oRefType;
            // Reference types get the Reference operator, which makes GenUses mark the loop
            // variable as assigned, so reads inside the body are not flagged. The self-reference
            // on the right is ignored by GenUses.
            if ( (oType.IsReference && oType.Dimensions == 0) || oType.IsArrayReference )
                oRefType = EASTAssignType.Reference;
            else
                oRefType = EASTAssignType.Assign;
            
            CASTAssignStmt assignStmt = new CASTAssignStmt( stmt.VarExpr, oRefType, new CASTSelfReferenceExpr() );
            assignStmt.Pos = stmt.VarExpr.Pos;
            assignStmt.InitParent = oParentObj;
            this.CreGraphStatement( assignStmt, (CASTStatement)stmt.Statements[0] );
            
            stmt.FlowInfo.m_Next = assignStmt;
            stmt.FlowInfo.m_ForkNext = new ArrayList();
            stmt.FlowInfo.m_ForkNext.Add( nextStmt );
            
            this.CreGraph( stmt.Statements, stmt );
		}

        /// <summary>
        /// Wraps a test value, or a test value and its ToExpr joined by a binary node with no
        /// operator, in an expression statement so its reads are checked. GenUses handles that
        /// binary node as left then right.
        /// </summary>
        private CASTStatement CrePseudoStmt( CASTExpression exp1, CASTExpression exp2 )
        {
            CASTExpression oExpr;
            if ( exp2 == null )
            {
                oExpr = exp1;
                oExpr.Pos = exp1.Pos;
            }
            else
            {
                CASTBinaryOperatorExpr oOpExpr = new CASTBinaryOperatorExpr( exp1, EASTBinaryOperatorType.None, exp2 );
                oOpExpr.Pos = exp1.Pos;
                oExpr = oOpExpr;
            }
            
            return new CASTExpressionStmt( oExpr, oExpr.Pos );
        }

        /// <summary>
        /// The default statements are the m_Next successor, and every OF and OROF value becomes a
        /// fork successor through a pseudo statement. Each OF pseudo statement leads into its
        /// statements and then to the clause's first OROF pseudo statement. Each OROF pseudo
        /// statement leads into its statements and then to the next OROF, the last one to nextStmt.
        /// For example, OF p1 with body b1 and OROF p2 with body b2 gives forks p1 and p2, and the
        /// path p1, b1, p2, b2, nextStmt.
        /// </summary>
        private void CreGraphCase( CASTCaseStmt stmt, CASTStatement nextStmt )
        {
            if ( stmt.DefaultStatementsExists )
            {
                this.CreGraph( stmt.DefaultStatements, nextStmt );
                stmt.FlowInfo.m_Next = (CASTStatement)stmt.DefaultStatements[0];
            } else
                stmt.FlowInfo.m_Next = nextStmt;
            
            ArrayList forkNexts = new ArrayList();

            if ( stmt.ConditionsExists )
            {
                foreach (CASTOfClause ofClause in stmt.Conditions) 
                {
                    CASTStatement oPseudoStmt = this.CrePseudoStmt( ofClause.TestExpr, ofClause.ToExpr );
                    forkNexts.Add( oPseudoStmt );
                    
                    CASTStatement oPrevPseudoStmt, oFirstPseudoStmt;
                    oFirstPseudoStmt = oPrevPseudoStmt = null;
                    
                    CASTOrOfClause oPrevOrOfClause = null;
                    
                    if ( ofClause.OrOfsExists )
                    {
                        foreach ( CASTOrOfClause orOfClause in ofClause.OrOfs )
                        {
                            CASTStatement oOrPseudoStmt;
                            oOrPseudoStmt = this.CrePseudoStmt( orOfClause.TestExpr, orOfClause.ToExpr );
                            if ( oPrevOrOfClause != null )
                            {
                                if ( oPrevOrOfClause.Statements.Count > 0 )
                                {
                                    this.CreGraphStatement( oPrevPseudoStmt, ( CASTStatement )oPrevOrOfClause.Statements[0] );
                                    this.CreGraph( oPrevOrOfClause.Statements, oOrPseudoStmt );
                                }
                                else
                                {
                                    this.CreGraphStatement( oPrevPseudoStmt, oOrPseudoStmt );
                                }
                            }

                            if ( oFirstPseudoStmt == null )
                                oFirstPseudoStmt = oOrPseudoStmt;

                            forkNexts.Add( oOrPseudoStmt );

                            oPrevPseudoStmt = oOrPseudoStmt;
                            oPrevOrOfClause = orOfClause;
                        }
                    }
                    
                    if ( oPrevOrOfClause != null )
                    {
                        if ( oPrevOrOfClause.Statements.Count > 0 )
                        {
                            this.CreGraphStatement( oPrevPseudoStmt, ( CASTStatement ) oPrevOrOfClause.Statements[0] );
                            this.CreGraph( oPrevOrOfClause.Statements, nextStmt );
                        }
                        else
                        {
                            this.CreGraphStatement( oPrevPseudoStmt, nextStmt );
                        }
                    }
                    
                    CASTStatement oActualNext;
                    
                    if ( oFirstPseudoStmt == null )
                        oActualNext = nextStmt;
                    else
                        oActualNext = oFirstPseudoStmt;
                    
                    if ( ofClause.Statements.Count > 0 )
                    {
                        this.CreGraphStatement( oPseudoStmt, (CASTStatement)ofClause.Statements[0] );
                        this.CreGraph( ofClause.Statements, oActualNext );
                    }
                    else
                        this.CreGraphStatement( oPseudoStmt, oActualNext );
				}
			}

            // When no pseudo statement was made, the CASE keeps no fork and only the default path.
            if ( forkNexts.Count > 0 )
                stmt.FlowInfo.m_ForkNext = forkNexts;
		}

        /// <summary>
        /// The default statement is the m_Next successor and each listed statement is a fork
        /// successor; all of them lead to nextStmt, so each path through the graph passes exactly
        /// one of them.
        /// </summary>
        private void CreGraphExecute( CASTExecuteStmt stmt, CASTStatement nextStmt )
        {
            if ( stmt.DefaultStatement != null )
            {
                this.CreGraphStatement( stmt.DefaultStatement, nextStmt );
                stmt.FlowInfo.m_Next = stmt.DefaultStatement;
            } else
                stmt.FlowInfo.m_Next = nextStmt;

            ArrayList forkNexts = new ArrayList();
            stmt.FlowInfo.m_ForkNext = forkNexts;
            
            foreach (CASTStatement labeledStatement in stmt.Statements) 
            {
                forkNexts.Add( labeledStatement );
                this.CreGraphStatement( labeledStatement, nextStmt );
			}
		}

        // These are .NET ref args 
        bool IsDotNetRef(CASTExpression exp)
        {
            // Holds only for a plain name resolving to a variable whose internal type is CLASS,
            // OBJECT or STRING and which is not a Clarion class. For such a variable an ordinary
            // assignment is treated as assigning it.
            if ((exp is CASTSimpleReferenceExpr) && (exp.ResolvedElement is CASTVariableDecl))
            {
                CASTVariableDecl decl = (CASTVariableDecl) exp.ResolvedElement;
                if (decl.Type.IsClarionClass())
                   return false;
                if (decl.Type.InternalType == EClarType.CLASS || 
                        decl.Type.InternalType == EClarType.OBJECT || 
                        decl.Type.InternalType == EClarType.STRING)
                   return true;
                else
                   return false;
            }
            else
                return false;
        }
			
        /// <summary>
        /// True when the target is an OUT parameter and either the operator is reference or
        /// compatibility, or the parameter type is a value type, CLASS or STRING. GenUses then
        /// treats the assignment as assigning the parameter. Any other target gives false.
        /// </summary>
        bool CheckOutParmCond(CASTExpression exp, EASTAssignType oper)
        {
            if (exp.ResolvedElement is CASTParameterDecl)
            {
                CASTParameterDecl prm = (CASTParameterDecl)exp.ResolvedElement;
                if (! prm.IsOut)
                    return false;
                if (oper == EASTAssignType.Reference || oper == EASTAssignType.Compatibility)
                    return true;
                CASTType type = prm.Type;
                if (type.IsValueType())
                    return true;
                if (type.InternalType == EClarType.CLASS || type.InternalType == EClarType.STRING)
                    return true;
            }
            else
                return false;
            return false;
        }			
			
		/// <summary>
		/// Collects, for one statement's own expressions, the tracked variables read before being
		/// assigned in the statement (bitUses) and those it assigns (trueAsns, falseAsns). Nested
		/// blocks are not included. Outside If, the two sets are intersected both ways so that both
		/// hold only what is assigned on every outcome. bitPhatom is an empty scratch set that
		/// serves as the already-assigned input.
		/// </summary>
		private void GenUses( CASTStatement oStmt, BitArray bitUses, BitArray trueAsns, BitArray falseAsns )
		{
		    if ( oStmt == null )
		        return;
		    
		    
		    BitArray bitPhatom = this.CreBitArray();
		    switch ( oStmt.Kind )
		    {
		    case EStmtKind.Labeled:
		    {
		        CASTLabeledStmt labeledStmt = (CASTLabeledStmt)oStmt;
		        this.GenUses( labeledStmt.Statement, bitUses, trueAsns, falseAsns );
		    }
		    break;
		    
		    case EStmtKind.Assign:
		    {
		        CASTAssignStmt oAssignStmt = (CASTAssignStmt)oStmt;
		        // The right side is analysed first, so assigning a variable from an expression
		        // that reads it still counts as a read before assignment.
		        this.GenUses( oAssignStmt.RightExpr, bitUses, bitPhatom, trueAsns, falseAsns );
		        trueAsns.And( falseAsns );
		        falseAsns.And( trueAsns );

		        CASTExpression oLeftExpr = oAssignStmt.LeftExpr;

                // These forms assign the target. A plain tracked name is marked assigned. Any
                // other target form is analysed for its reads, with what the right side assigned
                // already counted.
                if ( oAssignStmt.Operator == EASTAssignType.Reference || oAssignStmt.Operator == EASTAssignType.Compatibility || IsDotNetRef(oLeftExpr) || CheckOutParmCond(oLeftExpr, oAssignStmt.Operator) )
                {
                    if ( oLeftExpr is CASTSimpleReferenceExpr )
                    {
                        if ( oLeftExpr.ResolvedElement is CASTVariableDecl || oLeftExpr.ResolvedElement is CASTParameterDecl )
                        {
                            int nDeclID = this.GetDeclID( (CASTDeclaration)oLeftExpr.ResolvedElement );
                            if ( nDeclID != -1 )
                            {
                                trueAsns[nDeclID] = true;
                                falseAsns[nDeclID] = true;
                            }
                        }
                    }
                    else
                    {
                        this.GenUses( oLeftExpr, bitUses, (BitArray)trueAsns.Clone(), trueAsns, falseAsns );
                        trueAsns.And( falseAsns );
                        falseAsns.And( trueAsns );
                    }
                }
                else
                {
                    // An ordinary value assignment to a plain non-reference name touches nothing
                    // tracked, so the statement ends here. Otherwise the target is analysed as a
                    // read: storing a value through an unassigned reference variable is reported.
                    if ( oLeftExpr is CASTSimpleReferenceExpr )
                    {
                        if ( oLeftExpr.ResolvedElement is CASTVariableDecl || oLeftExpr.ResolvedElement is CASTParameterDecl )
                        {
                            CASTType oDeclType = oLeftExpr.GetExprType();
                            if ( oDeclType.IsReference == false )
                                return;
                        }
                    }
                    
                    this.GenUses( oLeftExpr, bitUses, bitPhatom, trueAsns, falseAsns );
                    trueAsns.And( falseAsns );
                    falseAsns.And( trueAsns );
		        }
		    }
		    break;
		    
		    case EStmtKind.Throw:
		    {
		        CASTThrowStatement oThrowStmt = (CASTThrowStatement)oStmt;
		        this.GenUses( oThrowStmt.ToThrow, bitUses, bitPhatom, trueAsns, falseAsns );
		        trueAsns.And( falseAsns );
		        falseAsns.And( trueAsns );
		    }
		    break;
		    
		    // Neither has an expression of its own to analyse here; a try statement's blocks are
		    // separate nodes.
		    case EStmtKind.Goto:
		    case EStmtKind.TryCatchFinally:
		        break;
		    
		    case EStmtKind.Loop:
		    {
		        CASTLoopStmt loopStmt = (CASTLoopStmt)oStmt;
		        // Only the initial assignment is analysed here, since header expressions become
		        // synthetic nodes in CreGraphLoop. Its target name is also marked as used.
		        this.GenUses( loopStmt.InitStatement, bitUses, trueAsns, falseAsns );
		        
                if ( loopStmt.InitStatement != null && loopStmt.InitStatement != null )
                {
                    CASTAssignStmt initStmt = loopStmt.InitStatement;
                    if ( initStmt.LeftExpr is CASTSimpleReferenceExpr )
                        this.m_htDeclUsed[initStmt.LeftExpr.ResolvedElement] = true;
                }
            }
			break;
                
		    case EStmtKind.Break:
            case EStmtKind.Cycle:
                break;
                
            case EStmtKind.If:
                // No intersection here: CreGraphStatement keeps the condition's true and false
                // sets apart for the two branches.
                this.GenUses( ((CASTIfStmt)oStmt).Condition, bitUses, bitPhatom, trueAsns, falseAsns );
                break;
                
            case EStmtKind.Case:
                this.GenUses( ((CASTCaseStmt)oStmt).Expr, bitUses, bitPhatom, trueAsns, falseAsns );
                trueAsns.And( falseAsns );
                falseAsns.And( trueAsns );
                break;
                
            case EStmtKind.Execute:
                this.GenUses( ((CASTExecuteStmt)oStmt).StatementIndex, bitUses, bitPhatom, trueAsns, falseAsns );
                trueAsns.And( falseAsns );
                falseAsns.And( trueAsns );
                break;
                
            case EStmtKind.Expression:
                this.GenUses( ((CASTExpressionStmt)oStmt).Expr, bitUses, bitPhatom, trueAsns, falseAsns );
                trueAsns.And( falseAsns );
                falseAsns.And( trueAsns );
                break;
                
		    case EStmtKind.BeginEnd:
                break;

            case EStmtKind.Return:
                // Reads in the returned value are checked, but its assignments go into throwaway
                // clones, since a return has no successor to carry them to.
                this.GenUses( ((CASTReturnStmt)oStmt).ReturnValue, bitUses, bitPhatom, (BitArray)bitPhatom.Clone(), (BitArray)bitPhatom.Clone() );
				break;
                
            case EStmtKind.Yield:
                this.GenUses( ((CASTReturnStmt)oStmt).ReturnValue, bitUses, bitPhatom, (BitArray)bitPhatom.Clone(), (BitArray)bitPhatom.Clone() );
				break;

            case EStmtKind.Do:
            case EStmtKind.Exit:
            case EStmtKind.Checked:
            case EStmtKind.Unchecked:
                break;

            case EStmtKind.ForEach:
                this.GenUses( ((CASTForEachStmt)oStmt).ContainerExpr, bitUses, bitPhatom, trueAsns, falseAsns );
                trueAsns.And( falseAsns );
                falseAsns.And( trueAsns );
                break;

            case EStmtKind.Lock:
                this.GenUses( ((CASTLockStmt)oStmt).Expr, bitUses, bitPhatom, trueAsns, falseAsns );
                trueAsns.And( falseAsns );
                falseAsns.And( trueAsns );
                break;
                
            default:
                // Any other statement kind trips Trace.Assert and contributes nothing.
                System.Diagnostics.Trace.Assert( false );
                break;
			}
		}

        /// <summary>
        /// Analyses each expression of a possibly nested collection against the same bitAsnsIn, so
        /// one element's assignments do not count as earlier for the next element. The true outcome
        /// of each element is written into bitAsnsOut. bitAsnsOut is then intersected with a copy
        /// of bitAsnsIn that received the element's false-outcome assignments.
        /// </summary>
        private void GenUses( CASTExpressionCollection coll, BitArray bitUses, BitArray bitAsnsIn, BitArray bitAsnsOut )
        {
            foreach ( object oExpr in coll )
            {
                if ( oExpr is CASTExpression )
                {
                    BitArray bitIn  = bitAsnsIn;
                    BitArray bitOut = bitAsnsOut;
                    BitArray bitPhatom = (BitArray)bitAsnsIn.Clone();
                    this.GenUses( (CASTExpression)oExpr, bitUses, bitIn, bitOut, bitPhatom );
                    bitOut.And( bitPhatom );
                }
                else if ( oExpr is CASTExpressionCollection )
                {
                    this.GenUses( (CASTExpressionCollection)oExpr, bitUses, bitAsnsIn, bitAsnsOut );
                }
			}
		}

        /// <summary>
        /// bitAsnsIn holds variables already assigned earlier in the same statement, so reading
        /// them is not a use. bitTrueAsns and bitFalseAsns collect what the expression assigns when
        /// it yields true or false. For non-boolean operands both sets are intersected, so each
        /// holds what is assigned either way. Callers often pass the same array in more than one
        /// position.
        /// </summary>
        private void GenUses( CASTExpression oExpr, BitArray bitUses, BitArray bitAsnsIn, BitArray bitTrueAsns, BitArray bitFalseAsns)
        {
            if ( oExpr == null )
                return;

            switch (oExpr.Kind)
            {
            case EExprKind.Default:
            case EExprKind.Empty:
            case EExprKind.Primitive:
                break;
            case EExprKind.UnaryOperator:
                {
                CASTUnaryOperatorExpr oUnary = (CASTUnaryOperatorExpr)oExpr;
                
                if ( oUnary.Operator == EASTUnaryOperatorType.Not )
                {
                    // NOT swaps the outcomes: what the operand assigns when true is assigned when
                    // the NOT is false.
                    this.GenUses( oUnary.Expr, bitUses, bitAsnsIn, bitFalseAsns, bitTrueAsns );
                }
                else
                {
                    this.GenUses( oUnary.Expr, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                    bitTrueAsns.And( bitFalseAsns );
                    bitFalseAsns.And( bitTrueAsns );
				}
			}
			break;
                
            case EExprKind.Is:
            {
                this.GenUses( ((CASTIsExpr)oExpr).Target, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );
			}
			break;
                
            case EExprKind.BinaryOperator:
            {
                CASTBinaryOperatorExpr oBinary = (CASTBinaryOperatorExpr)oExpr;
                
                // The left operand's true-outcome assignments go to bitIn2Or and its false-outcome
                // ones to bitTmpAsns; both start from bitAsnsIn.
                BitArray bitTmpAsns = (BitArray)bitAsnsIn.Clone();
                BitArray bitIn2Or   = (BitArray)bitAsnsIn.Clone();
                this.GenUses( oBinary.LeftExpr, bitUses, bitAsnsIn, bitIn2Or, bitTmpAsns );
                
                // The right operand of AND runs only when the left was true, so it starts from the
                // left's true set. The whole is true only when both sides were true, and its false
                // set is the intersection of the left's and the right's false sets.
                if ( oBinary.Operator == EASTBinaryOperatorType.LogicalAnd )
                {
                    BitArray bitTmpAsns2 = (BitArray)bitAsnsIn.Clone();
                    BitArray bitIn2And   = (BitArray)bitIn2Or.Clone();
                    this.GenUses( oBinary.RightExpr, bitUses, bitIn2Or, bitIn2And, bitTmpAsns2 );
                    bitTmpAsns2.And( bitTmpAsns );
                    bitTrueAsns.Or( bitIn2And );
                    bitFalseAsns.Or( bitTmpAsns2 );
                }
                else if ( oBinary.Operator == EASTBinaryOperatorType.LogicalOr )
                {
                    // Short circuit with TRUE condition
                    BitArray bitTmpAsn3 = (BitArray)bitTmpAsns.Clone();
                    // Here the right operand starts from the left's false set. The whole is true
                    // when either side was true, which gives the intersection of both true sets.
                    // It is false only when both were false, which is the right's false set,
                    // already including the left's.
                    BitArray bitIn2Or2  = (BitArray)bitAsnsIn.Clone();
                    this.GenUses( oBinary.RightExpr, bitUses, bitTmpAsns, bitIn2Or2, bitTmpAsn3 );
                    bitIn2Or2.And( bitIn2Or );
                    bitTrueAsns.Or( bitIn2Or2 );
                    bitFalseAsns.Or( bitTmpAsn3 );
                }
                else
                {
                    // Other operators evaluate both sides. The right side treats as assigned what
                    // the left assigns on both outcomes, and its results go into the caller's
                    // sets.
                    bitTmpAsns.And( bitIn2Or );
                    this.GenUses( oBinary.RightExpr, bitUses, bitTmpAsns, bitTrueAsns, bitFalseAsns );
                    bitTrueAsns.And( bitFalseAsns );
                    bitFalseAsns.And( bitTrueAsns );
			    }
			}
		    break;
                
		    case EExprKind.New:
		    {
		        // Constructor arguments are analysed in order, each seeing what earlier ones
		        // assigned. Initializer expressions then add to the true set, and the false set
		        // receives the same bits.
		        CASTObjectCreateExpr objExpr = (CASTObjectCreateExpr)oExpr;
                foreach ( CASTExpression parmExpr in objExpr.Parameters ) 
                {
                    this.GenUses( parmExpr, bitUses, (BitArray)bitTrueAsns.Clone(), bitTrueAsns, bitFalseAsns );
                    bitTrueAsns.And( bitFalseAsns );
                    bitFalseAsns.And( bitTrueAsns );
                }
                    
                this.GenUses( objExpr.InitList, bitUses, (BitArray)bitTrueAsns.Clone(), bitTrueAsns );
                bitFalseAsns.Or( bitTrueAsns );
            }
			break;

            case EExprKind.SimpleReference:
		        // An OUT argument assigns a tracked variable; any other reference to a tracked
		        // variable not in bitAsnsIn is a read before assignment. Every reference to a
		        // variable or parameter, tracked or not, marks its declaration as used.
		        if (oExpr.ResolvedElement is CASTVariableDecl || oExpr.ResolvedElement is CASTParameterDecl) 
		        {
                    int nDeclID = this.GetDeclID( (CASTDeclaration)oExpr.ResolvedElement );
                    if ( oExpr.IsOutArg ) 
                    {
                        if ( nDeclID != -1 )
                        {
                            bitTrueAsns[nDeclID] = true;
                            bitFalseAsns[nDeclID] = true;
                        }
                    } else if ( nDeclID != -1 && ! bitAsnsIn[nDeclID] )
                        bitUses[nDeclID] = true;
                    this.m_htDeclUsed[oExpr.ResolvedElement] = true;
                }
                break;
			    
            case EExprKind.Parent:
            case EExprKind.Self:
                break;

            case EExprKind.MemberReference:
                // Only the target object is analysed.
                this.GenUses( ((CASTMemberReferenceExpr)oExpr).TargetObject, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );
                break;
                
            case EExprKind.WithArguments:
            {
                // The callee expression is analysed first, then the arguments left to right, each
                // ordinary argument seeing what earlier ones assigned. Assignments through OUT
                // arguments are collected in bitOut and merged only after the last argument. A
                // later argument that reads the same variable is therefore still checked as if the
                // OUT argument had not yet assigned it.
                CASTWithArgumentsExpr argsExpr = (CASTWithArgumentsExpr)oExpr;
                this.GenUses( argsExpr.Expr, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );

                BitArray bitIn  = (BitArray)bitTrueAsns.Clone();
                BitArray bitOut = this.CreBitArray();
                foreach (CASTExpression oArgExpr in argsExpr.Arguments) 
                {
                    if ( oArgExpr.IsOutArg )
                    {
                        this.GenUses( oArgExpr, bitUses, bitIn, bitOut, bitOut );
                    }
                    else
                    {
                        this.GenUses( oArgExpr, bitUses, bitIn, bitTrueAsns, bitFalseAsns );
                        bitTrueAsns.And( bitFalseAsns );
                        bitFalseAsns.And( bitTrueAsns );
                        bitIn = bitTrueAsns;
                    }
                }

                bitTrueAsns.Or( bitOut );
                bitFalseAsns.Or( bitOut );
            }
            break;

            case EExprKind.WithIndices:
            {
                // The base expression comes first, then each index, each seeing what earlier parts
                // assigned.
                CASTWithIndicesExpr indexExpr = (CASTWithIndicesExpr)oExpr;

                this.GenUses( indexExpr.Expr, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );

                foreach (CASTExpression oArgExpr in indexExpr.Indices) 
                {
                    this.GenUses( oArgExpr, bitUses, (BitArray)bitTrueAsns.Clone(), bitTrueAsns, bitFalseAsns );
                    bitTrueAsns.And( bitFalseAsns );
                    bitFalseAsns.And( bitTrueAsns );
                }
            }
            break;

            case EExprKind.Slice:
            {
                // From is analysed before To, and To sees what From assigned.
                CASTSliceExpr qualExpr = (CASTSliceExpr)oExpr;

                this.GenUses( qualExpr.From, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );

                this.GenUses( qualExpr.To, bitUses, (BitArray)bitTrueAsns.Clone(), bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );
            }
            break;

            case EExprKind.Convert:
            {
                CASTConvertExpr convExpr = (CASTConvertExpr)oExpr;
                this.GenUses( convExpr.From, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );
            }
            break;

            case EExprKind.TypeOf:
                break;

            case EExprKind.Lambda:
            {
                // The lambda body is analysed as if it were evaluated at this point in the
                // statement.
                CASTLambdaExpr lambdaExpr = (CASTLambdaExpr)oExpr;
                this.GenUses( lambdaExpr.BodyExpr, bitUses, bitAsnsIn, bitTrueAsns, bitFalseAsns );
                bitTrueAsns.And( bitFalseAsns );
                bitFalseAsns.And( bitTrueAsns );
            }
            break;
			    
            default:
                // Any other expression kind trips Trace.Assert and contributes nothing.
                System.Diagnostics.Trace.Assert(false);
                break;
            }
	    }
	}
}
