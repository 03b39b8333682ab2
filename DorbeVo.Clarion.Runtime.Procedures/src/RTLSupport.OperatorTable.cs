/*
 * Builds, once on first use of ClaOperators, a static dispatch table that picks the typed
 * arithmetic or comparison routine for a binary operator from the runtime types of its two
 * operands. The static constructor first fills six operation blocks. Each block is a Hashtable
 * keyed by EOpType whose values are ArithmeticOpDelegate or LogicOpDelegate instances for one
 * working type: Int32, Int64, Single, Double, Decimal or ClaDecimal. It then maps every ordered
 * pair of twelve numeric types to one of those blocks in m_htOpToFunc, so a lookup has two steps:
 * operand-type pair to block, then operator to delegate. Blocks are shared by reference across
 * many pairs, and nothing here writes to the tables after the constructor finishes.
 */
#pragma warning disable 1591

using System;
using System.Collections;

namespace Clarion {
    public partial class RTLSupport {

        public partial class ClaOperators {

            /// <summary>
            /// Outer lookup table: keys are OpInfo objects built from a left and a right operand
            /// type, and values are the shared operation Hashtables below. It is filled by the
            /// static constructor, so it is populated before any static member of ClaOperators can
            /// read it. Each key is a fresh OpInfo instance, so a later lookup with another new
            /// OpInfo finds an entry only if OpInfo compares and hashes by its two types. A pair
            /// that is not in the table yields null from the Hashtable indexer.
            /// </summary>
            static Hashtable m_htOpToFunc;

            /// <summary>
            /// The runtime runs this static constructor once, before the first access to a static
            /// member of ClaOperators, and other threads wait for it to finish, so the tables need
            /// no extra locking while they are built. If any delegate creation here throws, the
            /// type becomes unusable and later accesses raise TypeInitializationException.
            /// </summary>
            static ClaOperators() {
                
                // Each block holds twelve entries: six arithmetic operators mapped to
                // ArithmeticOpDelegate and six comparisons mapped to LogicOpDelegate. The
                // Hashtable stores values as object, so a caller has to cast each entry to the
                // delegate type that matches the operator kind; casting an EQUAL entry to
                // ArithmeticOpDelegate would throw InvalidCastException. This block supplies the
                // Int32 routines for pairs drawn from Byte, SByte, Int16, UInt16 and Int32.
                Hashtable blockAdd31 = new Hashtable();
                blockAdd31[EOpType.ADD] = new ArithmeticOpDelegate(AddInt32);
                blockAdd31[EOpType.SUBSTRCT] = new ArithmeticOpDelegate(SubstructInt32);
                blockAdd31[EOpType.MULTIPLY] = new ArithmeticOpDelegate(MultiplyInt32);
                blockAdd31[EOpType.DIVIDE] = new ArithmeticOpDelegate(DivideInt32);
                blockAdd31[EOpType.MODULUS] = new ArithmeticOpDelegate(ModulusInt32);
                // POWER has no Int32 routine: the Int32, Int64, Single and Double blocks all point
                // it at PowerDouble, so exponentiation on any of those operand pairs goes through
                // the Double routine. Only the Decimal and ClaDecimal blocks use a different power
                // routine.
                blockAdd31[EOpType.POWER] = new ArithmeticOpDelegate(PowerDouble);
                blockAdd31[EOpType.EQUAL] = new LogicOpDelegate(EqualInt32);
                blockAdd31[EOpType.NOT_EQUAL] = new LogicOpDelegate(NotEqualInt32);
                blockAdd31[EOpType.GREATER] = new LogicOpDelegate(GreaterInt32);
                blockAdd31[EOpType.GREATER_EQUAL] = new LogicOpDelegate(GreaterEqualInt32);
                blockAdd31[EOpType.LESS] = new LogicOpDelegate(LessInt32);
                blockAdd31[EOpType.LESS_EQUAL] = new LogicOpDelegate(LessEqualInt32);

                // Int64 block, selected for UInt32 paired with any integer type up to Int64, and
                // for Int64 paired with any integer type except UInt64, because Int64 covers 0 to
                // 4294967295 as well as every Int32 value. Example: Int32 -1 compared with UInt32
                // 4294967295 lands here, and LESS calls LessInt64.
                Hashtable blockAdd63 = new Hashtable();
                blockAdd63[EOpType.ADD] = new ArithmeticOpDelegate(AddInt64);
                blockAdd63[EOpType.SUBSTRCT] = new ArithmeticOpDelegate(SubstructInt64);
                blockAdd63[EOpType.MULTIPLY] = new ArithmeticOpDelegate(MultiplyInt64);
                blockAdd63[EOpType.DIVIDE] = new ArithmeticOpDelegate(DivideInt64);
                blockAdd63[EOpType.MODULUS] = new ArithmeticOpDelegate(ModulusInt64);
                blockAdd63[EOpType.POWER] = new ArithmeticOpDelegate(PowerDouble);
                blockAdd63[EOpType.EQUAL] = new LogicOpDelegate(EqualInt64);
                blockAdd63[EOpType.NOT_EQUAL] = new LogicOpDelegate(NotEqualInt64);
                blockAdd63[EOpType.GREATER] = new LogicOpDelegate(GreaterInt64);
                blockAdd63[EOpType.GREATER_EQUAL] = new LogicOpDelegate(GreaterEqualInt64);
                blockAdd63[EOpType.LESS] = new LogicOpDelegate(LessInt64);
                blockAdd63[EOpType.LESS_EQUAL] = new LogicOpDelegate(LessEqualInt64);

                // Single block, used when a Single meets any integer type or another Single. A
                // Single paired with Double goes to the Double block instead, and a Single paired
                // with Decimal or ClaDecimal goes to the ClaDecimal block.
                Hashtable blockAddSingle = new Hashtable();
                blockAddSingle[EOpType.ADD] = new ArithmeticOpDelegate(AddSingle);
                blockAddSingle[EOpType.SUBSTRCT] = new ArithmeticOpDelegate(SubstructSingle);
                blockAddSingle[EOpType.MULTIPLY] = new ArithmeticOpDelegate(MultiplySingle);
                blockAddSingle[EOpType.DIVIDE] = new ArithmeticOpDelegate(DivideSingle);
                blockAddSingle[EOpType.MODULUS] = new ArithmeticOpDelegate(ModulusSingle);
                blockAddSingle[EOpType.POWER] = new ArithmeticOpDelegate(PowerDouble);
                blockAddSingle[EOpType.EQUAL] = new LogicOpDelegate(EqualSingle);
                blockAddSingle[EOpType.NOT_EQUAL] = new LogicOpDelegate(NotEqualSingle);
                blockAddSingle[EOpType.GREATER] = new LogicOpDelegate(GreaterSingle);
                blockAddSingle[EOpType.GREATER_EQUAL] = new LogicOpDelegate(GreaterEqualSingle);
                blockAddSingle[EOpType.LESS] = new LogicOpDelegate(LessSingle);
                blockAddSingle[EOpType.LESS_EQUAL] = new LogicOpDelegate(LessEqualSingle);

                // Double block, selected when either operand is Double and the other is neither
                // Decimal nor ClaDecimal.
                Hashtable blockAddDouble = new Hashtable();
                blockAddDouble[EOpType.ADD] = new ArithmeticOpDelegate(AddDouble);
                blockAddDouble[EOpType.SUBSTRCT] = new ArithmeticOpDelegate(SubstructDouble);
                blockAddDouble[EOpType.MULTIPLY] = new ArithmeticOpDelegate(MultiplyDouble);
                blockAddDouble[EOpType.DIVIDE] = new ArithmeticOpDelegate(DivideDouble);
                blockAddDouble[EOpType.MODULUS] = new ArithmeticOpDelegate(ModulusDouble);
                blockAddDouble[EOpType.POWER] = new ArithmeticOpDelegate(PowerDouble);
                blockAddDouble[EOpType.EQUAL] = new LogicOpDelegate(EqualDouble);
                blockAddDouble[EOpType.NOT_EQUAL] = new LogicOpDelegate(NotEqualDouble);
                blockAddDouble[EOpType.GREATER] = new LogicOpDelegate(GreaterDouble);
                blockAddDouble[EOpType.GREATER_EQUAL] = new LogicOpDelegate(GreaterEqualDouble);
                blockAddDouble[EOpType.LESS] = new LogicOpDelegate(LessDouble);
                blockAddDouble[EOpType.LESS_EQUAL] = new LogicOpDelegate(LessEqualDouble);

                // Decimal block, used for UInt64 against any integer type, for Decimal against any
                // integer type, and for Decimal with Decimal. UInt64 pairs come here rather than
                // to Int64 because Int64 cannot hold values above 9223372036854775807, while
                // Decimal holds every UInt64 and Int64 value.
                Hashtable blockAddDecimal = new Hashtable();
                blockAddDecimal[EOpType.ADD] = new ArithmeticOpDelegate(AddDecimal);
                blockAddDecimal[EOpType.SUBSTRCT] = new ArithmeticOpDelegate(SubstructDecimal);
                blockAddDecimal[EOpType.MULTIPLY] = new ArithmeticOpDelegate(MultiplyDecimal);
                blockAddDecimal[EOpType.DIVIDE] = new ArithmeticOpDelegate(DivideDecimal);
                blockAddDecimal[EOpType.MODULUS] = new ArithmeticOpDelegate(ModulusDecimal);
                // Unlike the other arithmetic entries in this block, POWER uses the ClaDecimal
                // routine, the same delegate target as in the ClaDecimal block, so power on two
                // Decimal-block operands is computed by PowerClaDecimal.
                blockAddDecimal[EOpType.POWER] = new ArithmeticOpDelegate(PowerClaDecimal);
                blockAddDecimal[EOpType.EQUAL] = new LogicOpDelegate(EqualDecimal);
                blockAddDecimal[EOpType.NOT_EQUAL] = new LogicOpDelegate(NotEqualDecimal);
                blockAddDecimal[EOpType.GREATER] = new LogicOpDelegate(GreaterDecimal);
                blockAddDecimal[EOpType.GREATER_EQUAL] = new LogicOpDelegate(GreaterEqualDecimal);
                blockAddDecimal[EOpType.LESS] = new LogicOpDelegate(LessDecimal);
                blockAddDecimal[EOpType.LESS_EQUAL] = new LogicOpDelegate(LessEqualDecimal);

                // ClaDecimal block, the widest choice in the table. Any pair with a ClaDecimal
                // operand lands here, and so does any pair that mixes Decimal with Single or
                // Double, in either order.
                Hashtable blockAddClaDecimal = new Hashtable();
                blockAddClaDecimal[EOpType.ADD] = new ArithmeticOpDelegate(AddClaDecimal);
                blockAddClaDecimal[EOpType.SUBSTRCT] = new ArithmeticOpDelegate(SubstructClaDecimal);
                blockAddClaDecimal[EOpType.MULTIPLY] = new ArithmeticOpDelegate(MultiplyClaDecimal);
                blockAddClaDecimal[EOpType.DIVIDE] = new ArithmeticOpDelegate(DivideClaDecimal);
                blockAddClaDecimal[EOpType.MODULUS] = new ArithmeticOpDelegate(ModulusClaDecimal);
                blockAddClaDecimal[EOpType.POWER] = new ArithmeticOpDelegate(PowerClaDecimal);
                blockAddClaDecimal[EOpType.EQUAL] = new LogicOpDelegate(EqualClaDecimal);
                blockAddClaDecimal[EOpType.NOT_EQUAL] = new LogicOpDelegate(NotEqualClaDecimal);
                blockAddClaDecimal[EOpType.GREATER] = new LogicOpDelegate(GreaterClaDecimal);
                blockAddClaDecimal[EOpType.GREATER_EQUAL] = new LogicOpDelegate(GreaterEqualClaDecimal);
                blockAddClaDecimal[EOpType.LESS] = new LogicOpDelegate(LessClaDecimal);
                blockAddClaDecimal[EOpType.LESS_EQUAL] = new LogicOpDelegate(LessEqualClaDecimal);

                //
                // Block structure: lvalue key and rvalue and value an operator processing method
                //
                m_htOpToFunc = new Hashtable();
                // Rows are grouped by left operand type, with twelve right operand types per row
                // in the same order in every row, giving 144 ordered pairs. Byte, SByte, Int16 and
                // UInt16 never get a block of their own: paired with each other or with Int32 they
                // share the Int32 block. Example: Int16 -5 plus UInt16 65535 looks up
                // OpInfo(Int16, UInt16), gets blockAdd31, and its ADD entry calls AddInt32.
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.Byte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.SByte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.Int16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.UInt16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.Int32))] = blockAdd31; //Int32
                // UInt32 can exceed the Int32 maximum of 2147483647, so any small integer paired
                // with UInt32 moves up to the Int64 block.
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.UInt32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.Int64))] = blockAdd63; //Int64
                // UInt64 with any integer type, here Byte, skips Int64 and uses the Decimal block.
                // Decimal on the right also uses that block, whereas ClaDecimal on the right
                // always selects the ClaDecimal block.
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Byte), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                // The SByte, Int16, UInt16 and Int32 rows repeat the Byte row, so for these types
                // swapping the operands selects the same block.
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.Byte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.SByte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.Int16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.UInt16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.Int32))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.UInt32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.Int64))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.SByte), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.Byte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.SByte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.Int16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.UInt16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.Int32))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.UInt32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.Int64))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Int16), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.Byte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.SByte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.Int16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.UInt16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.Int32))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.UInt32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.Int64))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt16), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.Byte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.SByte))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.Int16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.UInt16))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.Int32))] = blockAdd31; //Int32
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.UInt32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.Int64))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Int32), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                // With UInt32 on the left, every integer type up to Int64, including UInt32
                // itself, selects Int64, which mirrors the UInt32 column of the rows above.
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.Byte))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.SByte))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.Int16))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.UInt16))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.Int32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.UInt32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.Int64))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt32), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.Byte))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.SByte))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.Int16))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.UInt16))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.Int32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.UInt32))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.Int64))] = blockAdd63; //Int64
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Int64), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                // With UInt64 on the left, all eight integer right types map to Decimal, matching
                // the UInt64 column above. Floating right types still choose Single or Double
                // rather than Decimal.
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.Byte))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.SByte))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.Int16))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.UInt16))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.Int32))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.UInt32))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.Int64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.Single))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.UInt64), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                // With Single on the left, every integer right type keeps the Single block,
                // including Int64 and UInt64, so those pairs dispatch to the Single routines
                // rather than to a wider integer block.
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.Byte))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.SByte))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.Int16))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.UInt16))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.Int32))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.UInt32))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.Int64))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.UInt64))] = blockAddSingle; //Single
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.Single))] = blockAddSingle; //Single
                // Single with Double is the one Single pair that widens to the Double block.
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.Double))] = blockAddDouble; //Double
                // A binary floating type paired with Decimal does not use the Decimal block. It
                // goes to the ClaDecimal block, the same as Single with ClaDecimal, and Double
                // with Decimal follows the same rule on either side.
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(System.Decimal))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(System.Single), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                // With Double on the left, every integer type and Single select the Double block.
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.Byte))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.SByte))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.Int16))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.UInt16))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.Int32))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.UInt32))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.Int64))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.UInt64))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.Single))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.Double))] = blockAddDouble; //Double
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(System.Decimal))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(System.Double), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                // With Decimal on the left, the row mirrors the Decimal column: integers stay in
                // the Decimal block, while Single and Double move to ClaDecimal.
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.Byte))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.SByte))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.Int16))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.UInt16))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.Int32))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.UInt32))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.Int64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.UInt64))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.Single))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.Double))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(System.Decimal))] = blockAddDecimal; //Decimal
                m_htOpToFunc[new OpInfo(typeof(System.Decimal), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal

                // With ClaDecimal on the left, all twelve right types select the ClaDecimal block,
                // so any pair involving a ClaDecimal value dispatches to the ClaDecimal routines
                // whatever the other side is.
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.Byte))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.SByte))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.Int16))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.UInt16))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.Int32))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.UInt32))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.Int64))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.UInt64))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.Single))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.Double))] = blockAddClaDecimal; //ClaDecimal
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(System.Decimal))] = blockAddClaDecimal; //ClaDecimal
                // Types absent from these rows and columns, such as Boolean, Char or String, have
                // no key, so a lookup for them returns null rather than a block. To keep the table
                // complete and symmetric, a new numeric type needs its own row plus one entry in
                // each existing row.
                m_htOpToFunc[new OpInfo(typeof(Clarion.ClaDecimal), typeof(Clarion.ClaDecimal))] = blockAddClaDecimal; //ClaDecimal
            }
        }
    }
}
