using System;

using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
    /// <summary>
    /// Links a child file to its parent in a tree of related files, and records whether the join is
    /// inner and the text of its join expression.
    /// </summary>
    public class RelatedFile : BaseRelatedFile
    {
        /// <summary>
        /// Raised by the Inner setter only when the value actually changes, and after the new value
        /// is stored, so handlers reading Inner see the new value.
        /// </summary>
        public EventHandler<InnerChangedEventArgs> InnerChanged;
        public EventHandler<JoinExpressionChangedEventArgs> JoinExpressionChanged;
        
        /// <summary>
        /// Defaults to a non-inner join with a null join expression.
        /// </summary>
        public RelatedFile(BaseRelatedFile parent, DDFile child)
            : this(parent, child, false, null)
        {}
        
        public RelatedFile(BaseRelatedFile parent, DDFile child, bool inner, string join)
            : base(parent.Schema, child, parent)
        {
            parentFile = parent;
			this.inner = inner;
			joinExpression = join;
		}

        /// <summary>
        /// Built over a view; keeps viewFile so that later Inner changes are passed on to the view
        /// join.
        /// </summary>
        public RelatedFile(BaseRelatedFile parent, IViewUpdaterProvider view, IViewJoin viewFile, ITable child, bool inner, string join)
            : base(parent.Schema, view, viewFile, child, parent)
        {
            parentFile = parent;
            this.inner = inner;
            joinExpression = join;
            netView = viewFile;
        }

        private BaseRelatedFile parentFile;
        private bool inner;
        private string joinExpression;
        private IViewJoin netView;

        public BaseRelatedFile ParentFile { get { return parentFile; } }        
        /// <summary>
        /// Returns the instance itself: this object is the child end of the link, and ParentFile is
        /// the other end.
        /// </summary>
        public BaseRelatedFile ChildFile { get { return this; } }
        public bool Inner {
            get { return inner; }
            set {
                // Assigning the current value does nothing, so no event fires and the view is left
                // unchanged.
                if (value != inner) {
                    inner = value;
                    if (InnerChanged != null) { InnerChanged(this, new InnerChangedEventArgs(value)); }
                    // netView is set only by the view constructor; the cast requires that object
                    // to be a ViewJoin.
                    if (netView != null) { ((ViewJoin)netView).Inner = value; }
                }
            }
        }

        /// <summary>
        /// Read-only; it is set once by a constructor.
        /// </summary>
        public string JoinExpression {
            get {
                return joinExpression;
            }
        }


        /// <summary>
        /// Gives InnerChanged handlers the new Inner value.
        /// </summary>
        public class InnerChangedEventArgs : EventArgs
        {
            internal InnerChangedEventArgs(bool inner)
            {
                this.inner = inner;
            }

            private bool inner;
            public bool Inner { get { return inner; } }
        }

        public class JoinExpressionChangedEventArgs : EventArgs
        {
            internal JoinExpressionChangedEventArgs(string joinExpr)
            {
                join = joinExpr;
            }

            private string join;
            public string JoinExpression { get { return join; } }
        }
    }
}
