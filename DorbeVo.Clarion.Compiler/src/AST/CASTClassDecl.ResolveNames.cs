/*
 * Resolves names and checks the rules for a class-like declaration (class, struct, group, queue,
 * file or interface). It also builds the tables of interfaces a class realizes and answers
 * overload lookups by name. ResolveNames resolves the base type and the base types of partial
 * fragments, then collects interfaces. Plain interfaces go into m_htInterfaces, keyed by uppercase
 * full name, and generic ones into m_GenInterfaces. It then resolves members, computes file child
 * offsets, and calls FillInterfaceRealization for each collected interface before validating
 * members against the parent class. FillInterfaceRealization writes into the realizing class's
 * tables, which ResolveNames must create first. GetOverloaded merges a name's procedures from the
 * class, its parent and its interfaces, with a per-name cache.
 */
using System;
using System.Collections;
using ClarionCompilerFile;
using Clarion;

namespace ClarionCompiler.AST
{
  public partial class CASTClassDecl : CASTDeclaration, IASTFileField, IASTWithGenericParams
  {
    public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
    {
      // Once the declaration is marked resolved, nothing is redone and the same instance is
      // returned.
      if (Resolved)
        return this;

      // A partial fragment does no work of its own: it resolves its primary declaration and
      // returns itself.
      if (PartialParent != null)
      {
        PartialParent.ResolveNames(oParent, oOwnerClass, oParams);
        return this;
      }
      // Only the exact CASTClassDecl and CASTStructDecl types are affected; derived kinds such as
      // groups keep their TypeOnly setting when the unit is not AutoInst.
      if (GetType() == typeof(CASTClassDecl) || GetType() == typeof(CASTStructDecl))
      {
        if (!CompileUnit.AutoInst)
          TypeOnly = true;
      }

      // This virtual context expresses the class in terms of its own generic parameters; the
      // parent type, interfaces and member procedures are later constructed with it.
      CASTGenericContext oParamClass = MakeVirtualContext();

      // These collections are created before any use below; the realization table exists only for
      // non-interfaces, and FillInterfaceRealization is only called on non-interfaces, where it
      // writes into that table.
      if (m_htInterfaces == null)
        m_htInterfaces = new Hashtable();
      if (m_GenInterfaces == null)
        m_GenInterfaces = new CASTGenericInterfaceCollection();
      if (!IsInterface && m_htIntRealizations == null)
        m_htIntRealizations = new Hashtable();

      base.ResolveNames(oParent, oOwnerClass, oParams);

      // A static class in the local assembly is flagged both sealed and abstract, so it can be
      // neither derived from nor instantiated.
      if (IsLocalAssembly && IsStatic)
      {
        IsSealed = true;
        IsAbstract = true;
      }

      // Without an explicit base, OBJECT becomes the parent, except for interfaces, the system
      // object itself, structs and C7 files.
      if (m_oParentType == null && !IsInterface && !IsSystemObject() && !(this is CASTStructDecl) && !CompileUnit.C7File)
        m_oParentType = new CASTType(EClarType.OBJECT);

      if (IsLocalAssembly)
      {
        // A class is generic if it declares generic parameters or is nested in a generic class; an
        // extension class may not be generic either way.
        if (GenericParamsExists)
        {
          GenericParams.ForceResolve();
          IsGeneric = true;
        }
        else if (ParentObject is CASTClassDecl)
          IsGeneric = ((CASTClassDecl)ParentObject).IsGeneric;
        if (IsExtension && IsGeneric)
          CError.Report(ErrorCode.ExtensionHasGenericParams, this.Pos);
      }

      if (IsLocalAssembly && IsPartial() && IsGeneric)
        CError.Report(ErrorCode.CannotBePartionAndGeneric, this.Pos);

      if (IsLocalAssembly && (m_oParentType != null))
      {
        // The base type is resolved with this class as both parent and owner scope.
        m_oParentType.ResolveNames(this, this, null);

        if (m_oParentType.ResolvedDecl != null && m_oParentType.ResolvedDecl.IsClassDecl)
        {
          // The parent is constructed in this class's virtual context; if that parent already
          // inherits from this class, the derivation is circular.
          CASTGenericContext pcThisClass = m_oParentType.GetConstructed(oParamClass).MakeGenericContext();
          if (m_oParentType.ClassDecl.IsInheritedFrom(pcThisClass, this, oParamClass))
            // circular derivation in Class '%1' by class '%2'
            CError.Report(ErrorCode.CircularDerivation, (m_oParentType.Pos != null) ? m_oParentType.Pos : this.Pos, m_oParentType.GetReportName());

          if (m_oParentType.ClassDecl.IsSealed)
            //sealed base class '%2' derived in class '%1'
            CError.Report(ErrorCode.DerivedFromSealed, m_oParentType.Pos, this.FullName, m_oParentType.GetReportName());
        }
        //base structure is a queue, some member of this structure could be lost
        if (!(this is CASTGroupDecl) && !(this is CASTQueueDecl) && (m_oParentType.ResolvedDecl is CASTQueueDecl))
          CError.Report(ErrorCode.StructMustBeQueue, m_oParentType.Pos);
      }

      if (IsLocalAssembly && !(this is CASTGroupDecl) && !IsInterface)
      {
        // A single base that turns out to be an interface is treated as an implemented interface,
        // and the base is reset to OBJECT through Parent.
        if (m_oParentType != null && m_oParentType.ResolvedDecl != null && m_oParentType.ResolvedDecl.IsClassDecl && m_oParentType.ClassDecl.IsInterface)
        {
          if (m_oParentType.ClassDecl.IsGeneric)
            m_GenInterfaces.Add(m_oParentType);
          else
            m_htInterfaces[m_oParentType.ResolvedDecl.FullNameUp] = m_oParentType.ResolvedDecl;
          Parent = new CASTType(EClarType.OBJECT);
        }
        // For partial classes, each fragment's bases are merged: interfaces join the interface
        // sets, and the first class base replaces the OBJECT default. Later class bases must have
        // the same type name; for example, fragment bases X then Y report
        // ParentDefinitionDuplication.
        if (m_arrPartialParentTypes != null)
          foreach (CASTType oParentType in m_arrPartialParentTypes)
          {
            oParentType.ResolveNames(this, this, null);

            if (oParentType.ResolvedDecl != null && oParentType.ResolvedDecl.IsClassDecl)
            {
              if (oParentType.ClassDecl.IsInterface)
              {
                if (oParentType.ClassDecl.IsGeneric)
                  m_GenInterfaces.Add(oParentType);
                else
                  m_htInterfaces[oParentType.ResolvedDecl.FullNameUp] = oParentType.ResolvedDecl;
              }
              else
              {
                if (Parent.InternalType == EClarType.OBJECT)
                  Parent = oParentType;
                else if (oParentType.GetTypeName() != Parent.GetTypeName())
                  // base class '%1' defined in partial class '%2' differs from previously defined base class '%3'
                  CError.Report(ErrorCode.ParentDefinitionDuplication, oParentType.Pos, oParentType.GetTypeName(), this.FullName, Parent.GetTypeName());
              }
            }
          }
      }

      if (IsLocalAssembly)
      {
        // An external declaration of the same class may already be loaded. If a different one is
        // found, it runs CheckDefaultTORs with true and this declaration runs it with false;
        // otherwise this one runs it with true.
        CASTElement pc = CompileUnit.ResolveExternal(this, EASTElementKind.REFERENCE, CurrentModule, oParams);
        if (pc is CASTClassDecl)
        {
          CASTClassDecl oExtDecl = (CASTClassDecl)pc;
          bool bExtLoaded = oExtDecl != null && oExtDecl != this;
          if (bExtLoaded)
            oExtDecl.CheckDefaultTORs(true);

          CheckDefaultTORs(!bExtLoaded);
        }
      }

      // IDisposable is added automatically for non-static local classes, excluding interfaces,
      // .NET classes, groups, structs and C7 files. The key is the same uppercase form used for
      // other entries, so an explicit IDisposable is not added twice.
      string strIDisposable = CLexAnalyzer.GetID(CASTType.m_strIDisposable).NameUp;
      if (!IsStatic && IsLocalAssembly && !m_htInterfaces.Contains(strIDisposable) && !CompileUnit.C7File &&
        !IsInterface && !IsNetClass && !(this is CASTGroupDecl || this is CASTStructDecl) && CASTType.m_oIDisposable.ResolvedDecl is CASTClassDecl)
        m_htInterfaces[strIDisposable] = CASTType.m_oIDisposable.ResolvedDecl;

      // Members are resolved only for local-assembly declarations, with this class as parent and
      // owner.
      if (IsLocalAssembly && DeclarationsExists)
      {
        Declarations.ResolveNames(this, this, oParams);
      }

      #region Offset calculation
      // Offsets are computed once. Counting starts at 0 for a file and at 1 otherwise.
      if (!OffsetLoaded)
      {
        m_iChildItems = this is CASTFileDecl ? 0 : 1;
        if (DeclarationsExists)
          foreach (CASTDeclaration pd in Declarations.Items)
          {
            // Non-reference, non-array BLOB/MEMO variables get negative offsets and all others
            // positive ones. For example, in a group an integer gets 1 (count becomes 2), then a
            // MEMO gets -3 (count becomes 3).
            if (pd is CASTVariableDecl)
            {
              CASTVariableDecl vd = (CASTVariableDecl)pd;

              if (!vd.Type.IsReference && vd.Type.Dimensions == 0 && (vd.Type.InternalType == EClarType.BLOB || vd.Type.InternalType == EClarType.MEMO))
                vd.SetFileOffset(-m_iChildItems - 1);
              else
                vd.SetFileOffset(m_iChildItems);

              // A variable of a resolved class type that is not a value type or clastring adds
              // that class's whole child count; everything else, BLOB and MEMO included, adds one.
              if (!vd.Type.ResolvedOrNull() || vd.Type.IsValueTypeOrClastring() || vd.Type.ResolvedElement == null || !vd.Type.ResolvedElement.IsClassDecl
                || vd.Type.InternalType == EClarType.BLOB || vd.Type.InternalType == EClarType.MEMO)
                m_iChildItems++;
              else
                m_iChildItems += vd.Type.ClassDecl.m_iChildItems;
            }
            // Nested class declarations that are instantiated take the next offset and add their
            // child count. A file's record is placed at offset 0 but still adds to the count.
            if (pd.IsClassDecl)//variables, other control structures, group variables
            {
              if (!((CASTClassDecl)pd).TypeOnly)
              {
                CASTClassDecl cd = (CASTClassDecl)pd;
                if (this is CASTFileDecl && ((CASTFileDecl)this).GetRecord() == cd)
                  cd.m_iOffset = 0;
                else
                  cd.m_iOffset = m_iChildItems;
                m_iChildItems += cd.m_iChildItems;
              }
            }
          }
      }
      #endregion

      if (IsLocalAssembly)
      {
        // A class nested in a static class becomes static as well.
        if (ParentObject is CASTClassDecl && ((CASTClassDecl)ParentObject).IsStatic)
          IsStatic = true;

        // A copy is enumerated because FillInterfaceRealization adds entries to this class's
        // m_htInterfaces. Changing a Hashtable while enumerating it throws.
        Hashtable htlInterfaces = (Hashtable)m_htInterfaces.Clone();
        foreach (CASTClassDecl pc in htlInterfaces.Values)
          if (pc != null)
          {
            pc.ResolveNames(oParent, this, null);
            if (!IsInterface)
              pc.FillInterfaceRealization(this, null);
          }

        //resolving generic interfaces
        foreach (CASTType pt in m_GenInterfaces.Items.ToArray())
        {
          // Each generic interface is constructed in this class's virtual context, and that
          // construction's context drives the realization. The loop runs over an array copy
          // because FillInterfaceRealization may add to m_GenInterfaces.
          CASTType ptInvoked = pt.GetConstructed(oParamClass);
          CASTGenericContext pc2 = ptInvoked.MakeGenericContext();
          CASTClassDecl pcl = ptInvoked.ClassDecl;
          if (pcl != null)
          {
            pcl.ResolveNames(oParent, this, null);
            if (!IsInterface)
              pcl.FillInterfaceRealization(this, pc2);
          }
        }

        // realization of procedures of interface
        if (DeclarationsExists)
          foreach (CASTDeclaration p in Declarations.Items)
          {
            // Member checks: groups cannot hold procedures, and interfaces may hold only
            // non-static procedures, without constructors or destructors. Names are compared
            // case-insensitively.
            if (this is CASTGroupDecl && p is CASTProcedureDecl)
              // groups cannot contain procedures: '%1'
              CError.Report(ErrorCode.GroupsCannotContainMethods, p.Pos, ((CASTProcedureDecl)p).GetReportName(null));

            if (IsInterface && IsLocalAssembly && p is CASTProcedureDecl && p.Name.Equals(m_strCTOR, StringComparison.CurrentCultureIgnoreCase))
              // interface cannot define constructor
              CError.Report(ErrorCode.InterfaceCannotContainCTOR, p.Pos);

            if (IsInterface && IsLocalAssembly && p is CASTProcedureDecl && ((CASTProcedureDecl)p).IsDTOR())
              // interface cannot define destructor
              CError.Report(ErrorCode.InterfaceCannotContainDTOR, p.Pos);

            if (IsInterface && IsLocalAssembly)
              if (!(p is CASTProcedureDecl) || p.Name.Equals(m_strCTOR, StringComparison.CurrentCultureIgnoreCase) || p.Name.Equals(m_strDTOR, StringComparison.CurrentCultureIgnoreCase))
                // interface can contain only procedures
                CError.Report(ErrorCode.InterfaceCodeOnlyMethods, p.Pos);

            if (IsInterface && IsLocalAssembly && p is CASTProcedureDecl && ((CASTProcedureDecl)p).IsStatic)
              // ResolutionOnly element '%1' cannot be declared in interface
              CError.Report(ErrorCode.InterfaceDeclarationNotAllowed2, p.Pos, "STATIC");

            // A PRIVATE procedure cannot be VIRTUAL, DERIVED or abstract.
            if (p is CASTProcedureDecl && ((CASTProcedureDecl)p).AccessModifier == EAccessModifier.PRIVATE)
              if (((CASTProcedureDecl)p).Virtual || ((CASTProcedureDecl)p).Derived || ((CASTProcedureDecl)p).IsAbstract)
                // PRIVATE method cannot be virtual, derivered or abstract
                CError.Report(ErrorCode.PrivateMethodCannotBeVirtual, p.Pos);

            // Abstract procedures require an abstract class, and a sealed class may not introduce
            // new virtual procedures; DERIVED ones are still allowed.
            if (p is CASTProcedureDecl && !IsAbstract && (p as CASTProcedureDecl).IsAbstract)
              // class doesn't define abstract procedure
              CError.Report(ErrorCode.UnexpectedAbstract, p.Pos);

            if (p is CASTProcedureDecl && IsSealed && (p as CASTProcedureDecl).Virtual && !(p as CASTProcedureDecl).Derived)
              // sealed class cannot define virtual procedure
              CError.Report(ErrorCode.SealedProcedureCannotBeVirtual, p.Pos);
          }

        // Declarations without a position are not checked. Others must sit in a namespace, a
        // procedure definition or a class that is not a group; groups themselves are exempt.
        if (Pos != null && !(this is CASTGroupDecl) && !(this.ParentObject is CASTNamespace) && !(this.ParentObject is CASTProcedureDefinition))
          if (!(this.ParentObject is CASTClassDecl) || this.ParentObject is CASTGroupDecl)
            // Class can be defined only in file, class or procedure
            CError.Report(ErrorCode.ClassDeclarationNotAllowedHere, this.Pos);

        // A struct may only contain TypeOnly class declarations.
        if (Pos != null && this.ParentObject is CASTStructDecl && !TypeOnly)
          // Structure %1 cannot define classes.Class %1 should be defined outside the structure using PRIVATE attribute and LIKE syntax (if the instance o	f the class is required within the structure). Please check language specification for details.
          CError.Report(ErrorCode.CannotDefineClassInStruct, this.Pos);

        // Base type validation reports only the first failing rule: the base must be a class; a
        // struct base needs a struct; an interface needs an interface or the system object base; a
        // plain group needs a GROUP or QUEUE base; and a class cannot name an interface as its
        // base.
        if (m_oParentType != null && m_oParentType.ResolvedElement != null)
        {
          if (!(m_oParentType.ResolvedDecl != null && m_oParentType.ResolvedDecl.IsClassDecl))
            //Base should be a class
            CError.Report(ErrorCode.ParentIsNotClass, m_oParentType.Pos, m_oParentType.GetReportName());
          else if (m_oParentType.ResolvedDecl is CASTStructDecl && !(this is CASTStructDecl))
            //Base type '%1' must be a structure
            CError.Report(ErrorCode.BaseTypeMustBeStrucure, m_oParentType.Pos, m_oParentType.GetReportName());
          else if (IsInterface)
          {
            if (!m_oParentType.ClassDecl.IsInterface && !m_oParentType.ClassDecl.IsSystemObject())
              CError.Report(ErrorCode.InterfaceInheritanceMustBeInterface, m_oParentType.Pos);
          }
          else if (this is CASTGroupDecl && !(this is CASTFileDecl || this is CASTControlContainerDecl))
          {
            if (m_oParentType.InternalType != EClarType.GROUP && m_oParentType.InternalType != EClarType.QUEUE)
              CError.Report(ErrorCode.StructuresParentClass, m_oParentType.Pos);
          }
          else if (m_oParentType.ClassDecl.IsInterface)
            CError.Report(ErrorCode.InterfaceInClassInheritance, m_oParentType.Pos);
        }

        if (m_oParentType != null && m_oParentType.ResolvedElement is CASTClassDecl && DeclarationsExists)
        {
          // For each procedure, walking from the last member to the first, the parent, constructed
          // in this class's context, is searched for a member with the same name and parameters.
          for (int i = Declarations.Items.Count; i > 0; i--)
          {
            CASTDeclaration pd = Declarations.Items[i - 1];
            if (pd is CASTProcedureDecl)
            {
              CASTProcedureDecl pp = (CASTProcedureDecl)pd;
              CASTGenericArgCollection pParam = pp.MakeVirtualArgs();
              CASTProcedureDecl pcThisType = pp.GetConstructed(oParamClass, pParam);
              CASTGenericContext pcParentType = m_oParentType.GetConstructed(oParamClass).MakeGenericContext();
              m_oParentType.ClassDecl.ResolveNames(m_oParentType.ClassDecl.Parent, m_oParentType.ClassDecl.OwnerClass, pcParentType);
              CASTElement peParent = m_oParentType.ClassDecl.Lookup(pcThisType.Name, pcThisType.NameUp, pcThisType, EASTElementKind.MEMBERREF, pcThisType.Parameters, pcParentType, pParam);
              CASTType pciiiimplementedInt = null;
              if (pp.ParentObject is CASTInterfaceRealization)
                pciiiimplementedInt = ((CASTInterfaceRealization)pp.ParentObject).Interface;

              // A method from an interface realization whose interface the parent already inherits
              // is marked ImplicitInherited, and no override checks run for it.
              if (pp.ParentObject is CASTInterfaceRealization && m_oParentType.ClassDecl.IsInheritedFrom(pcParentType, pciiiimplementedInt.ClassDecl, pciiiimplementedInt.MakeGenericContext()))
                pp.ImplicitInherited = true;
              else
                if (peParent != null && peParent.GetType() != pp.GetType())
                {
                  bool bCheckStrict = true;
                  if (peParent is CASTDeclaration)
                  {
                    CASTDeclaration decl = (CASTDeclaration)peParent;
                    if (decl.AccessModifier == EAccessModifier.INTERNAL || decl.AccessModifier == EAccessModifier.PRIVATE)
                      if (decl.Imported)
                        bCheckStrict = false;
                  }
                  if (bCheckStrict)
                    //Parent has procedure with identifier '%1'
                    CError.Report(ErrorCode.MembrerIdentifierDefinedInParentClass, pp.Pos, pp.GetReportName(null));
                }
                else
                {
                  // Here peParent is either null or a procedure, since a different type was
                  // handled above.
                  CASTProcedureDecl ppParent = (CASTProcedureDecl)peParent;
                  bool bMadeVirtual = false;
                  if (peParent != null)
                  {
                    // Overriding a parent procedure without DERIVED, VIRTUAL or NEW, outside
                    // ctors, dtors and interfaces, and with bit 4 clear in the parent's access
                    // modifier, produces a warning. The procedure is then treated as virtual.
                    if (bMadeVirtual = !IsInterface && !((((byte)(ppParent.AccessModifier)) & 4) == 4 || pp.Derived || pp.Virtual || pp.IsDTOR() || pp.IsCTOR() || pp.IsNew))
                      //Implementation of member '%1' not found in parent class. Assuming automatically generated member (VIRTUAL will be applied)
                      CWarning.Report(ErrorCode.PossibleInheritanceError, pp.Pos, pp.GetReportName(null));
                  }
                  else // parent procedure not found
                  if (pp.IsNew)
                    //Member '%1' uses NEW attribute, but nothing is redefined in parent class
                    CWarning.Report(ErrorCode.MemberUsesNew, pp.Pos, pp.GetReportName(null));

                  // Overriding a virtual, derived or implicit parent procedure checks signature
                  // compatibility. The Implicit flag is copied into ImplicitInherited.
                  if (ppParent != null && (ppParent.Virtual || ppParent.Derived || ppParent.Implicit))
                  {
                    pp.ImplicitInherited = pp.Implicit;
                    pcThisType.CheckInheritance(ppParent, "class '" + m_oParentType.ClassDecl.FullName + "'");
                    // An overriding method that is VIRTUAL, or that the warning above made VIRTUAL,
                    // and not abstract is treated as DERIVED from here on. The continue then skips
                    // the non-virtual overload checks below.
                    pp.Derived = pp.Derived || ((pp.Virtual || bMadeVirtual) & !pp.IsAbstract);
                    continue;
                  }

                  // DERIVED over a non-virtual class method (not ctor or dtor) is an error.
                  if (pp.Derived && ppParent != null && !ppParent.ParentClass.IsInterface && !pp.Name.Equals(m_strCTOR, StringComparison.CurrentCultureIgnoreCase) && !pp.IsDTOR())
                    //DERIVED procedure '%1' overload procedure '%2' of parent class that is not VIRTUAL
                    CError.Report(ErrorCode.DerivedProcedureOverloadNonvirtual, pp.Pos, pp.GetReportName(this), ppParent.GetReportName(null));
                  else
                  {
                    // DERIVED with no interface procedures and no interface method in the parent
                    // is an error; the rest of that member's checks are skipped.
                    if (pp.Derived && pp.GetInterfaceProcs() == null)
                      if (ppParent == null || !ppParent.ParentClass.IsInterface)
                      {
                        //Procedure '%1' is declared DERIVED but neither VIRTUAL or IMPLEMENTS is defined in parent class
                        CError.Report(ErrorCode.DerivedNotVirtualOrImplements, pp.Pos, pp.GetReportName(null));
                        continue;
                      }

                    // When DERIVED overrides nothing, or only an interface method, the flag is
                    // cleared.
                    if (pp.Derived)
                      if (ppParent == null || ppParent.ParentClass.IsInterface)
                        pp.Derived = false;
                  }
                }
            }
          }
        }

        // Generic local classes cannot be instantiated directly, so unless nested in a queue they
        // are forced to TypeOnly with a warning.
        if (IsLocalAssembly && !IsInterface && IsGeneric && !TypeOnly && !(ParentObject is CASTQueueDecl))
        {
          CWarning.Report(ErrorCode.GenericClassSetToTypeOnly, Pos, CASTType.GetReportName(FullName));
          TypeOnly = true;
        }
        // The parameterless constructor is looked up and kept in ResolvedElement; if the owner
        // class cannot access it, an error is reported.
        if (!IsInterface && !TypeOnly)
          if (!(this is CASTGroupDecl || this is CASTStructDecl))
          {
            // resolving hidden constructor
            ResolvedElement = Lookup(m_strCTOR, m_strCTORup, this, EASTElementKind.MEMBERREF, m_arrEmptyArgs, null, null);
            if (ResolvedElement != null && !((CASTDeclaration)ResolvedElement).IsAccessibleBy(OwnerClass))
              CError.Report(ErrorCode.NotSuitableConstructor, Pos, CASTType.GetReportName(FullName));
          }
        // An inaccessible parent is an error; otherwise the parent must not be less accessible
        // than this class.
        if (m_oParentType != null)
        {
          if (m_oParentType.ResolvedDecl != null && !m_oParentType.ResolvedDecl.IsAccessibleBy(OwnerClass))
            CError.Report(ErrorCode.InaccessibleParentClass, this.Pos, m_oParentType.GetReportName());
          else
            m_oParentType.TestLessAccessibleThan(this, null, false);
        }
      }
      return this;
    }

    /// <summary>
    /// Records in oRealClass that it realizes this interface, constructed in context, and recurses
    /// into the interface's base and inherited interfaces. A realization already recorded under the
    /// same signature is skipped, which ends recursion through shared ancestors. For each interface
    /// procedure, a matching class method is linked, or an implicit one is added.
    /// </summary>
    public void FillInterfaceRealization(CASTClassDecl oRealClass, CASTGenericContext context)
    {
      CASTGenericContext pcRealClass = oRealClass.MakeVirtualContext();
      CASTType pciInterface = this.MakeType(context);
      // The realization key is the uppercase id of the constructed interface type's signature.
      string strInterface = CLexAnalyzer.GetID(pciInterface.GetSignature()).NameUp;

      if (!oRealClass.m_htIntRealizations.Contains(strInterface))
      {
        CASTInterfaceRealization pir = new CASTInterfaceRealization();
        pir.Interface = pciInterface;
        pir.ResolvedParent = oRealClass;
        pir.Pos = oRealClass.Pos;
        // A generic interface is added to the realizing class only if no equal construction is
        // already listed; a plain interface is keyed by its full name.
        if (IsGeneric)
        {
          if (oRealClass.m_GenInterfaces.Find(pciInterface, pcRealClass) == null)
            oRealClass.m_GenInterfaces.Add(pciInterface);
        }
        else
          oRealClass.m_htInterfaces[FullNameUp] = this;

        oRealClass.m_htIntRealizations[strInterface] = pir;

        // The parent interface is fully loaded before recursing with the parent's construction in
        // this context.
        if (Parent != null && Parent.ClassDecl != null && !Parent.ClassDecl.IsSystemObject())
        {
          Parent.ClassDecl.FullLoad();
          CASTType pciParent = Parent.GetConstructed(context);
          CASTGenericContext pcParent = pciParent.MakeGenericContext();
          string strParent = CLexAnalyzer.GetID(pciParent.GetSignature()).NameUp;
          Parent.ClassDecl.FillInterfaceRealization(oRealClass, pcParent);
        }
        if (m_htInterfaces != null)
          foreach (CASTClassDecl xclass in m_htInterfaces.Values)
          {
            xclass.FullLoad();
            xclass.FillInterfaceRealization(oRealClass, null);
          }
        //resolving generic interfaces
        if (m_GenInterfaces != null)
          foreach (CASTType pt in m_GenInterfaces.Items)
          {
            pt.ForceResolve();
            CASTType pciParent = pt.GetConstructed(context);
            string strParent = CLexAnalyzer.GetID(pciParent.GetSignature()).NameUp;
            CASTClassDecl pxclass = pciParent.ClassDecl;
            pxclass.FullLoad();
            pxclass.FillInterfaceRealization(oRealClass, pciParent.MakeGenericContext());
          }

        // Realization of procedures of interface
        if (DeclarationsExists)
          foreach (CASTDeclaration pProc in Declarations.Items)
          {
            if (pProc is CASTProcedureDecl)
            {
              CASTProcedureDecl pIntProc = ((CASTProcedureDecl)pProc).GetConstructed(context, null);
              CASTGenericArgCollection arrParam = pIntProc.MakeVirtualArgs();

              // Errors are suppressed so that a failed lookup in the realization stays silent;
              // reporting is switched back on right after.
              Clarion.CError.SkipErrors(true);
              CASTProcedureDecl pRealizedIntProc =
                (CASTProcedureDecl)pir.Lookup(pIntProc.Name, pIntProc.NameUp, pIntProc, EASTElementKind.METHODDEF,
                                              pIntProc.Parameters, null, arrParam);
              Clarion.CError.SkipErrors(false);

              bool bNeedImplicitRealization = true;

              // A method already present in the realization with an equal constructed return type,
              // or with no return type on both sides, needs nothing further.
              if (pRealizedIntProc != null)
              {
                CASTType ptReturn = pRealizedIntProc.ReturnType;
                CASTType ptReturn2 = pIntProc.ReturnType;
                if (ptReturn != null) ptReturn = ptReturn.GetConstructed(pRealizedIntProc.MakeContext(null, arrParam));
                if (ptReturn2 != null) ptReturn2 = ptReturn2.GetConstructed(pIntProc.MakeContext(null, arrParam));
                if ((ptReturn == null && ptReturn2 == null) || (ptReturn != null && ptReturn.IsEqualTo(ptReturn2, true)))
                  bNeedImplicitRealization = false;
              }

              // A clone of the interface procedure is added to the realization. The class is then
              // searched for a method with the same name, parameters and return type.
              if (bNeedImplicitRealization)
              {
                CASTProcedureDecl pIntProc2 = (CASTProcedureDecl)pIntProc.Clone();
                pIntProc2.ResolvedParent = pir;
                pIntProc2.BelongsToInterface = this.MakeType(context);
                pIntProc2.IntProc = (CASTProcedureDecl)pProc;
                pir.Declarations.Combine(pIntProc2);
                CASTProcedureDecl pRealProc = (CASTProcedureDecl)oRealClass.LookupDecl(pIntProc2.Name, pIntProc2.NameUp, pProc, pIntProc2.Parameters, pIntProc2.ReturnType, null, arrParam);

                // If no such method exists, or its access modifier has bit 4 or bit 1 set, an
                // implicit copy of the interface procedure is added to the class, creating its
                // declaration list if needed.
                if (pRealProc == null || ((byte)(pRealProc.AccessModifier) & 0x04) == 0x04 || ((byte)(pRealProc.AccessModifier) & 0x01) == 1)
                {
                  pRealProc = (CASTProcedureDecl)pIntProc.Clone();
                  pRealProc.Implicit = true;
                  pRealProc.ResolvedParent = pir;
                  pRealProc.Pos = oRealClass.Pos;
                  pRealProc.BelongsToInterface = null;
                  pRealProc.IntProc = (CASTProcedureDecl)pProc;
                  if (!oRealClass.DeclarationsExists)
                    oRealClass.Declarations = new CASTDeclarationCollection();
                  oRealClass.Declarations.Add(pRealProc);
                }
                else
                {
                  // An existing method is checked against the interface procedure. A difference in
                  // return presence, return type or static-ness marks the interface clone
                  // NeedRealization and unlinks IntProc.
                  pRealProc.CheckInheritance(pIntProc2, "interface '" + FullName + "'");
                  pRealProc.IntProc = (CASTProcedureDecl)pProc;

                  CASTType ptReturn = pRealProc.ReturnType;
                  CASTType ptReturn2 = pIntProc2.ReturnType;
                  if (ptReturn != null) ptReturn = ptReturn.GetConstructed(pRealProc.MakeContext(null, arrParam));
                  if (ptReturn2 != null) ptReturn2 = ptReturn2.GetConstructed(pIntProc2.MakeContext(null, arrParam));

                  if ((ptReturn == null) != (ptReturn2 == null) || (ptReturn != null && !ptReturn.IsEqualTo(ptReturn2, true)) || pRealProc.IsStatic != pIntProc2.IsStatic)
                  {
                    pIntProc2.NeedRealization = true;
                    pRealProc.IntProc = null;
                  }
                }
                // Each realizing method maps interface signatures to the interface procedure
                // clones it stands for.
                if (pRealProc.GetInterfaceProcs() == null)
                  pRealProc.InitInterfaceProcs();
                pRealProc.GetInterfaceProcs()[strInterface] = pIntProc2;
              }

            }
          }
      }
    }

    /// <summary>
    /// Returns every procedure named strName visible through this class: its own first, then the
    /// parent's, then, for interfaces only, the inherited interfaces'. bConstruct is set when the
    /// list was constructed for a specific context and so was not cached.
    /// </summary>
    public CASTProcedureList GetOverloaded(string strName, CASTGenericContext context, CASTGenericArgCollection parms, ref bool bConstruct)
    {
      CASTProcedureList pdOverloaded = null;
      string strNameUp = CLexAnalyzer.GetID(strName).NameUp;

      FullLoad();

      // The cache is keyed by uppercase name, and a cached null counts as a hit.
      if (OverloadedCacheExists && OverloadedCache.Contains(strNameUp))
        pdOverloaded = (CASTProcedureList)OverloadedCache[strNameUp];
      else
      {
        bool bNoContLocal = false;

        // An own list that is unconstructed, or that belongs to a generic interface, is
        // constructed for context, and the result is then kept out of the cache.
        if (DeclarationsExists && Declarations.Contains(strNameUp) && Declarations[strNameUp] is CASTProcedureList)
        {
          pdOverloaded = (CASTProcedureList)Declarations[strNameUp];
          if (!pdOverloaded.IsConstructed || (IsGeneric && IsInterface))
          {
            bNoContLocal = true;
            pdOverloaded = pdOverloaded.GetConstructed(context, parms);
          }
        }

        // Iteration 0 asks the parent, and each further iteration one inherited interface. For
        // example, an interface with two plain and one generic interface runs 4 iterations:
        // parent, two plain ones, then the step that finds the plain enumerator empty switches to
        // and reads the first generic one. A non-interface class runs only iteration 0.
        int iInterfaceCount = 1;
        if (IsInterface)
        {
          if (m_htInterfaces != null)
            iInterfaceCount += m_htInterfaces.Count;
          if (m_GenInterfaces != null)
            iInterfaceCount += m_GenInterfaces.Items.Count;
        }

        IDictionaryEnumerator pdeEnumInterface = null;
        IEnumerator pdeEnumInterface1 = null;
        bool bFirstIfce = false;

        for (int i = 0; i < iInterfaceCount; i++)
        {
          CASTProcedureList plNext = null;
          if (i == 0 && m_oParentType != null && m_oParentType.ClassDecl != null)
          {
            CASTType ptInher = m_oParentType.GetConstructed(context);
            CASTGenericContext pcInher = ptInher.MakeGenericContext();
            // The parent is skipped if it inherits from this class, guarding against cycles. The
            // flag passed by ref makes a constructed parent result uncacheable here too.
            if (!m_oParentType.ClassDecl.IsInheritedFrom(pcInher, this, context))
              plNext = m_oParentType.ClassDecl.GetOverloaded(strName, pcInher, parms, ref bNoContLocal);
          }
          if (i == 1)
            pdeEnumInterface = m_htInterfaces.GetEnumerator();
          if (i > 0 && !bFirstIfce)
          {
            if (pdeEnumInterface.MoveNext())
              plNext = ((CASTClassDecl)pdeEnumInterface.Value).GetOverloaded(strName, null, parms, ref bNoContLocal);
            else if (m_GenInterfaces != null)
            {
              pdeEnumInterface1 = m_GenInterfaces.Items.GetEnumerator();
              bFirstIfce = true;
            }
          }

          if (bFirstIfce && pdeEnumInterface1.MoveNext())
          {
            CASTType pcType = ((CASTType)pdeEnumInterface1.Current).GetConstructed(context);
            CASTGenericContext pcTypeCt = pcType.MakeGenericContext();
            plNext = pcType.ClassDecl.GetOverloaded(strName, pcTypeCt, parms, ref bNoContLocal);
          }

          if (plNext != null)
            if (pdOverloaded == null)
              pdOverloaded = plNext;
            else
            {
              // Earlier lists take precedence: a later procedure is added only if no kept one has
              // the same uppercase parameter signature. For example, own Foo(LONG) with parent
              // Foo(LONG) and Foo(STRING) yields own Foo(LONG) plus parent Foo(STRING).
              CASTProcedureList plMerged = new CASTProcedureList();
              plMerged.AddRange(pdOverloaded);
              Hashtable htSig = new Hashtable();
              foreach (CASTProcedureDecl pc in pdOverloaded)
                htSig[CLexAnalyzer.GetID(pc.GetParamSignature()).NameUp] = string.Empty;

              foreach (CASTProcedureDecl pc in plNext)
                if (!htSig.ContainsKey(CLexAnalyzer.GetID(pc.GetParamSignature()).NameUp))
                  plMerged.Add(pc);
              pdOverloaded = plMerged;
            }
        }
        // The cache table always exists after a lookup. Results that involved construction are not
        // stored; the caller learns this through bConstruct.
        if (!OverloadedCacheExists)
          OverloadedCache = new Hashtable();
        if (!bNoContLocal)
          OverloadedCache[strNameUp] = pdOverloaded;
        else
          bConstruct = true;
      }
      return pdOverloaded;
    }
  }
}
