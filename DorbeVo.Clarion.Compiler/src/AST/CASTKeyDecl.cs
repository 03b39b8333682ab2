/*
 * Models a KEY or INDEX declaration of a file. ResolveNames sizes two per-component arrays from
 * the argument list, resolves the base declaration, and takes a key number from the owning file's
 * key counter. Each argument may carry a leading + or - that sets its sort direction and is then
 * removed. It must resolve to a file field, whose offset is stored. ProcessAttributes turns
 * attributes into flag bits, and IASTFileKey hands the arrays and flags to whatever consumes keys.
 */
using System;

using Clarion;

using ClarionCompilerFile;

namespace ClarionCompiler.AST
{
	public class CASTKeyDecl : CASTVariableDecl, IASTFileKey
	{
		private CASTFileDecl m_oFile;
		/// <summary>
		/// Offset of each key component's field, in declaration order; entries whose argument did
		/// not resolve to a file field stay 0.
		/// </summary>
		private int[] m_arrFields;
		/// <summary>
		/// True where that component sorts descending; parallel to m_arrFields.
		/// </summary>
		private bool[] m_arrSortDesc;
		private int m_iNum = -1;

		public CASTKeyDecl() : base(new CASTType(EClarType.KEY))
		{
		}

		public CASTKeyDecl(bool bIndex)
			: base(new CASTType(EClarType.KEY))
		{
			// An index declaration, which later blocks the PRIMARY and DUP attributes.
			Index = bIndex;
		}

		//Properties
		public bool Index
		{
			get { if((m_iFlags & EState.AttrInherited) != 0) return true; return false; }
			set 
			{
				if(value)
					m_iFlags |= EState.AttrInherited;
				else
					m_iFlags &= ~EState.AttrInherited;
			}
		}

		public bool Primary
		{
			get { if((m_iFlags & EState.GlobalClass) != 0) return true; return false; }
			set 
			{
				if(value)
					m_iFlags |= EState.GlobalClass;
				else
					m_iFlags &= ~EState.GlobalClass;
			}
		}

		public  bool Opt
		{
			get { if((m_iFlags & EState.Binary) != 0) return true; return false; }
			set 
			{
				if(value)
					m_iFlags |= EState.Binary;
				else
					m_iFlags &= ~EState.Binary;
			}
		}

		public  bool NoCase
		{
			get { if((m_iFlags & EState.DefaultAttribute) != 0) return true; return false; }
			set 
			{
				if(value)
					m_iFlags |= EState.DefaultAttribute;
				else
					m_iFlags &= ~EState.DefaultAttribute;
			}
		}

		public  bool Dup
		{
			get { if((m_iFlags & EState.AttrAllowMultiple) != 0) return true; return false; }
			set 
			{
				if(value)
					m_iFlags |= EState.AttrAllowMultiple;
				else
					m_iFlags &= ~EState.AttrAllowMultiple;
			}
		}

		//Methods
		public CASTFileDecl GetFile()
		{
			return m_oFile;
		}

		public int GetNum()
		{
			return m_iNum;
		}

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			if(Resolved)
				return this;

			// Sized before base.ResolveNames runs, so the count is the number of components as
			// written.
			m_arrFields = new int[Arguments.Count];
			m_arrSortDesc = new bool[Arguments.Count];

			base.ResolveNames(oParent, oOwnerClass, oParams);

			// The caller must pass the enclosing CASTFileDecl as params, or this cast throws.
			m_oFile = (CASTFileDecl)oParams;
			m_iNum = m_oFile.IncreaseKeysCounter();

			for(int i=0; i<Arguments.Count; i++)
			{
				CASTExpression oExpr=(CASTExpression)Arguments[i];
				// For KEY(-Date,+Id) the flags become true, false; a component with no sign keeps
				// the default false, which is ascending.
				if(oExpr is CASTUnaryOperatorExpr)
				{
					CASTUnaryOperatorExpr oUnary = (CASTUnaryOperatorExpr)oExpr;
					switch(oUnary.Operator)
					{
						case EASTUnaryOperatorType.Plus:
							m_arrSortDesc[i] = false;
							break;
						case EASTUnaryOperatorType.Minus:
							m_arrSortDesc[i] = true;
							break;
						// Any other unary operator is reported, but its operand is still unwrapped
						// and resolved.
						default:
							CError.Report(ErrorCode.BAD_KEY_OPERATOR, oUnary.Pos);
							break;
					}
					// The sign is removed from the argument list too, so later passes see only the
					// field expression.
					Arguments[i] = oUnary.Expr;
					oExpr = oUnary.Expr;
				}

				// Resolution runs with this key as parent, and the returned, possibly substituted,
				// expression is the one checked.
				oExpr = (CASTExpression)oExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

				if(oExpr.ResolvedElement is IASTFileField)
				{
					IASTFileField oField = (IASTFileField)oExpr.ResolvedElement;
					// Stores the offset of the expression, not the field object.
					m_arrFields[i] = oExpr.GetOffset();
				}
				else
				{
					CError.Report(ErrorCode.INVALID_KEY_ELEMENT, oExpr.Pos);
				}
			}

			return this;
		}

		public override void ProcessAttributes()
		{
			if(AttributesExists)
			{
				foreach(CASTAttribute oAttr in Attributes)
				{
					switch(oAttr.AttrType)
					{
						case EASTAttributeType.PRIMARY:
							// On an INDEX, PRIMARY is left unprocessed and is passed on to
							// base.ProcessAttributes.
							if(!Index)
							{
								Primary = true;
								oAttr.Processed = true;
							}
							break;
						case EASTAttributeType.OPT:
							Opt = true;
							oAttr.Processed = true;
							break;
						case EASTAttributeType.NOCASE:
							NoCase = true;
							oAttr.Processed = true;
							break;
						case EASTAttributeType.DUP:
							// Like PRIMARY, DUP is applied only to a KEY; on an INDEX it stays
							// unprocessed.
							if(!Index)
							{
								Dup = true;
								oAttr.Processed = true;
							}
							break;
					}
				}
			}

			// Runs after the key-specific pass so the base sees which attributes were already
			// marked processed.
			base.ProcessAttributes();
		}

		/// <summary>
		/// Returns the number taken from the file's key counter; it stays -1 until ResolveNames has
		/// run.
		/// </summary>
		int IASTFileKey.GetId()
		{
			return m_iNum;
		}
		IASTFile IASTFileKey.GetFile()
		{
			return m_oFile;
		}
		bool IASTFileKey.IsIndex()
		{
			return Index;
		}
		bool IASTFileKey.IsPrimary()
		{
			return Primary;
		}
		bool IASTFileKey.IsOpt()
		{
			return Opt;
		}
		bool IASTFileKey.IsDup()
		{
			return Dup;
		}
		string IASTFileKey.GetLabel()
		{
			return Name;
		}
		string IASTFileKey.GetName()
		{
			return ExtName;
		}
		bool IASTFileKey.IsSortNoCase()
		{
			return NoCase;
		}
		int[] IASTFileKey.GetFields()
		{
			// Returns the array itself, so changes made by a caller show up in this declaration.
			return m_arrFields;
		}
		bool[] IASTFileKey.GetSortOrderDesc()
		{
			return m_arrSortDesc;
		}
	}
}
