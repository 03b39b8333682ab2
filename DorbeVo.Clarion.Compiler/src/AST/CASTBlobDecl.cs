/*
 * Models a BLOB or MEMO field inside a file declaration. ResolveNames takes the owning file from
 * its params, draws this field's sequence number from that file's blob counter, and for a MEMO
 * turns its single constant argument into a length. Binary and Memo are kept as bits in the shared
 * flag word, and IASTFileBlob exposes the resolved state.
 */
using System;

using Clarion;

using ClarionCompilerFile;

namespace ClarionCompiler.AST
{
	public class CASTBlobDecl : CASTVariableDecl, IASTFileBlob
	{
		/// <summary>
		/// Owning file, set from the params passed to ResolveNames; null until that runs.
		/// </summary>
		private CASTFileDecl m_oFile;
		/// <summary>
		/// MEMO length from the declaration argument; stays -1 for a BLOB or when no valid length
		/// was given.
		/// </summary>
		private int m_iLength=-1;
		private int m_iNum = -1;


		public CASTBlobDecl() : base(new CASTType(EClarType.BLOB))
		{
		}

		public CASTBlobDecl(bool bMemo)
			: base(new CASTType(EClarType.BLOB))
		{
			// Setting Memo also swaps the declared type to MEMO.
			Memo = bMemo;
		}

		public int GetNum()
		{
			return m_iNum;
		}

		public CASTFileDecl GetFile()
		{
			return m_oFile;
		}

		public int GetLength()
		{
			return m_iLength;
		}

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			if(Resolved)
				return this;

			// The caller must pass the enclosing CASTFileDecl as params, or this cast throws.
			m_oFile = (CASTFileDecl)oParams;
			m_iNum = m_oFile.IncreaseBlobsCounter();

			// Only a returned number of exactly 256 is reported; resolution still goes on after
			// the error.
			if(m_iNum == 256)
				CError.Report(ErrorCode.TOO_MANY_FILE_BLOBS, Pos);

			if(Memo)
			{
				if(Arguments.Count > 1)
				{
					CError.Report(ErrorCode.TOO_MANY_MEMO_PARAMS, Pos);
				}
				else if(Arguments.Count == 1)
				{
					object oVal = ((CASTExpression)(Arguments[0])).Evaluate();
					// -1 doubles as the failure marker: a value Convert cannot turn into an int,
					// or a literal -1, both report INVALID_MEMO_PARAM.
					int iVal=-1;
					try
					{
						iVal = Convert.ToInt32(oVal);
					}
					catch{}
					if(iVal == -1)
						CError.Report(ErrorCode.INVALID_MEMO_PARAM, Pos);
					else
					{
						// For MEMO(200) the length becomes 200 and the argument is dropped, so
						// base.ResolveNames no longer receives it.
						m_iLength = iVal;
						Arguments.Clear();
					}
				}
			}

			base.ResolveNames(oParent, oOwnerClass, oParams);

			return this;
		}

		/// <summary>
		/// Hides the inherited Binary so the bit is read and set on this class's flag word.
		/// </summary>
		new public bool Binary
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

		public bool Memo
		{
			get { if((m_iFlags & EState.GlobalClass) != 0) return true; return false; }
			set 
			{
				if(value)
				{
					m_iFlags |= EState.GlobalClass;

					Type = new CASTType(EClarType.MEMO);
				}
				else
					m_iFlags &= ~EState.GlobalClass;
			}
		}

		public override void ProcessAttributes()
		{
			if(AttributesExists)
			{
				foreach(CASTAttribute oAttr in Attributes)
				{
					switch(oAttr.AttrType)
					{
						case EASTAttributeType.BINARY:
							Binary = true;
							oAttr.Processed = true;
							break;
					}
				}
			}

			base.ProcessAttributes();
		}

		//IASTFileBlob
		bool IASTFileBlob.IsMemo()
		{
			return Memo;
		}

		bool IASTFileBlob.IsBinary()
		{
			return Binary;
		}

		string IASTFileBlob.GetLabel()
		{
			return Name;
		}
		string IASTFileBlob.GetName()
		{
			return ExtName;
		}
		int IASTFileBlob.GetLength()
		{
			return m_iLength;
		}
	}
}
