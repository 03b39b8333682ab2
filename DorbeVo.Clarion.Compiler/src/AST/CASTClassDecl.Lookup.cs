/*
 * Resolves member names inside a class declaration: gathering overloaded procedures across base
 * class and inherited interfaces, resolving one overload on the class itself, and resolving a name
 * of a given element kind into a declaration. Lookup is the main entry point. It first checks the
 * class's own declarations, with an interface-specialization step and a split of dotted member
 * names. It then falls back through base class, System.ValueType, interfaces, System.Object, a
 * file's record, a queue's inner group and the compile unit. GetOverloaded and GetListForInfer
 * both memoize per-name results in hashtables on the instance, so repeated lookups of one name
 * reuse the first result.
 */
using System;
using System.Collections;
using Clarion;
using ClarionCompiler;
using ClarionCompiler.AST;
using ClarionCompilerFile;

namespace ClarionCompiler.AST {

    //==========================================================================
    /// <summary>
    /// Represents a class declaration. A class is also a data structure.
    /// </summary>
    public partial class CASTClassDecl : CASTDeclaration, IASTFileField, IASTWithGenericParams {

      #region Public Methods

      /// <summary>
      /// Gets an overloaded procedure list.
      /// </summary>
      /// <param name="strName">The name of the procedure.</param>
      public CASTProcedureList GetOverloaded(string strName) {

        // Cached, return now
        CASTProcedureList oList = null;

        // The name is normalized to its uppercase identifier so cache and declaration keys match
        // regardless of case, and FullLoad runs before the cache check so Declarations is
        // populated before it is read.
        string strNameUp = CLexAnalyzer.GetID(strName).NameUp;
        FullLoad();

        // A cached entry may hold null, meaning an earlier search found no procedures; that null
        // is returned without searching again.
        if (OverloadedCacheExists && OverloadedCache.Contains(strNameUp)) {

          oList = (CASTProcedureList)OverloadedCache[strNameUp];

        } else {        
          
          // Find class declaration
          bool bFound = false;

          // The class's own procedure list, if any, seeds the result, so its entries take priority
          // over same-signature entries merged in later.
          if (DeclarationsExists && Declarations.Contains(strNameUp)
            && Declarations[strNameUp] is CASTProcedureList) {
            oList = (CASTProcedureList)Declarations[strNameUp];
          }

          // One pass is always made for the base class. Interfaces add one pass per hashed
          // interface and one per generic interface. For example, an interface with two hashed and
          // one generic interface makes four passes.
          int nTestAmount = 1;
          if (IsInterface) {
            if (m_htInterfaces != null) { 
              nTestAmount += m_htInterfaces.Count; 
            }
            if (m_GenInterfaces != null) { 
              nTestAmount += m_GenInterfaces.Items.Count; 
            }
          }

          IDictionaryEnumerator htenum = null;
          IEnumerator gTenum = null;
          bool bTestGenInterface = false;
          // Pass 0 queries the base class, the next passes walk the hashed interfaces, and the
          // remaining passes walk the generic interfaces, each pass producing at most one
          // candidate list to merge.
          for (int i1 = 0, n1 = nTestAmount; i1 < n1; i1++) {

            // Find overloaded method
            CASTProcedureList oListTest = null;
            // The base class is skipped when it is itself inherited from this class, which keeps a
            // circular inheritance chain from recursing forever; its lookup uses the base type's
            // generic context.
            if (i1 == 0 && m_oParentType != null && m_oParentType.ClassDecl != null) {
              CASTGenericContext ctx = m_oParentType.MakeGenericContext();
              if (!m_oParentType.ClassDecl.IsInheritedFrom(ctx, this, null)) {
                oListTest = m_oParentType.ClassDecl.GetOverloaded(strName, ctx, null, ref bFound);
              }
            }

            // Here we have hashed interfaces
            if (i1 == 1) {
              // The hashed-interface enumerator is created only on pass 1 and then advanced once
              // per pass.
              htenum = m_htInterfaces.GetEnumerator();
            }
            if (i1 > 0 && !bTestGenInterface) {
              if (htenum.MoveNext()) {
                oListTest = ((CASTClassDecl)htenum.Value).GetOverloaded(strName, null, null, ref bFound);
              } else {
                // When the hashed interfaces run out, the switch to generic interfaces happens in
                // the same pass, and the block below consumes the first generic interface
                // immediately. With two hashed and one generic, pass 3 finds the hashed enumerator
                // exhausted and reads the generic one.
                if (m_GenInterfaces != null) {
                  gTenum = m_GenInterfaces.Items.GetEnumerator();
                  bTestGenInterface = true;
                }
              }
            }

            // Here we have generic ones edge case
            if (bTestGenInterface && gTenum.MoveNext()) {

              // Gen context
              CASTType gInterfFull = (CASTType)gTenum.Current;
              // Each generic interface is searched under the context built from its own type
              // arguments, so its procedures are seen with those arguments applied.
              CASTGenericContext context = gInterfFull.MakeGenericContext();

              oListTest = gInterfFull.ClassDecl.GetOverloaded(strName, context, null, ref bFound);

            }

            // See if method is found
            if (oListTest != null) {
              if (oList == null) {
                oList = oListTest;
              } else {
                // Merging builds a new list rather than adding to oList, so the list held in
                // Declarations or returned by another class is not altered.
                CASTProcedureList oListRun = new CASTProcedureList();
                oListRun.AddRange(oList);

                Hashtable htSig = new Hashtable();
                foreach (CASTProcedureDecl oProc in oList) {
                  // Keys are uppercased parameter signatures; a candidate whose signature already
                  // appears is hidden by the earlier (more derived) entry, so an override does not
                  // show up twice.
                  htSig[CLexAnalyzer.GetID(oProc.GetParamSignature()).NameUp] = string.Empty;
                }

                foreach (CASTProcedureDecl oProc in oListTest) {
                  if (!htSig.ContainsKey(CLexAnalyzer.GetID(oProc.GetParamSignature()).NameUp)) {
                    oListRun.Add(oProc);
                  }
                }
                oList = oListRun;
              }
            }
          }

          // Cache
          if (!OverloadedCacheExists) {
            OverloadedCache = new Hashtable();
          }

          // The result is cached only when no nested generic lookup set bFound; otherwise the next
          // call searches again.
          if (!bFound) {
            OverloadedCache[strNameUp] = oList;
          }
        }

        return oList;
      }

      /// <summary>
      /// Looks up this level for the element (non-recursive).
      /// </summary>
      /// <param name="strName">The name being search for.</param>
      /// <param name="strNameUp">The name in uppercase being search for.</param>
      /// <param name="oToResolve">The container object.</param>
      /// <param name="oParams">Parameters in the case of a procedure.</param>
      /// <param name="ret">Return value.</param>
      /// <param name="context">The ordered generic parameter types.</param>
      /// <param name="args">The order generic parameter parameters.</param>
      public CASTElement LookupDecl(string strName, string strNameUp,
                                    CASTElement oToResolve, object oParams,
                                    CASTType ret, CASTGenericContext context,
                                    CASTGenericArgCollection args) {
        // Resolves on this level only: the named entry must be a procedure list, which is
        // constructed under the given generic context and narrowed to one overload using the
        // parameters, generic arguments and expected return type. Any other kind of entry yields
        // null.
        CASTElement oDecl = null;

        // Resolve based on simple port port base class
        CASTClassDecl oResolveClass = PartialParent != null ? PartialParent : this;

        // See if declaration exists on this element
        if (oResolveClass.DeclarationsExists 
        && oResolveClass.Declarations.Contains(strNameUp)) {
          // Partial class pieces share the declarations of their PartialParent, so the lookup
          // always reads from that parent when one is set.
          object oResult = oResolveClass.Declarations[strNameUp];

          // Type is procedure, so we need to look up the specific overload
          if (oResult is CASTProcedureList) {
            CASTProcedureList oProcedureList = (CASTProcedureList)oResult;

            oDecl = oProcedureList.GetConstructed(context,null)
              .ResolveOverloaded(oParams, oToResolve, args, true, ret);
          }
        }

        return oDecl;
      }

      /// <summary>
      /// Looks up this element.
      /// </summary>
      /// <param name="strName">The name being search for.</param>
      /// <param name="strNameUp">The name in uppercase being search for.</param>
      /// <param name="oToResolve">The container object.</param>
      /// <param name="eKind">The kind of element we are looking for.</param>
      /// <param name="oParams">Parameters in the case of a procedure.</param>
      /// <param name="context">The ordered generic parameter types.</param>
      /// <param name="args">The ordered generic parameter arguments.</param>
      public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, 
                                         EASTElementKind eKind, object oParams, 
                                         CASTGenericContext context,
                                         CASTGenericArgCollection args ) {
        // Returns null when nothing matches. A private or internal member of an imported class
        // found early is kept in oDeclFound and used only after every broader scope has failed.
        CASTElement oDecl = null;
        object oDeclFound = null;

        // Resolve based on simple port port base class
        CASTClassDecl oResolveClass = PartialParent != null ? PartialParent : this;

        int nPos;
        bool bFoundOverloadMatch = false;

        FullLoad();

        // Within a class, we are almost exclusively looking for
        // procedures, variables, expressions and properties.
        bool bTestForMethod = eKind == EASTElementKind.MEMBERREF
          || eKind == EASTElementKind.METHODDEF || eKind == EASTElementKind.PROCEDURE
          || eKind == EASTElementKind.LOCAL_ID;

        // A control attribute as the parameter object also enables data lookup, whatever kind was
        // requested.
        bool bTestForData = eKind == EASTElementKind.MEMBERREF || eKind == EASTElementKind.REFERENCE
          || eKind == EASTElementKind.LOCAL_ID || eKind == EASTElementKind.VAR || oParams is CASTControlAttribute;
        
        bool bTestForClass = eKind == EASTElementKind.MEMBERREF 
          || eKind == EASTElementKind.LOCAL_ID || eKind == EASTElementKind.TYPE || eKind == EASTElementKind.INTERFACE;

        // Constructor calls are recognized case-insensitively, and only when the runtime type is
        // exactly CASTClassDecl or CASTStructDecl, not a subclass. They are kept out of the merged
        // inherited overload search and out of base-class recursion below.
        bool bCTORCall = strName.Equals(m_strCTOR, StringComparison.CurrentCultureIgnoreCase) && (GetType() == typeof(CASTClassDecl) || GetType() == typeof(CASTStructDecl) || GetType() == typeof(CASTClassDecl));

        // SELF resolves to this declaration itself and PARENT to the base type; groups are
        // excluded from both.
        if (eKind == EASTElementKind.SELF && !(this is CASTGroupDecl)) {

          oDecl = this;

        } else if (eKind == EASTElementKind.PARENT && !(this is CASTGroupDecl)) {

          // Reference the parent, duh! 
          if (m_oParentType != null) {
            // The base type's generic arguments are copied onto the parent reference expression so
            // later member lookups through it use the same arguments.
            oDecl = m_oParentType.ResolvedElement;
            if (oToResolve is CASTParentReferenceExpr) {
              ((CASTParentReferenceExpr)oToResolve).GenericArgs = m_oParentType.GenericArgs;
            }
            if (oDecl == null) {
              // The error has been reported in expression handler
            }
          }

        } else if (bTestForMethod || bTestForClass || bTestForData) {

          // Gen. specialization creation step
          if (eKind == EASTElementKind.INTERFACE || eKind == EASTElementKind.MEMBERREF) {
            if (m_htInterfaces != null || m_GenInterfaces != null) { 
              // The interface step runs only when the name is not reached through a member
              // reference whose target already resolves to a class declaration; targets of SELF or
              // PARENT still qualify.
              if (oToResolve != null && (!(oToResolve is CASTMemberReferenceExpr) 
              || ((CASTMemberReferenceExpr)oToResolve).TargetObject is CASTSelfReferenceExpr 
              || ((CASTMemberReferenceExpr)oToResolve).TargetObject is CASTParentReferenceExpr
              || ((CASTMemberReferenceExpr)oToResolve).TargetObject.ResolvedElement == null 
              || !((CASTMemberReferenceExpr)oToResolve).TargetObject.ResolvedElement.IsClassDecl)) {
                CASTType itIndent = new CASTType(strName, null);
                itIndent.InitParent =  this;
                itIndent.GenericArgs = args;

                // The name is resolved as a type with error reporting suspended, so a name that is
                // not an interface does not produce a diagnostic here.
                CError.SkipErrors(true);
                itIndent.ResolveNames(oToResolve.ParentObject, this, null);
                CError.SkipErrors(false);

                if (itIndent.ClassDecl != null) {
                  // Interfaces are keyed by their uppercased signature. INTERFACE returns the
                  // realization record, while MEMBERREF returns the interface declaration, looking
                  // in generic interfaces only when the hashed ones miss.
                  string strSignature = CLexAnalyzer.GetID(itIndent.GetSignature()).NameUp;
                  if (eKind == EASTElementKind.INTERFACE) {
                    oDecl = (CASTInterfaceRealization)oResolveClass.m_htIntRealizations[strSignature];
                  } else {
                    if (m_htInterfaces != null) {
                      oDecl = (CASTClassDecl)oResolveClass.m_htInterfaces[strSignature];
                    }
                    if (oDecl == null && m_GenInterfaces != null) {
                      CASTType gInterfFull = m_GenInterfaces.Find(itIndent, context);
                      if (gInterfFull != null) {
                        oDecl = gInterfFull.ClassDecl;
                      }
                    }
                  }
                }
              } 
            }
          }

          string strAssociateString = null;
          string resolveName = strName;

          // See if this exists within the same element
          if (eKind == EASTElementKind.MEMBERREF || eKind == EASTElementKind.TYPE) {
            // Only MEMBERREF and TYPE names are split at the first '.' or '+' after position 0.
            // For "Obj.Field.Sub", resolveName becomes "Obj" and "Field.Sub" is resolved against
            // the result afterwards.
            nPos = strName.IndexOfAny(new char[] { '.', '+', });
            if (nPos > 0) {
              resolveName = strName.Substring(0, nPos);
              strAssociateString = strName.Substring(nPos + 1);
            }
          }

          string strNameResolve2 = CLexAnalyzer.GetID(resolveName).NameUp;

          if (oResolveClass.DeclarationsExists && oResolveClass.Declarations.Contains(strNameResolve2)) {

            // This is one of our own
            object oMemberDecl = oResolveClass.Declarations[strNameResolve2];

            // Something within us a refers instead of us
            if (oDecl != null) {
              // A name that matched an interface but also names a member of this class is passed
              // to HandleAlreadyDefined with the member declaration.
              oDecl.HandleAlreadyDefined(resolveName, oMemberDecl as CASTElement);

            } else if ( !(oMemberDecl is CASTProcedureList)
            && ((CASTElement)oMemberDecl).Pos != null && oToResolve.Pos != null
            && ((CASTElement)oMemberDecl).Pos != oToResolve.Pos 
            && ((CASTElement)oMemberDecl).Pos.File == oToResolve.Pos.File
            && ((CASTElement)oMemberDecl).Pos.Line == oToResolve.Pos.Line) {
              // Self referencing, don't return
              // Happen straight from Resolve() 
              // But not for procedures (overloaded procedure)
            } else {

              // Found a procedure named
              if (bTestForMethod && oMemberDecl is CASTProcedureList) {
                bool bOverloadResolved = false;

                // METHODDEF and LOCAL_ID leave bOverloadResolved false, as does a constructor
                // call, so all three are resolved below against this class's own procedure list
                // only, not the inherited merged one.
                switch (eKind) {
                case (EASTElementKind.METHODDEF):
                  // handled directly in the class decl
                  break;

                case (EASTElementKind.LOCAL_ID):
                  // When resolving ClarionUnit name
                  break;

                default:

                  if (!bCTORCall) {
                    bOverloadResolved = true;
                    CASTProcedureList oList = null;
                    // The generic overload of GetOverloaded is used when a generic context or
                    // arguments are present or the class is generic; its not-found flag is not
                    // used here.
                    if (context != null || args != null || IsGeneric) {
                      bool bNotFound = false;
                      oList = oResolveClass.GetOverloaded(resolveName, context, args, ref bNotFound);
                    } else {
                      oList = oResolveClass.GetOverloaded(resolveName);
                    }

                    // QMethod&
                    if (oToResolve is CASTType) {
                      // When the reference is a type (a procedure reference), the first overload
                      // is returned without matching parameters.
                      oDecl = (CASTElement)oList[0];
                      break;
                    }

                    bool bContinue = false;

                    // If every overload is implicit, unresolved and not a delegate, the search
                    // stops with no result, unless the element being resolved is itself a
                    // procedure declaration.
                    foreach (CASTProcedureDecl oProc in oList) {
                      bContinue = bContinue || (!oProc.Implicit || oProc.ResolvedElement != null || oProc.Delegate == true);
                    }
                    if (!bContinue && !(oToResolve is CASTProcedureDecl)) {
                      break;
                    }

                    oDecl = oList.ResolveOverloaded(oParams, oToResolve, null);
                    // NotFound on the list is remembered so that, if a procedure is returned
                    // anyway, the pending error at this position is skipped at the end.
                    bFoundOverloadMatch = oList.NotFound;
                    break;
                  }

                  break;
                }

                if (!bOverloadResolved) {
                  // The list is first constructed under the current generic context so overload
                  // matching compares the substituted parameter types.
                  oDecl = ((CASTProcedureList)oMemberDecl).GetConstructed(context,null).ResolveOverloaded(oParams, oToResolve, args);
                }
              }

              // Check to see if we can find the type
              if (oDecl == null) {
                // Private or internal members of an imported class are not returned here but held
                // back until all other scopes fail.
                if (oMemberDecl is CASTDeclaration && Imported
                && (((CASTDeclaration)oMemberDecl).AccessModifier == EAccessModifier.PRIVATE
                  || ((CASTDeclaration)oMemberDecl).AccessModifier == EAccessModifier.INTERNAL)) {
                  // Private, keep it for a second chance
                  oDeclFound = oMemberDecl;

                } else if (bTestForData && (oMemberDecl is CASTVariableDecl || oMemberDecl is CASTMemberReferenceExpr)) {

                  // Set the expression type
                  if (oMemberDecl is CASTVariableDecl && oToResolve is CASTExpression) {
                    // The variable's type is constructed under the current context and cloned
                    // before its access is set to read-write, so the declared type object itself
                    // is left unchanged.
                    CASTType oResolveType = (CASTType)((CASTVariableDecl)oMemberDecl).Type.GetConstructed(context).Clone();
                    oResolveType.Access = ERWAccess.READWRITE;
                    ((CASTExpression)oToResolve).SetExprType(oResolveType);
                  }

                  oDecl = (CASTElement)oMemberDecl;

                } else if (oMemberDecl is CASTClassDecl
                && (bTestForClass || (bTestForData && !((CASTClassDecl)oMemberDecl).IsTypeOnlyOrInterface()))) {
                  // A class member counts as data only when it is not type-only or an interface;
                  // for type lookups any class member qualifies.
                  oDecl = (CASTElement)oMemberDecl;

                } else if (bTestForClass && oMemberDecl is CASTEnumDecl) {
                  oDecl = (CASTElement)oMemberDecl;
                }
              }

              // Anything yet?
              if (oDecl == null && oMemberDecl is CASTProcedureList) {
                if (bTestForClass) {
                  foreach (CASTProcedureDecl oProc in (CASTProcedureList)oMemberDecl) {
                    if (oProc.Delegate) {
                      if (oDecl != null) {
                        // When a type is sought through a procedure name, delegate procedures
                        // count as types; a second delegate under one name reports an ambiguous
                        // identifier, and the last one is kept.
                        CError.Report(ErrorCode.E0186_AmbiguousIdentifier, oToResolve.Pos, resolveName);
                      }
                      oDecl = oProc;
                    }
                  }
                }
              }
            }
            // We still need to resolve parameters in MEMBERREF
            // View tScopeBlind.tpw : self.xyz.zyx
            if (strAssociateString != null && oDecl != null) {
              // The remainder of a split name is resolved as a member reference on the found
              // declaration, without generic context, and may split again in that lookup.
              string strAssociateUp = CLexAnalyzer.GetID(strAssociateString).NameUp;
              oDecl = oDecl.Lookup(strAssociateString, strAssociateUp, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
            }
          }

          if (oDecl == null) {

            // Resolve function inference
            if (bTestForMethod && eKind != EASTElementKind.METHODDEF && eKind != EASTElementKind.LOCAL_ID) {
              // Generic procedure inference is attempted only when no explicit generic arguments
              // were given and the call is not a constructor; it matches generic procedures by
              // their stripped name.
              if (!bCTORCall) {
                if (args == null) {
                  CASTProcedureList list = GetListForInfer(strNameResolve2, context);
                  if (list != null) {
                    oDecl = list.InferResolveOverloaded(oParams, oToResolve);
                    bFoundOverloadMatch = list.NotFound;
                  }
                }
              }
            }
          }

          // Look up the generic parameter types.
          if (oDecl == null && eKind == EASTElementKind.TYPE && GenericParamsExists) {
            // Generic parameter names are looked up with the full uppercase name, not the split
            // part.
            oDecl = (CASTElement)GenericParams[strNameUp];
          }          
        }

        #region Several high level scope lookups
        // The outer scopes are tried in a fixed order, each only while nothing has been found;
        // LOCAL_ID never leaves this class.
        if (oDecl == null && eKind != EASTElementKind.LOCAL_ID) {
          // Look in the parents scope
          if (oDecl == null && oResolveClass.Parent != null && eKind == EASTElementKind.MEMBERREF) {

            // Recursion
            if (!(this is CASTFileDecl) && !(this is CASTQueueDecl) || strName.Equals(m_strSYSPROP, StringComparison.CurrentCultureIgnoreCase)) {
              // The condition parses as (not a file and not a queue) or the SYSPROP name, so files
              // and queues reach their base class only for that one name.
              if (!bCTORCall) {
                CASTElement oParent = oResolveClass.Parent.ResolvedElement;
                if (oParent != null && oParent.IsClassDecl) {

                  // The base type is constructed under the current context so inherited members
                  // see this class's generic arguments.
                  CASTGenericContext parentContext = oResolveClass.Parent.GetConstructed(context).MakeGenericContext();
                  oDecl = ((CASTClassDecl)oParent).Lookup(strName, strNameUp, oToResolve, eKind, oParams, parentContext, args);
                }
              }
            }
          }

          // Look within System.ValueType
          if (oDecl == null && (this is CASTStructDecl) && strNameUp != m_strCTORup) {
            // Structures fall back to System.ValueType members, except for the constructor name.
            CASTClassDecl oStruck = (CASTClassDecl)CompileUnit.GetDeclFromFullName("SYSTEM.VALUETYPE");
            oDecl = oStruck.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
          }

          // If this is an interface, look in the other interfaces for qualifiers
          if (oDecl == null && IsInterface && m_htInterfaces != null && eKind == EASTElementKind.MEMBERREF) {
            // Hashed interfaces are searched in Hashtable order and the first match wins.
            foreach (CASTClassDecl oInterface in m_htInterfaces.Values) {
              if (oDecl == null) {
                oDecl = oInterface.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, args);
              }
            }
          }
          
          // If this is an generic interface, look in the other interfaces for qualifiers
          if (oDecl == null && IsInterface && m_GenInterfaces != null && eKind == EASTElementKind.MEMBERREF) {
            foreach (CASTType gInterfFull in m_GenInterfaces.Items) {
              if (oDecl == null) {
                // Generic context
                CASTType gInterfConstFull = gInterfFull.GetConstructed(context);
                // Each generic interface is constructed under the current context before its own
                // context is built, so nested type arguments are substituted.
                CASTGenericContext gInterfContext = gInterfConstFull.MakeGenericContext();

                CASTClassDecl gInterfClass = gInterfConstFull.ClassDecl;
                if (gInterfClass != null) {
                  oDecl = gInterfClass.Lookup(strName, strNameUp, oToResolve, eKind, oParams, gInterfContext,args);
                } else {
                  // A generic interface whose constructed type has no class declaration reports an
                  // invalid-class error and the search continues with the next one.
                  CError.Report(ErrorCode.E0032_IsNotAValidClass, oToResolve.Pos, gInterfConstFull.ToString());
                }
              }
            }
          }

          // Look within System.Object
          if (oDecl == null && IsInterface && strNameUp != m_strCTORup) {
            CASTClassDecl oObject = (CASTClassDecl)CASTType.GetResolvedCachedType(EClarType.OBJECT);
            oDecl = oObject.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
          }

          // Look within file managers related record
          if (oDecl == null && this is CASTFileDecl) {
            // The record is searched for member references other than the constructor, or for
            // plain references made from inside a file declaration.
            if (eKind == EASTElementKind.MEMBERREF && !strName.Equals(m_strCTOR, StringComparison.InvariantCultureIgnoreCase)
            || eKind == EASTElementKind.REFERENCE && oToResolve.OwnerClass is CASTFileDecl) {

              // Cross file reference
              nPos = strName.IndexOf(':');
              CASTFileDecl oFileDecl = (CASTFileDecl)this;
              CASTGroupDecl oRecordDecl = oFileDecl.GetRecord();
              if (oRecordDecl != null) {
                // A prefixed name is stripped before the record lookup when its prefix matches the
                // file's PreName case-insensitively; with PreName "CUS", "CUS:Name" looks up
                // "Name". Other names are passed as given.
                if (nPos > 0 
                && oFileDecl.PreName != null 
                && oFileDecl.PreName.Length > 0 
                && strName.Substring(0, nPos).Equals(oFileDecl.PreName, StringComparison.CurrentCultureIgnoreCase)) {
                  CIDInfo oId = CLexAnalyzer.GetID(strName.Substring(nPos + 1));
                  oDecl = oRecordDecl.Lookup(oId.Name, oId.NameUp, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
                } else {
                  oDecl = oRecordDecl.Lookup(strName, strNameUp, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
                }
              }
            }
          }

          // Look within owner group if this is a queue
          if (oDecl == null && eKind == EASTElementKind.MEMBERREF && this is CASTQueueDecl) {
            // Queue members not declared on the queue are looked up in its inner group with the
            // same context and arguments.
            oDecl = ((CASTQueueDecl)this).GetInnerGroup().Lookup(strName, strNameUp, oToResolve, eKind, oParams, context, args);
          }

          // Look within compile unit
          if (oDecl == null && eKind != EASTElementKind.MEMBERREF && eKind != EASTElementKind.METHODDEF && eKind != EASTElementKind.INTERFACE) {
            // The compile unit is searched for every kind except MEMBERREF, METHODDEF and
            // INTERFACE, which must stay within the class hierarchy.
            oDecl = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
          }
        }
        #endregion

        // Nothing else found, take the private declaration found earlier
        if (oDecl == null && oDeclFound != null) {
          // The held-back private member is accepted under the same kind rules as a direct match,
          // including setting the expression type.
          if (bTestForData && (oDeclFound is CASTVariableDecl || oDeclFound is CASTMemberReferenceExpr)) {

            // Set the expression type
            if (oDeclFound is CASTVariableDecl && oToResolve is CASTExpression) {
              CASTType oFoundType = (CASTType)((CASTVariableDecl)oDeclFound).Type.GetConstructed(context).Clone();
              oFoundType.Access = ERWAccess.READWRITE;
              ((CASTExpression)oToResolve).SetExprType(oFoundType);
            }

            oDecl = (CASTElement)oDeclFound;

          } else if (oDeclFound is CASTClassDecl
          && (bTestForClass || (bTestForData && !((CASTClassDecl)oDeclFound).IsTypeOnlyOrInterface()))) {
            oDecl = (CASTElement)oDeclFound;

          } else if (bTestForClass && oDeclFound is CASTEnumDecl) {
            oDecl = (CASTElement)oDeclFound;
          }
        }

        // Hmm, check a propper overload match
        if (oDecl != null && bFoundOverloadMatch && oDecl is CASTProcedureDecl && oToResolve != null) {
          // A procedure returned after an overload mismatch suppresses the error already pending
          // at this source position.
          CError.SkipErrorAt(oToResolve.Pos);
        }

        // ResolveExternal may replace the declaration and may load code that triggers further
        // resolves.
        if (oDecl != null && !oDecl.ResolvedExternal) {
          // May load code, which could lead to a recursive resolve
          oDecl = CompileUnit.ResolveExternal(oDecl, eKind, CurrentModule, oParams);
        }

        if (oDecl != null && oDecl is CASTDeclaration) {
          // Obsolete usage
          if (((CASTDeclaration)oDecl).IsObsolete && eKind != EASTElementKind.METHODDEF && eKind != EASTElementKind.LOCAL_ID) {
            // The third argument is true when the declaration is not marked as an obsolete error;
            // definitions and LOCAL_ID lookups report nothing.
            CError.Report(ErrorCode.E0502_ObsoleteIdentifier, oToResolve.Pos, 
              ((CASTDeclaration)oDecl).IsObsoleteError == false, strName, ((CASTDeclaration)oDecl).ObsoleteMsg);
          }
        }

        return oDecl;
      }
      #endregion

      #region Infer lists

      /// <summary>
      /// Builds an infer list from variable with name strNameUp.
      /// </summary>
      /// <param name="strNameUp">The name up of the variable to retrieve.</param>
      /// <param name="context">The inference context.</param>
      private CASTProcedureList GetListForInfer(string strNameUp, CASTGenericContext context) {
        // do infer list
        if (m_htInferLists != null && m_htInferLists.Contains(strNameUp)) {
          // A cached null means no generic procedure of this name exists and falls through to
          // return null; a cached list is stored unconstructed and constructed per call with the
          // given context.
          CASTProcedureList constructed = (CASTProcedureList)m_htInferLists[strNameUp];
          if (constructed != null) {
            // return a constructed version
            return constructed.GetConstructed(context,null);
          }
        } else {
          // build a list
          CASTProcedureList list = new CASTProcedureList();
          // Only this instance's Declarations are scanned, not the partial parent's. A procedure
          // list qualifies when its first entry's stripped name equals strNameUp and that entry
          // has generic parameters, and then all its entries are copied.
          foreach (object oDecl in this.Declarations.Values) {
            if (oDecl is CASTProcedureList) {
              CASTProcedureList procList = (CASTProcedureList)oDecl;
              if (procList.Count > 0) {
                CASTProcedureDecl proc = (CASTProcedureDecl)procList[0];
                string strPureName = CASTElement.GetStripName(proc.NameUp);
                if (strPureName == strNameUp && proc.GenericParamsExists) {
                  foreach (CASTProcedureDecl procDecl in procList) {
                    list.Add(procDecl);
                  }
                }
              }
            }
          }

          if (m_htInferLists == null) {
            m_htInferLists = new Hashtable();
          }

          if (list.Count == 0) {
            // An empty result is cached as null so the scan is not repeated for this name.
            m_htInferLists[strNameUp] = null;
            return null;

          } else {
            m_htInferLists[strNameUp] = list;
            // return a constructed version
            return list.GetConstructed(context,null);
          }
        }

        // Reached only when the cached entry is null.
        return null;
      }
      #endregion
    }
}
