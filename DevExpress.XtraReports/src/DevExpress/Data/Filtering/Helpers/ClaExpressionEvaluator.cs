/*
 * Evaluates a criteria expression against objects, and picks which of several overloaded methods
 * can take a given argument list. ClaExpressionEvaluator holds one CriteriaOperator, a context
 * descriptor and a ClaExpressionEvaluatorCore. Each Evaluate or Fit call wraps the target object
 * in a new EvaluatorContext and passes it to the core together with the stored criteria.
 * DataAccess and Report are write-only setters that hand values to the descriptor and the core
 * before evaluation. ProcedureList filters its MethodInfo candidates with AcceptsArguments, then
 * drops candidates pairwise in ResolveOverloaded until exactly one remains, or throws.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Data;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraCharts;

namespace DevExpress.Data.Filtering.Helpers
{
    public class ClaExpressionEvaluator
    {
        /// <summary>
        /// Created in the main constructor with the caseSensitive flag, so case sensitivity is
        /// fixed for the life of this evaluator.
        /// </summary>
        private readonly ClaExpressionEvaluatorCore EvaluatorCore;

        private readonly EvaluatorContextDescriptor DefaultDescriptor;
        private readonly CriteriaOperator evaluatorCriteria;
        /// <summary>
        /// Every other constructor chains to this one. The overloads without a caseSensitive
        /// argument pass true.
        /// </summary>
        public ClaExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria, bool caseSensitive)
        {
            EvaluatorCore = new ClaExpressionEvaluatorCore(caseSensitive);
            DefaultDescriptor = descriptor;
            evaluatorCriteria = criteria;
        }

        public ClaExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria)
            : this(descriptor, criteria, true)
        {
        }

        /// <summary>
        /// Works only when the descriptor is an EvaluatorContextDescriptorDefault, as the
        /// PropertyDescriptorCollection constructors create; any other descriptor makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public IEvaluatorDataAccess DataAccess
        {
            set
            {
                ((EvaluatorContextDescriptorDefault)DefaultDescriptor).DataAccess = value;
            }
        }

        public ClaExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria, bool caseSensitive) :
            this(new EvaluatorContextDescriptorDefault(properties), criteria, caseSensitive)
        {
            // Runs after the chained constructor has stored the criteria, so it checks that field
            // against the given properties; if Validate throws, construction fails.
            new EvaluatorCriteriaValidator(properties).Validate(evaluatorCriteria);
        }

        public ClaExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria)
            : this(properties, criteria, true)
        {
        }

        /// <summary>
        /// The string is parsed by CriteriaOperator.Parse before the chained constructor validates
        /// it.
        /// </summary>
        public ClaExpressionEvaluator(PropertyDescriptorCollection properties, string criteria, bool caseSensitive)
            : this(properties, CriteriaOperator.Parse(criteria), caseSensitive)
        {
        }

        public ClaExpressionEvaluator(PropertyDescriptorCollection properties, string criteria)
            : this(properties, criteria, true)
        {
        }

        /// <summary>
        /// A new context per call binds the shared descriptor to the object being evaluated.
        /// </summary>
        protected EvaluatorContext PrepareContext(object valuesSource)
        {
            return new EvaluatorContext(DefaultDescriptor, valuesSource);
        }

        public object Evaluate(object theObject)
        {
            // Returns whatever value the core computes for the criteria, whereas Fit returns the
            // core's boolean verdict.
            return EvaluatorCore.Evaluate(PrepareContext(theObject), evaluatorCriteria);
        }

        public bool Fit(object theObject)
        {
            return EvaluatorCore.Fit(PrepareContext(theObject), evaluatorCriteria);
        }
        public XtraReport Report
        {
            set
            {
                EvaluatorCore.Report = value;
            }
        }
    }

    /// <summary>
    /// Holds the overload candidates of one procedure; ResolveOverloaded matches them against
    /// runtime argument values.
    /// </summary>
    public class ProcedureList : List<MethodInfo>
    {
        /// <summary>
        /// Checks arity first and then each argument's runtime type. Example: for M(string s,
        /// params object[] rest) and args ("a", 1, 2), required is 1 and actual is 2; "a" fits s, 1
        /// fits the object element type, and 2 is checked as a further params element, so the
        /// result is true.
        /// </summary>
        private bool AcceptsArguments(MethodInfo met, object[] args)
        {
            bool res = true;
            int requiredArgsCount = 0;
            int actualArgsCount = 0;

            ParameterInfo lastParam = null;
            ParameterInfo[] parm = met.GetParameters();
            // Only a trailing parameter marked with ParamArrayAttribute counts as a params array.
            if (parm.Length != 0 && IsParams(parm[parm.Length - 1]))
                lastParam = parm[parm.Length - 1];
            // Afterwards actualArgsCount is the parameter count, and requiredArgsCount is that
            // count minus one when a params parameter exists.
            foreach (ParameterInfo p in parm)
            {
                actualArgsCount++;
                if (p != lastParam)
                    requiredArgsCount = actualArgsCount;
            }

            // With no arguments, a method is accepted only if it has no parameters or just a
            // params parameter.
            if (args == null || args.Length == 0)
                res = requiredArgsCount == 0;
            else
                if (requiredArgsCount <= args.Length && (args.Length <= actualArgsCount || lastParam != null))
                {
                    // arg stays true until the params parameter has taken its first argument.
                    // argAny becomes true when that first argument is itself a whole array, and
                    // then any further argument is rejected.
                    bool arg = true;
                    bool argAny = false;
                    int i = 1;
                    // Safe to index, because the arity check rejects a parameterless method
                    // whenever arguments are present.
                    ParameterInfo param = parm[0];
                    // A null argument is treated as type object. A failing argument only sets res
                    // to false, and the loop still runs to the end.
                    for (int j = 0; j < args.Length; j++)
                    {
                        object arg_j = args[j];
                        Type type_j = typeof(object);
                        if (arg_j != null)
                            type_j = arg_j.GetType();
                        if (type_j == null)
                            res = false;
                        else
                            if (param.ParameterType.IsByRef && !param.ParameterType.FullName.Equals(type_j.FullName))
                                res = false;
                            else
                                if (!IsParams(param) && !CanReceive(param.ParameterType, type_j))
                                    res = false;
                                else
                                    if (argAny || (!arg && !CanReceive(param.ParameterType.GetElementType(), type_j)))
                                        res = false;
                                    else
                                        if (arg && IsParams(param))
                                        {
                                            // An argument that fits the array type fills the
                                            // params parameter directly. Otherwise it must fit the
                                            // element type.
                                            if (CanReceive(param.ParameterType, type_j))
                                                argAny = true;
                                            else
                                                if (!CanReceive(param.ParameterType.GetElementType(), type_j))
                                                    res = false;
                                        }
                        // The parameter pointer advances for each argument, but it stays on a
                        // trailing params parameter, where arg becomes false so later arguments
                        // are checked against the element type.
                        if (i < parm.Length || lastParam == null)
                        {
                            if (i < parm.Length)
                                param = parm[i++];
                            else
                                param = null;
                        }
                        else
                            arg = false;
                    }
                }
                else
                    res = false;
            return res;
        }

        /// <summary>
        /// Keeps the candidates that accept the arguments, then compares each remaining one with a
        /// current best. Example: for F(int) and F(string) with "abc", both pass CanReceive, but
        /// only System.String matches F(string) exactly, so F(int) is dropped.
        /// </summary>
        public MethodInfo ResolveOverloaded(object[] args)
        {
            MethodInfo finalMethod = null;
            ProcedureList resolvedMethods = new ProcedureList();

            foreach (MethodInfo method in this)
                if (AcceptsArguments(method, args))
                    resolvedMethods.Add(method);

            // The first accepted candidate starts as best.
            if (resolvedMethods.Count > 0)
            {
                MethodInfo best = resolvedMethods[0];

                bool goAhead = true;
                // A pass ends early when best is replaced, and goAhead then restarts the scan from
                // index 0. A pass that finishes without a replacement stops the loop, even if
                // several candidates remain.
                while (resolvedMethods.Count > 1 && goAhead != false)
                {
                    goAhead = false;
                    int i = 0;
                    while (i < resolvedMethods.Count && !goAhead)
                    {
                        MethodInfo curMet = resolvedMethods[i];
                        if (curMet != best)
                        {
                            bool exch = false;
                            bool discardCur = false;

                            // Rules are tried in order per argument: exact type name,
                            // string-likeness and assignability, object, enum, and by-ref. exch
                            // removes the current candidate; discardCur removes best.
                            if (!exch && !discardCur)
                                if (args != null && args.Length != 0)
                                {
                                    int i1 = 1;
                                    int j1 = 1;
                                    // Accepted candidates have at least one parameter whenever
                                    // arguments exist, so index 0 is present.
                                    ParameterInfo parmBest = best.GetParameters()[0];
                                    ParameterInfo parmCur = curMet.GetParameters()[0];
                                    for (int j = 0; j < args.Length; j++)
                                    {
                                        object argj = args[j];
                                        Type type_j = typeof(object);
                                        if (argj != null)
                                            type_j = argj.GetType();
                                        string sType_j = type_j.FullName;
                                        bool enumBest = parmBest.ParameterType.IsEnum == type_j.IsEnum;
                                        bool enumCur = parmCur.ParameterType.IsEnum == type_j.IsEnum;
                                        // This is true only for decimal itself, since HoldsReal
                                        // covers every other type that HoldsDecimal accepts.
                                        bool decArgj = HoldsDecimal(type_j) && !HoldsReal(type_j);
                                        bool decBest = HoldsDecimal(parmBest.ParameterType) && !HoldsReal(parmBest.ParameterType);
                                        bool decCur = HoldsDecimal(parmCur.ParameterType) && !HoldsReal(parmCur.ParameterType);
                                        // Full names are compared ignoring case. A decimal
                                        // argument also matches a decimal parameter when the other
                                        // candidate's parameter is not decimal.
                                        bool matchBest = sType_j.Equals(parmBest.ParameterType.FullName, StringComparison.CurrentCultureIgnoreCase) || (decArgj && decBest && !decCur);
                                        bool matchCur = sType_j.Equals(parmCur.ParameterType.FullName, StringComparison.CurrentCultureIgnoreCase) || (decArgj && decCur && !decBest);
                                        bool strArgj = HoldsString(type_j);
                                        // strBest and strCur are true when the parameter and the
                                        // argument agree on being string-like.
                                        bool strBest = strArgj == HoldsString(parmBest.ParameterType);
                                        bool strCur = strArgj == HoldsString(parmCur.ParameterType);
                                        bool objBest = parmBest.ParameterType == typeof(object);
                                        bool objCur = parmCur.ParameterType == typeof(object);
                                        bool parmRBest = parmBest.ParameterType.IsByRef;
                                        bool parmRCur = parmCur.ParameterType.IsByRef;

                                        // When the argument and both parameters are string-like, a
                                        // string parameter is preferred over a char parameter.
                                        if (strArgj)
                                            if (strBest)
                                                if (strCur)
                                                {
                                                    strBest = parmBest.ParameterType != typeof(char);
                                                    strCur = parmCur.ParameterType != typeof(char);
                                                }

                                        // When exactly one parameter type can receive the other,
                                        // the narrower one is kept.
                                        bool bestCanReceiveCur = CanReceive(parmBest.ParameterType, parmCur.ParameterType);
                                        bool curCanReceiveBest = CanReceive(parmCur.ParameterType, parmBest.ParameterType);

                                        // These two flags accumulate across arguments. If one
                                        // argument favours best and another favours the candidate,
                                        // both flags end true and both candidates are kept.
                                        exch = exch || (matchBest && !matchCur);
                                        discardCur = discardCur || (!matchBest && matchCur);

                                        if (!exch && !discardCur)
                                        {
                                            exch = (strBest && !strCur) || (!bestCanReceiveCur && curCanReceiveBest);
                                            discardCur = (!strBest && strCur) || (bestCanReceiveCur && !curCanReceiveBest);
                                        }

                                        // An object parameter on best keeps best when the
                                        // candidate's parameter is not object.
                                        if (!exch && !discardCur)
                                        {
                                            exch = (objBest && !objCur);
                                            discardCur = !objBest && objCur;
                                        }

                                        // The parameter whose enum-ness matches the argument's is
                                        // preferred.
                                        if (!exch && !discardCur)
                                        {
                                            exch = (enumBest && !enumCur);
                                            discardCur = !enumBest && enumCur;
                                        }

                                        // A by-ref parameter loses to a non-by-ref one.
                                        if (!exch && !discardCur)
                                        {
                                            exch = !parmRBest && (parmRCur);
                                            discardCur = (parmRBest) && !parmRCur;
                                        }


                                        // Like the pointer in AcceptsArguments, each side's
                                        // parameter pointer stays on a trailing params parameter.
                                        if (j1 != best.GetParameters().Length || !IsParams(parmBest))
                                        {
                                            if (j1 < best.GetParameters().Length)
                                                parmBest = best.GetParameters()[j1++];
                                            else
                                                parmBest = null;
                                        }

                                        if (i1 != curMet.GetParameters().Length || !IsParams(parmCur))
                                        {
                                            if (i1 < curMet.GetParameters().Length)
                                                parmCur = curMet.GetParameters()[i1++];
                                            else
                                                parmCur = null;
                                        }
                                    }
                                }
                            // If the arguments still do not decide, a method without a trailing
                            // params array beats one that has it.
                            if (!exch && !discardCur && best.GetParameters().Length != 0 && curMet.GetParameters().Length != 0)
                            {
                                ParameterInfo[] parmb = best.GetParameters();
                                ParameterInfo lastParam = parmb[parmb.Length - 1];
                                ParameterInfo[] arrP = curMet.GetParameters();
                                ParameterInfo lastParamArr = arrP[arrP.Length - 1];
                                if (!IsParams(lastParam) && IsParams(lastParamArr))
                                    exch = true;
                                else if (!IsParams(lastParamArr) && IsParams(lastParam))
                                    discardCur = true;
                            }

                            // Otherwise the candidate with more declared parameters is kept.
                            if (!exch && !discardCur)
                            {
                                if (best.GetParameters().Length > curMet.GetParameters().Length)
                                    exch = true;
                                else
                                    if (best.GetParameters().Length < curMet.GetParameters().Length)
                                        discardCur = true;
                            }

                            // When both flags or neither are set, both stay, and the scan moves to
                            // the next index.
                            if (exch && !discardCur)
                                resolvedMethods.RemoveAt(i);
                            else
                                if (!exch && discardCur)
                                {
                                    resolvedMethods.Remove(best);
                                    goAhead = true;
                                    best = curMet;
                                }
                                else
                                    i++;
                        }
                        else
                            i++;
                    }
                }
            }
            // The exception messages use the name of the list's first method, not the name of a
            // specific candidate.
            if (resolvedMethods.Count == 0)
                throw new InvalidOperationException("Cannot find procedure with specified parameters: " + this[0].Name);
            else
                if (resolvedMethods.Count > 1)
                    throw new InvalidOperationException("Ambiguous call to " + this[0].Name);
                else
                    if (resolvedMethods.Count == 1)
                        finalMethod = resolvedMethods[0];
            return finalMethod;
        }

        /// <summary>
        /// Covers bool, the integral types, float and double. It excludes decimal and char.
        /// </summary>
        private bool HoldsReal(Type tp)
        {
            if (tp == typeof(bool) || tp == typeof(byte) || tp == typeof(sbyte) || tp == typeof(short) || tp == typeof(ushort) || tp == typeof(int) || tp == typeof(uint) || tp == typeof(long) || tp == typeof(ulong) || tp == typeof(float) || tp == typeof(double))
                return true;
            return false;
        }

        private bool HoldsDecimal(Type tp)
        {
            return HoldsReal(tp) || tp == typeof(decimal);
        }

        private bool HoldsString(Type tp)
        {
            return tp == typeof(string) || tp == typeof(char);
        }

        /// <summary>
        /// These are the types that CanReceive treats as freely convertible to one another.
        /// </summary>
        private bool HoldsAny(Type tp)
        { return HoldsDecimal(tp) || HoldsString(tp) || tp == typeof(object); }

        /// <summary>
        /// Tells whether a parameter of type tp1 can receive a value of type tp2. Example:
        /// CanReceive(int, string) is true because both types are in the HoldsAny group.
        /// </summary>
        private bool CanReceive(Type tp1, Type tp2)
        {
            int tp1ArrRank = 0;
            int tp2ArrRank = 0;
            if (tp1.IsArray)
                tp1ArrRank = tp1.GetArrayRank();
            if (tp2.IsArray)
                tp2ArrRank = tp2.GetArrayRank();
            // Array rank is compared first, so an object parameter cannot receive an array here.
            // Arrays of equal rank use plain assignability.
            if (tp1ArrRank != tp2ArrRank)
                return false;
            else if (tp1ArrRank != 0)
                return tp1.IsAssignableFrom(tp2);


            if (HoldsAny(tp1) && HoldsAny(tp2))
                return true;

            if (tp1.IsAssignableFrom(tp2))
                return true;
            return false;
        }

        /// <summary>
        /// Checks only the attribute declared on the parameter itself (inherit is false).
        /// </summary>
        public static bool IsParams(ParameterInfo param)
        {
            object[] attrs = param.GetCustomAttributes(typeof(ParamArrayAttribute), false);
            if (attrs != null && attrs.Length > 0)
                return true;
            return false;
        }

    }
}
