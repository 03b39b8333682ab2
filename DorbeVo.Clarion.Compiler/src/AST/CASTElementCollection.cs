/*
 * Holds AST elements and nested collections of them in one list. Single items are checked against
 * ElemType, while nested collections skip that check. Pos looks at the first item, descending into
 * nested lists, and Reg spans the first and last items. ResolveNames and SetParent walk nested
 * lists recursively.
 */
namespace ClarionCompiler.AST
{
	using System;
	using System.Collections;
	using Clarion;

	public class CASTElementCollection : ArrayList
	{
		/// <summary>
		/// Subclasses can override this to narrow which element types Add accepts.
		/// </summary>
		virtual public Type ElemType()
		{
			return(typeof(CASTElement));
		}

        #region Adds

        public int AddChild(object oElem)
        {
            return this.Add(oElem);
        }

        /// <summary>
        /// Returns -1 and leaves the list unchanged when the item's type cannot be assigned to
        /// ElemType; a null item throws on GetType.
        /// </summary>
        public override int Add(object oElem)
        {
            if (!this.ElemType().IsAssignableFrom(oElem.GetType()))
                return(-1);
            else
                return(base.Add(oElem));
        }

        /// <summary>
        /// Adds the whole collection as one nested item, without the ElemType check.
        /// </summary>
        public void Add(CASTElementCollection oColl)
        {
            base.Add(oColl);
        }

        #endregion

        #region Properties

        public CASTPosition Pos
		{
			get
			{
				if(this.Count > 0)
				{
					object oElem = this[0];

					if(oElem is CASTElement)
						return(((CASTElement)oElem).Pos);
					else if(oElem is CASTElementCollection)
						return(((CASTElementCollection)oElem).Pos);
				}
				return(null);
			}
		}

		public CASTRegion Reg
		{
			get
			{
				if(this.Count > 0)
				{
					// Builds the region from only the first and last items' regions.
					return(new CASTRegion(((CASTElement)this[0]).Reg, ((CASTElement)this[Count-1]).Reg));
				}
				return(null);
			}
		}

		#endregion // Properties

		public void ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			for(int nIdx=0; nIdx < this.Count; nIdx++)
			{
				if(this[nIdx] is CASTElement)
				{
					// Writes the returned node back in place, since resolution may substitute a
					// different element.
					this[nIdx] = ((CASTElement)this[nIdx]).ResolveNamesAndSubst(oParent, oOwnerClass, oParams);
				}
				else
				{
					((CASTElementCollection)this[nIdx]).ResolveNames(oParent, oOwnerClass, oParams);
				}
			}
		}

		public void SetParent(CASTElement oParent)
		{
            foreach(object obj in this)
            {
                if(obj is CASTElement)
                {
                    ((CASTElement)obj).InitParent = oParent;
                }
                else if(obj is CASTElementCollection)
                {
                    ((CASTElementCollection)obj).SetParent(oParent);
                }
            }
        }
    }
}
