/*
 * Declares an expression value with kind and type. It is evaluated through an EVALUATOR in several
 * result forms and printed in four variants, with Destroy, Hold and IsHeld, and IsConstant.
 */
using System;

namespace Clarion.Driver
{
    public unsafe interface I_IVALUE
    {
        node_kind kind { get; set; }
        node_type type { get; set; }
        void Destroy();
        void S(ref EVALUATOR e);
        int L(ref EVALUATOR e);
        double R(ref EVALUATOR e);
        int B(ref EVALUATOR e);
        Ufo* U(ref EVALUATOR e);
        void print(ref EVALUATOR e, ref IPRINTER p);
        void printSQL(ref EVALUATOR e, ref IPRINTER p);
        void printSQLorder(ref EVALUATOR e, ref IPRINTER p);
        void printClarion(ref EVALUATOR e, ref IPRINTER p);
        uint Type();
        uint Kind();
        /// <summary>
        /// IsHeld and IsConstant return int rather than bool.
        /// </summary>
        void Hold();
        int IsHeld();
        int IsConstant();
    }
}
