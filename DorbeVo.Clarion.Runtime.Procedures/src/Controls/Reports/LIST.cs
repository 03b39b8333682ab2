/*
 * Declares a report LIST control whose eight attributes have write-only setters with empty bodies,
 * so assignments run but keep no state. Its validator is the base report-control validator set to
 * this type.
 */
using System;

namespace Clarion.Controls.Reports
{
    /// <summary>
    /// Placeholder report LIST: its attributes are accepted for syntax but their values are
    /// discarded.
    /// </summary>
    public class LIST : CRepControl
    {
        public static new CValidator GetValidator()
        {
            // The cast assumes the base validator is a CSimpleValidator. Any other type throws
            // InvalidCastException here.
            CSimpleValidator v = (CSimpleValidator)CRepControl.GetValidator();

            // This registers typeof(LIST).
            v.SetType(typeof(LIST));

            return v;
        }

        /// <summary>
        /// Each attribute has only a setter, so reading one back fails at compile time instead of
        /// returning a stale value.
        /// </summary>
        [ClaAttribute]
        public Object FROM
        {
            set
            {
            }
        }

        [ClaAttribute]
        public String FORMAT
        {
            set
            {
            }
        }

        [ClaAttribute]
        public bool FLAT
        {
            set
            {
            }
        }

        [ClaAttribute]
        public ClaCOLOR GRID
        {
            set
            {
            }
        }

        [ClaAttribute]
        public bool LEFT
        {
            set
            {
            }
        }

        [ClaAttribute]
        public bool RIGHT
        {
            set
            {
            }
        }

        [ClaAttribute]
        public bool CENTER
        {
            set
            {
            }
        }

        [ClaAttribute]
        public bool DECIMAL
        {
            set
            {
            }
        }

    }
}
