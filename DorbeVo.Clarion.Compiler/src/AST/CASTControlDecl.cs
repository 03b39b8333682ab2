/*
 * Assigns numeric use IDs to a Clarion control declaration and builds a validator for its
 * attributes. CalculateUseID carries a running counter across successive controls. When the
 * GlobalClass flag bit is set, the control keeps its own ID and counting resumes after it.
 * PrepareValidate gets a validator by reflection from the runtime control class, then passes it
 * the control's position, constructor arguments and the arguments of each attribute.
 */
using System;

namespace ClarionCompiler.AST
{
	public class CASTControlDecl : CASTVariableDecl, IASTControl
	{
		private int m_iUseID;
		public int UseID
		{
			get { return m_iUseID; }
			set { m_iUseID = value; }
		}

		/// <summary>
		/// The GlobalClass bit of m_iFlags stores this value, so anything else that reads that bit
		/// sees it too.
		/// </summary>
		public bool SetCounter
		{
			get
			{
				if ((m_iFlags & EState.GlobalClass) > 0)
					return true;
				return false;
			}
			set
			{
				if (value)
					m_iFlags |= EState.GlobalClass;
				else
					m_iFlags &= ~(EState.GlobalClass);
			}
		}

		/// <summary>
		/// With SetCounter false and iNextID 5, UseID becomes 5 and 6 is returned. With SetCounter
		/// true and UseID 10, 11 is returned whatever was passed in.
		/// </summary>
		public int CalculateUseID(int iNextID)
		{
			if (SetCounter)
				iNextID = m_iUseID + 1;
			else
			{
				m_iUseID = iNextID;
				iNextID++;
			}

			return iNextID;
		}

		public void SetIDCounter()
		{
			SetCounter = true;
		}

	#region attribute fields
		private CASTExpression m_oUseVar;
		public CASTExpression UseVar
		{
			get { return m_oUseVar; }
			set { m_oUseVar = value; }
		}
	#endregion

		public bool AttrFormat
		{
			get
			{
				if ((m_iFlags & EState.AttrFormat) > 0)
					return true;
				return false;
			}
			set
			{
				if (value)
					m_iFlags |= EState.AttrFormat;
				else
					m_iFlags &= ~EState.AttrFormat;
			}
		}

		public bool AttrUse
		{
			get
			{
				if ((m_iFlags & EState.AttrUse) > 0)
					return true;
				return false;
			}
			set
			{
				if (value)
					m_iFlags |= EState.AttrUse;
				else
					m_iFlags &= ~EState.AttrUse;
			}
		}

		public Clarion.Controls.CValidator PrepareValidate(Clarion.Controls.CValidator oParentValidator)
		{
			Clarion.Controls.CValidator oValidator = null;

			// Only class-typed controls get a validator. For any other type the method returns
			// null and reports no error.
			if (Type.ResolvedElement is CASTClassDecl)
			{
				string sType;
				// ImportType holds a Mono.Cecil TypeDefinition when IsCF is true and a System.Type
				// otherwise. Only its full name is used, to look the type up in the assembly that
				// contains REPORT.
				if (IsCF == true)
					sType = ((Mono.Cecil.TypeDefinition)Type.ClassDecl.ImportType).FullName;
				else
					sType = ((System.Type)Type.ClassDecl.ImportType).FullName;

				System.Type oType = typeof(Clarion.Controls.Reports.REPORT).Assembly.GetType(sType);
				System.Reflection.MethodInfo oMethodInfo = oType.GetMethod("GetValidator");

				// GetValidator is invoked as a static method with no arguments.
				if (oMethodInfo != null)
					oValidator = (Clarion.Controls.CValidator)oMethodInfo.Invoke(null, null);

				// A missing GetValidator method or a null result is reported as an internal error
				// at this node's position.
				if (oMethodInfo == null || oValidator == null)
					Clarion.CError.Report("Internal Error: Can't validate '" + Type.GetTypeName() + "'", this.Pos);

			}

			if (oValidator != null)
			{
				oValidator.RedType = this.CompileUnit.RedType;
				oValidator.RedFile = this.CompileUnit.RedFile;
				oValidator.SetPos(this.Pos.Line, this.Pos.Column, this.Pos.File);
				oValidator.Parent = oParentValidator;

				// Set property against control
				oValidator.SetAttr(this.Type.ClassDecl.NameUp, this.Pos.Line, this.Pos.Column, this.Arguments.AttrCollection(((CASTProcedureDecl)this.ResolvedElement).Parameters));

				if (this.AttributesExists == true)
				{
					foreach (CASTControlAttribute oControlAttr in this.Attributes)
					{
						// An attribute whose property return type holds ANY gets its arguments
						// matched against that return type. Otherwise the parameters of the
						// property's constructor are used. Attributes with neither are skipped
						// here.
						if (oControlAttr.ControlProp != null && oControlAttr.ControlProp.ReturnType.HoldsAny(false) == true)
						{
							oValidator.SetAttr(oControlAttr.NameUp, oControlAttr.Pos.Line, oControlAttr.Pos.Column, oControlAttr.Arguments.AttrCollection(oControlAttr.ControlProp.ReturnType));
						}
						else if (oControlAttr.ControlProp != null && oControlAttr.PropParamCTOR != null)
						{
							oValidator.SetAttr(oControlAttr.NameUp, oControlAttr.Pos.Line, oControlAttr.Pos.Column, oControlAttr.Arguments.AttrCollection(oControlAttr.PropParamCTOR.Parameters));
						}

						// USE is also registered with an empty argument list, so the validator
						// sees it even when neither branch above matched.
						if (oControlAttr.NameUp == "USE")
						{
							oValidator.SetAttr(oControlAttr.NameUp, oControlAttr.Pos.Line, oControlAttr.Pos.Column, new Clarion.Controls.CAttrDesc[0]);
						}
					}
				}
			}

			return oValidator;
		}
	}
}
