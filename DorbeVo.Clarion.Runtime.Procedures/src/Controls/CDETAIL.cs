/*
 * Report bands (detail, header and footer) carry three on/off layout options: absolute, alone and
 * together. Each option is a bit in the inherited ClaFlags mask. The typed properties and the
 * numeric property interface read and write the same bits, so a change made through one is seen by
 * the other. PrintRecord later turns these bits into its own print flags when a band is queued for
 * printing. DETAIL, HEADER and FOOTER add only a validator that reuses the container validator
 * with their own type recorded.
 */
namespace Clarion.Controls
{
    namespace Reports
    {
        /// <summary>
        /// Shared base for the band types below. Each flag setter sets or clears only its own bit
        /// and leaves the other bits of ClaFlags unchanged.
        /// </summary>
        public class CDETAIL : CRepControlContainer
        {
            [ClaAttribute()]
            public bool ABSOLUTE
            {
                get
                {
                    return ((ClaFlags & CtrlFlags.DFabsolute) == CtrlFlags.DFabsolute);
                }

                set
                {
                    if (value)
                        ClaFlags |= CtrlFlags.DFabsolute;
                    else
                        ClaFlags &= ~CtrlFlags.DFabsolute;
                }
            }

            [ClaAttribute()]
            public bool ALONE
            {
                get
                {
                    return ((ClaFlags & CtrlFlags.DFalone) == CtrlFlags.DFalone);
                }

                set
                {
                    if (value)
                        ClaFlags |= CtrlFlags.DFalone;
                    else
                        ClaFlags &= ~CtrlFlags.DFalone;
                }
            }

            [ClaAttribute()]
            public bool TOGETHER
            {
                get
                {
                    return ((ClaFlags & CtrlFlags.DFtogether) == CtrlFlags.DFtogether);
                }

                set
                {
                    if (value)
                        ClaFlags |= CtrlFlags.DFtogether;
                    else
                        ClaFlags &= ~CtrlFlags.DFtogether;
                }
            }

            /// <summary>
            /// The base class tries the property first, and the band flags are used only when it
            /// declines. Any nonzero number turns a flag on, so 2 or -1 act like 1. A property that
            /// neither level handles returns false, so the caller can tell it was not processed.
            /// </summary>
            protected override bool SetProperty(EProp prop, object val)
            {
                bool processed = base.SetProperty(prop, val);

                if (processed == false)
                {
                    int ival = RTLSupport.CastObjectToInt(val);
                    switch (prop)
                    {
                        case EProp.together:
                            TOGETHER = (ival == 0) ? false : true;
                            break;
                        case EProp.alone:
                            ALONE = (ival == 0) ? false : true;
                            break;

                        case EProp.absolute:
                            ABSOLUTE = (ival == 0) ? false : true;
                            break;
                        default:
                            return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Reports each flag as 1 or 0 and passes every other property to the base class.
            /// </summary>
            protected override object GetProperty(EProp prop)
            {
                switch (prop)
                {
                    case EProp.together:
                        return (TOGETHER) ? 1 : 0;
                    case EProp.alone:
                        return (ALONE) ? 1 : 0;
                    case EProp.absolute:
                        return (ABSOLUTE) ? 1 : 0;
                    default:
                        return base.GetProperty(prop);
                }
            }
        }

        public class DETAIL : CDETAIL
        {
            public new static CValidator GetValidator()
            {
                // Takes the container validator and stamps it with DETAIL, so it checks this band
                // type rather than the generic container; HEADER and FOOTER below do the same with
                // their own types.
                CRepControl.CSimpleValidator val = (CRepControl.CSimpleValidator)CRepControlContainer.GetValidator();
                val.SetType(typeof(DETAIL));
                return val;
            }
        }

        public class HEADER : CDETAIL
        {
            public new static CValidator GetValidator()
            {
                CRepControl.CSimpleValidator val = (CRepControl.CSimpleValidator)CRepControlContainer.GetValidator();
                val.SetType(typeof(HEADER));
                return val;
            }
        }

        public class FOOTER : CDETAIL
        {
            public new static CValidator GetValidator()
            {
                CRepControl.CSimpleValidator val = (CRepControl.CSimpleValidator)CRepControlContainer.GetValidator();
                val.SetType(typeof(FOOTER));
                return val;
            }
        }
    }
} // namespace Clarion.Controls.Reports
