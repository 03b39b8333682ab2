/*
 * Fills an imported class declaration from the .NET type it wraps, turning its reflected fields,
 * events, properties, methods, constructors and nested types into declaration nodes added to
 * Declarations. With a null name it does a full load, guarded by FullyLoaded; with a member name
 * it loads only the events, properties and methods of that name. The reflected member lists are
 * kept in static hashtables keyed by Type and shared by all instances. They are filled under a
 * lock on the first full load and, in command-line mode without ASP, filtered to lexems the
 * compile unit allows. Events and properties record their accessors in a local table, and the
 * method pass skips those accessors so they do not also become procedures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Clarion;
using ClarionCompilerFile;
using BaseType = System.Int32;
using AddDelType = System.Int32;
using ClarionCompiler;
using System.IO;

namespace ClarionCompiler.AST
{
    /// <summary>
    /// Represents a class declaration.
    /// </summary>
    public partial class CASTClassDecl : CASTDeclaration, IASTFileField, IASTWithGenericParams
    {
        /// <summary>
        /// strAddDecl names one member to load, matched against reflected names without regard to
        /// case; null asks for everything. A named load never touches fields, constructors, the
        /// value-type constructor or nested types. It also never sets FullyLoaded, so it can bring
        /// in a single member before the full load has run.
        /// </summary>
        private void FullLoadRef(string strAddDecl)
        {
            //if AddDecl != null load only add decl
            if (strAddDecl == null && FullyLoaded)
                return;

            // Declarations not marked Imported have no reflected type behind them, so there is
            // nothing to read and the method returns at once.
            if (!Imported)
                return;

            Type t = (Type)ImportType;
            // The location of the type's assembly is published on the compile unit while the
            // members are being loaded, and the last line of the method sets it back to an empty
            // string.
            if (t != null)
                CompileUnit.m_assCodeBase = t.Assembly.Location;

            #region ...ArrDimsAttribute...
            // FullyLoaded is set before any member is read, so a nested or recursive request for
            // the same class returns at the first check instead of loading twice. A call that only
            // loads one named member leaves it unset, so the full load still runs later.
            if (strAddDecl == null)
                FullyLoaded = true;
            // Overload lookups cached on this class are dropped before any member is loaded,
            // because the member set is about to change.
            this.OverloadedCache.Clear();
            
            // An ArrDims attribute on the type makes the class an array. Dimensions gets the
            // number of listed sizes, and DimensionsValues gets one primitive expression per size,
            // in attribute order. For Dims {3, 4}, Dimensions is 2 and the values are 3 then 4.
            object arrAttr = CompileUnit.GetCustomAttribute(typeof(ArrDimsAttribute), m_oImportType);
            if (arrAttr != null)
            {
                ArrDimsAttribute dimAttr = (ArrDimsAttribute)arrAttr;
                int[] arrDims = dimAttr.Dims;

                Dimensions = arrDims.Length;
                // A new collection replaces any earlier dimension values, so a second full load
                // does not append to them.
                DimensionsValues = new CASTExpressionCollection();
                foreach (int dimval in arrDims)
                {
                    DimensionsValues.Add(new CASTPrimitiveExpr(dimval));
                }
            }

            // Group size and group offset come from separate attributes. When either attribute is
            // absent, m_iElemSize or m_iGroupOffset keeps whatever value it already held.
            arrAttr = CompileUnit.GetCustomAttribute(typeof(ClaGroupSizeAttribute), m_oImportType);
            if (arrAttr != null)
            {
                ClaGroupSizeAttribute groupSizeAttr = (ClaGroupSizeAttribute)arrAttr;
                m_iElemSize = groupSizeAttr.Size;
            }

            arrAttr = CompileUnit.GetCustomAttribute(typeof(ClaGroupOffsetAttribute), m_oImportType);
            if (arrAttr != null)
            {
                ClaGroupOffsetAttribute groupOffsAttr = (ClaGroupOffsetAttribute)arrAttr;
                m_iGroupOffset = groupOffsAttr.Offset;
            }
            #endregion
            
            Type polType = (Type)m_oImportType;

            #region ...for extensions...

            // The NameUp form of the namespace identifier is the key under which this type's
            // extension methods are filed in CompileUnit.Extensions in the method pass.
            string strNS = CLexAnalyzer.GetID(polType.Namespace).NameUp;
            #endregion

            // Accessor methods of loaded events and properties are stored here as keys with a
            // dummy value. The method pass rejects any MethodInfo found here on a full load, so an
            // accessor does not also turn up as an ordinary procedure.
            Hashtable deltaParent = new Hashtable();

            // memebers holds the methods to turn into procedures. It is either the full reflected
            // array or, in filtered command-line mode, an ArrayList of the methods that passed the
            // filter.
            ICollection memebers = null;
            ConstructorInfo[] constructors = null;
            ICollection properties = null;
            ICollection events = null;
            FieldInfo[] fields = null;

            // members holds the type's default members, the ones named by DefaultMemberAttribute.
            // They are used to recognise indexers and get/set methods that belong to them. If
            // reflection throws, an empty array is used instead.
            MemberInfo[] members = null;
            try
            {
                members = polType.GetDefaultMembers();
            }
            catch
            {
                members = new MemberInfo[0];
            }

            // The cache tables are static and shared by every class declaration, so both the
            // lookup and the filling happen under one lock on the CASTClassDecl type object.
            lock (typeof(CASTClassDecl))
            {
                // A cache hit reuses every list saved on an earlier full load of the same Type,
                // including the two conversion-operator lists.
                if (m_htCachedMethods.Contains(polType))
                {
                    memebers = (ICollection)m_htCachedMethods[polType];
                    constructors = (ConstructorInfo[])m_htCachedConstrs[polType];
                    properties = (ICollection)m_htCachedProps[polType];
                    events = (ICollection)m_htCachedEvents[polType];
                    fields = (FieldInfo[])m_htCachedFields[polType];

                    // Index 0 is the from-cast list and index 1 the to-cast list, the same order
                    // in which they are stored when the cache entry is written.
                    ArrayList[] arrs = (ArrayList[])m_htCachedOpers[polType];
                    m_arrFromCast = arrs[0];
                    m_arrToCast = arrs[1];
                }
                else
                {
                    // DeclaredOnly together with both Instance and Static and both Public and
                    // NonPublic reads this type's own members of any visibility; inherited members
                    // are not returned.
                    MethodInfo[] methods = polType.GetMethods(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    constructors = polType.GetConstructors(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    fields = polType.GetFields(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

                    // The condition reduces to not command-line mode, or ASP. In that case the raw
                    // reflected arrays are used unfiltered. Otherwise each method is checked, and
                    // properties and events are rebuilt from the accessors that survive the check.
                    if (!CompileUnit.CommandLineMode || (CompileUnit.CommandLineMode && CompileUnit.ASP))
                    {
                        properties = polType.GetProperties(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        events = polType.GetEvents(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        memebers = methods;
                    }
                    else
                    {
                        // properties becomes a Hashtable keyed by PropertyInfo, so a property
                        // reached through both its getter and its setter is stored only once. The
                        // property pass later walks its Values.
                        memebers = new ArrayList();
                        properties = new Hashtable();
                        events = new ArrayList();

                        foreach (MethodInfo mbr in methods)
                        {
                            // For a special-name method, the text after the first underscore is
                            // the property or event name: get_Color gives Color and add_Click
                            // gives Click. With no underscore, IndexOf returns -1 and the whole
                            // name is kept.
                            string strName = mbr.Name;
                            if (mbr.IsSpecialName == true)
                            {
                                strName = mbr.Name.Substring(mbr.Name.IndexOf('_') + 1);
                            }
                            // bPropFound is set when a get- or set-prefixed method names a default
                            // member. Such a method is then kept even if the lexem check would
                            // reject it.
                            bool bPropFound = false;

                            //Properties that have the same name as methods
                            if (mbr.Name.StartsWith(CIDInfo.m_strGET, StringComparison.CurrentCultureIgnoreCase) || mbr.Name.StartsWith(CIDInfo.m_strSET, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The loop compares the name with every default member and does
                                // not stop at the first match.
                                foreach (MemberInfo mbrInfo in members)
                                {
                                    if (mbrInfo.Name.Equals(strName, StringComparison.CurrentCultureIgnoreCase))
                                        bPropFound = true;
                                }
                            }

                            //get only members that are visible from the cache
                            if (strAddDecl != null && strName.Equals(strAddDecl, StringComparison.CurrentCultureIgnoreCase) || strAddDecl == null &&
                                (mbr.IsAbstract || IsOper(mbr) || CompileUnit.IsLexemAllowed(strName, polType) || bPropFound))
                            {
                                ((ArrayList)memebers).Add(mbr);
                                // The property is looked up by name, return type and index
                                // parameter types, which picks the one that belongs to this
                                // getter. For get_Item(int) returning string, the lookup is Item
                                // with type string and index types [int].
                                if (mbr.Name.StartsWith(CIDInfo.m_strGET, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    //We need to do check, because (for example) Color class has both Color property and Color method so GetProperties() returns null
                                    ParameterInfo[] indxParams = mbr.GetParameters();
                                    Type[] indxTypes = new Type[indxParams.Length];
                                    for (int i = 0; i < indxParams.Length; i++)
                                    {
                                        indxTypes[i] = indxParams[i].ParameterType;
                                    }
                                    object gProp = polType.GetProperty(strName, BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                                        null, mbr.ReturnType, indxTypes, null);
                                    if (gProp != null)
                                        ((Hashtable)properties)[gProp] = gProp;
                                }

                                if (mbr.Name.StartsWith(CIDInfo.m_strSET, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    //We need to do check, because (for example) Color class has both Color property and Color method so GetProperties() returns null
                                    ParameterInfo[] indxParams = mbr.GetParameters();
                                    // A setter's last parameter is the assigned value, so its type
                                    // is the property type and the parameters before it are the
                                    // index types. For set_Item(int, string), the property type is
                                    // string and the index types are [int].
                                    Type[] indxTypes = new Type[indxParams.Length - 1];
                                    for (int i = 0; i < indxParams.Length - 1; i++)
                                    {
                                        indxTypes[i] = indxParams[i].ParameterType;
                                    }
                                    object sProp = polType.GetProperty(strName, BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                                        null, indxParams[indxParams.Length - 1].ParameterType, indxTypes, null);
                                    if (sProp != null)
                                        ((Hashtable)properties)[sProp] = sProp;
                                }

                                // Each kept add_ method contributes one event, looked up by the
                                // name after the prefix; remove_ methods are not used to find
                                // events.
                                if (mbr.Name.StartsWith("add_", StringComparison.CurrentCultureIgnoreCase))
                                    ((ArrayList)events).Add(polType.GetEvent(strName, BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
                            }

                            // Operator methods are registered with AddOperator on every pass of
                            // this loop, whether or not they passed the visibility filter above.
                            if (mbr.IsSpecialName == true && mbr.Name.StartsWith("op_", System.StringComparison.CurrentCultureIgnoreCase) == true)
                                AddOperator(mbr);
                        }
                    }

                    // Only a full load caches its lists, as they were filtered for the mode; lists
                    // filtered for one name would hide the other members from later full loads.
                    // Later calls for the same type reuse them unchanged.
                    if (strAddDecl == null)
                    {
                        m_htCachedMethods[polType] = memebers;
                        m_htCachedConstrs[polType] = constructors;
                        m_htCachedProps[polType] = properties;
                        m_htCachedEvents[polType] = events;
                        m_htCachedFields[polType] = fields;
                        m_htCachedOpers[polType] = new ArrayList[2] { m_arrFromCast, m_arrToCast };
                    }
                }
            }

            #region ...AttributeUsageAttribute...
            // When the type carries AttributeUsage, its AllowMultiple, Inherited and ValidOn
            // settings are copied onto this declaration.
            AttributeUsageAttribute attr = CompileUnit.GetCustomAttribute(typeof(System.AttributeUsageAttribute), polType)
                as AttributeUsageAttribute;
            if (attr != null)
            {
                this.AllowMultiple = attr.AllowMultiple;
                this.Inherited = attr.Inherited;
                this.m_eAttrValidOn = attr.ValidOn;
            }
            #endregion

            #region ...variables...and extensions
            // Fields are loaded only on a full load.
            if (strAddDecl == null)
            {
                // Each field has its own try/catch, so a field whose type fails to load does not
                // stop the rest. A FileLoadException is reported as an info diagnostic naming the
                // field and the type; any other exception drops that field silently. The event,
                // property, method and constructor loops handle errors in the same way.
                for (int mbri = 0; mbri < fields.Length; mbri++)
                {
                    MemberInfo mbr = fields[mbri];

                    try
                    {
                        FieldInfo field = mbr as FieldInfo;
                        if (field != null)
                        {
                            object cAttr = CompileUnit.GetCustomAttribute(typeof(ClaTypeAttribute), field);

                            // A ClaType attribute replaces the CLR field type with a generated
                            // language type; without it, the field's own .NET type is wrapped.
                            CASTType varType = (cAttr != null) ? CASTType.GenType(((ClaTypeAttribute)cAttr).ClaType) : new CASTType(field.FieldType);
                            // The field's type is given read-write access, while its visibility
                            // comes from the field's own access flags a few lines below.
                            varType.Access = ERWAccess.READWRITE;
                            varType.ResolvedParent = this;

                            CASTVariableDecl varDecl = new CASTVariableDecl(varType);
                            varDecl.Imported = true;
                            varDecl.OriginalName = field.Name;
                            varDecl.ResolvedParent = this;
                            varDecl.OwnerClass = this;
                            varDecl.SetAccessModifier(field.IsAssembly, field.IsFamilyAndAssembly, field.IsFamily, field.IsFamilyOrAssembly, 
                                field.IsPrivate, field.IsPublic);
                            varDecl.IsStatic = field.IsStatic;

                            varDecl.SetObsolete(field, CompileUnit);

                            // A Picture attribute sets the display picture on the variable's type.
                            cAttr = CompileUnit.GetCustomAttribute(typeof(PictureAttribute), field);
                            if (cAttr != null)
                            {
                                PictureAttribute picAttr = (PictureAttribute)cAttr;
                                varDecl.Type.Picture = picAttr.Picture;
                            }

                            // ClaGroupOffset gives the field's offset inside its group. ClaOffset
                            // gives its file offset, and any field that carries one sets
                            // OffsetLoaded on the whole class.
                            cAttr = CompileUnit.GetCustomAttribute(typeof(ClaGroupOffsetAttribute), field);
                            if (cAttr != null)
                            {
                                ClaGroupOffsetAttribute goAttr = (ClaGroupOffsetAttribute)cAttr;
                                varDecl.SetGroupOffset(goAttr.Offset);
                            }

                            m_iChildItems = 1;
                            cAttr = CompileUnit.GetCustomAttribute(typeof(ClaOffsetAttribute), field);
                            if (cAttr != null)
                            {
                                varDecl.SetFileOffset(((ClaOffsetAttribute)cAttr).Offset);
                                this.OffsetLoaded = true;
                            }

                            // A Name attribute on a field sets ExtName on the class itself, not on
                            // the field. Methods do the same further down, so the last field or
                            // method read with that attribute decides the value.
                            cAttr = CompileUnit.GetCustomAttribute(typeof(Clarion.NameAttribute), field);
                            if (cAttr != null)
                            {
                                Clarion.NameAttribute nAttr = (Clarion.NameAttribute)cAttr;
                                this.ExtName = nAttr.NAME;
                            }

                            // With no FieldValueType attribute, a field counts as a reference
                            // exactly when its CLR type is not a value type. For an array field,
                            // the attribute sets both flags: ValueType clears both, ArrayReference
                            // sets only the array flag, ElementReference sets only the element
                            // flag, and any other kind sets both. A non-array field changes only
                            // when the kind is Reference.
                            cAttr = CompileUnit.GetCustomAttribute(typeof(FieldValueTypeAttribute), field);
                            if (cAttr == null)
                            {
                                //for 4GL style
                                varDecl.Type.IsReference = !field.FieldType.IsValueType;
                            }
                            else if (varDecl.Type.Dimensions > 0)
                            {
                                if (((FieldValueTypeAttribute)cAttr).FieldType == EFieldValueType.ValueType)
                                {
                                    varDecl.Type.IsReference = false;
                                    varDecl.Type.IsArrayReference = false;
                                }
                                else if (((FieldValueTypeAttribute)cAttr).FieldType == EFieldValueType.ArrayReference)
                                {
                                    varDecl.Type.IsReference = false;
                                    varDecl.Type.IsArrayReference = true;
                                }
                                else if (((FieldValueTypeAttribute)cAttr).FieldType == EFieldValueType.ElementReference)
                                {
                                    varDecl.Type.IsReference = true;
                                    varDecl.Type.IsArrayReference = false;
                                }
                                else
                                {
                                    varDecl.Type.IsReference = true;
                                    varDecl.Type.IsArrayReference = true;
                                }
                            }
                            else if (((FieldValueTypeAttribute)cAttr).FieldType == EFieldValueType.Reference)
                            {
                                //C7
                                varDecl.Type.IsReference = true;
                            }

                            // Pointer-typed fields are left out of Declarations. The collection is
                            // created on its first use, here and at every later add.
                            if (!varDecl.Type.IsPointer())
                            {
                                if (!DeclarationsExists)
                                    Declarations = new CASTDeclarationCollection();

                                Declarations.Add(varDecl);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        if (exc is System.IO.FileLoadException)
                        {
                            System.IO.FileLoadException fle = (System.IO.FileLoadException)exc;
                            Clarion.CWarning.Report(ErrorCode.INFO_INVALID32_FILE, Pos, mbr.Name, polType.FullName, fle.Message);
                        }
                    }
                }
            }

            //Events are before functions as they need to know hashtable of functions
            foreach (MemberInfo mbr in events)
            {
                try
                {
                    EventInfo evInfo = mbr as EventInfo;
                    // On a named load, only the event whose name matches passes. On a full load,
                    // every event passes outside command-line mode; inside it, only events whose
                    // names the compile unit allows pass.
                    if ((strAddDecl != null && evInfo != null && evInfo.Name.Equals(strAddDecl, StringComparison.CurrentCultureIgnoreCase)) || (strAddDecl == null && (!CompileUnit.CommandLineMode || CompileUnit.IsLexemAllowed(evInfo.Name, polType))))
                    {
                        // GetAddMethod and GetRemoveMethod without arguments return public
                        // accessors only, so a non-public accessor comes back null.
                        MethodInfo addMethod = evInfo.GetAddMethod();
                        MethodInfo removeMethod = evInfo.GetRemoveMethod();

                        // Whichever public accessors exist are put into deltaParent even when the
                        // event itself is not declared, so the method pass still skips them.
                        if (addMethod != null)
                            deltaParent.Add(addMethod, 0);

                        if (removeMethod != null)
                            deltaParent.Add(removeMethod, 0);

                        // An event is declared only when both accessors are public. Its visibility
                        // and static flag are taken from the add accessor.
                        if (addMethod != null && removeMethod != null)
                        {
                            CASTEventDecl evDecl = new CASTEventDecl(evInfo.Name);
                            evDecl.Imported = true;
                            evDecl.Type = new CASTType(evInfo.EventHandlerType);
                            evDecl.Type.Access = ERWAccess.READWRITE;
                            evDecl.Type.ResolvedParent = this;
                            evDecl.ResolvedParent = this;
                            evDecl.OwnerClass = this;
                            evDecl.SetAccessModifier(addMethod.IsAssembly, addMethod.IsFamilyAndAssembly, addMethod.IsFamily, addMethod.IsFamilyOrAssembly,
                                addMethod.IsPrivate, addMethod.IsPublic);
                            evDecl.IsStatic = addMethod.IsStatic;

                            evDecl.SetObsolete(evInfo, CompileUnit);

                            if (!evDecl.Type.IsPointer())
                            {
                                if (!DeclarationsExists)
                                    Declarations = new CASTDeclarationCollection();

                                Declarations.Add(evDecl);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    if (exc is System.IO.FileLoadException)
                    {
                        System.IO.FileLoadException fle = (System.IO.FileLoadException)exc;
                        Clarion.CWarning.Report(ErrorCode.INFO_INVALID32_FILE, Pos, mbr.Name, polType.FullName, fle.Message);
                    }
                }
            }

            // properties is a Hashtable in the filtered command-line branch and a PropertyInfo
            // array otherwise; for the Hashtable, its Values are walked.
            foreach (MemberInfo mbr in (properties is Hashtable ? ((Hashtable)properties).Values : properties))
            {
                try
                {
                    // Only properties declared on this type are taken. Names containing a dot,
                    // which explicit interface implementations carry, are skipped.
                    PropertyInfo ppInfo = mbr as PropertyInfo;
                    //for indexer it is DefaultMemberAttribute because it is set up thru that attribute (see the compiler)
                    if (ppInfo != null && ppInfo.DeclaringType == ppInfo.ReflectedType && ppInfo.Name.IndexOf('.') < 0)
                    {
                        // bMatch marks a property that is one of the type's default members, which
                        // is how an indexer is told apart further down. It is worked out before
                        // GetBaseProperty may replace ppInfo.
                        bool bMatch = false;
                        foreach (MemberInfo defmbr in members)
                        {
                            if (defmbr.Equals(ppInfo))
                                bMatch = true;
                        }

                        bool bDerived = false;

                        // From here on, the accessors, name, type and index parameters all come
                        // from the property that GetBaseProperty returns. The bDerived it reports
                        // ends up in ppDecl.Derived.
                        ppInfo = GetBaseProperty(ppInfo, out bDerived);

                        // Passing true also returns non-public accessors, so their visibility can
                        // be checked below.
                        MethodInfo gMethod = ppInfo.GetGetMethod(true);
                        MethodInfo sMethod = ppInfo.GetSetMethod(true);

                        // On a full load, a property is kept if command-line filtering is off, if
                        // its name is an allowed lexem, if it is a default member, or if either
                        // accessor is abstract.
                        if ((strAddDecl != null && ppInfo.Name.Equals(strAddDecl, StringComparison.CurrentCultureIgnoreCase)) || (strAddDecl == null && (!CompileUnit.CommandLineMode || CompileUnit.IsLexemAllowed(ppInfo.Name, polType) ||
                            bMatch || ((gMethod != null && gMethod.IsAbstract) || (sMethod != null && sMethod.IsAbstract)))))
                        {
                            ERWAccess accReadWrite = ERWAccess.NOACCESS;

                            bool bGottenRead = ppInfo.CanRead;
                            bool bGottenWrite = ppInfo.CanWrite;

                            // Both accessors go into deltaParent before any visibility check, so
                            // even a property that ends up undeclared hides its get and set
                            // methods from the method pass.
                            if (gMethod != null)
                                deltaParent.Add(gMethod, 0);

                            if (sMethod != null)
                                deltaParent.Add(sMethod, 0);

                            // A private, private-protected (FamilyAndAssembly) or internal
                            // accessor counts as missing. bPublic falls to false if any remaining
                            // accessor is not public, and bStatic takes the flag of the last
                            // accessor checked.
                            bool bPublic = true;
                            bool bStatic = false;
                            if (bGottenRead == true && gMethod != null)
                            {
                                if (gMethod.IsPrivate == true || gMethod.IsFamilyAndAssembly == true || gMethod.IsAssembly == true)
                                {
                                    bGottenRead = false;
                                }
                                else
                                {
                                    bStatic = gMethod.IsStatic;
                                    if (gMethod.IsPublic == false)
                                        bPublic = false;
                                }
                            }


                            if (bGottenWrite == true && sMethod != null)
                            {
                                if (sMethod.IsPrivate == true || sMethod.IsFamilyAndAssembly == true || sMethod.IsAssembly == true)
                                {
                                    bGottenWrite = false;
                                }
                                else
                                {
                                    bStatic = sMethod.IsStatic;
                                    if (sMethod.IsPublic == false)
                                        bPublic = false;
                                }
                            }


                            // When both accessors remain, the property counts as public if either
                            // one is. For a public getter and a protected setter, the setter check
                            // first clears bPublic, and this line sets it back to true.
                            if ((bGottenRead == true) && (bGottenWrite == true))
                            {
                                bPublic = gMethod.IsPublic || sMethod.IsPublic;
                            }


                            // For a public getter with a private setter, bGottenWrite is false and
                            // the access is READONLY. When neither accessor remains, the access
                            // stays NOACCESS and no declaration is made.
                            if (bGottenRead == true && bGottenWrite == true)
                                accReadWrite = ERWAccess.READWRITE;
                            else if (bGottenRead == true)
                                accReadWrite = ERWAccess.READONLY;
                            else if (bGottenWrite == true)
                                accReadWrite = ERWAccess.WRITEONLY;

                            if (bGottenRead == true || bGottenWrite == true)
                            {
                                ParameterInfo[] indxParams = ppInfo.GetIndexParameters();
                                bool bIndexer = false;
                                CASTPropertyDecl ppDecl = null;

                                //for Attributes we do something special - we load indexer but that is only .NETism so we equate it as a property...
                                //so we trick the compiler man

                                string strIndx = CASTClassDecl.m_strINDEXER;

                                //hack for FILE.SYSPROP so we can get for indexer narsty FILE.SYSPROP(STRING Name)
                                if (polType.FullName.Equals(CASTType.m_strTYPE_FILE, StringComparison.CurrentCultureIgnoreCase) || polType.FullName.Equals(CASTType.m_strTYPE_BLOB, StringComparison.CurrentCultureIgnoreCase) ||
                                    polType.FullName.Equals(CASTType.m_strTYPE_VIEW, StringComparison.CurrentCultureIgnoreCase) || polType.FullName.Equals(CASTType.m_strTYPE_KEY, StringComparison.CurrentCultureIgnoreCase) ||
                                    polType.Namespace.StartsWith("clarion.controls", StringComparison.CurrentCultureIgnoreCase))
                                    strIndx = CASTClassDecl.m_strSYSPROP;

                                // Only a default member with index parameters becomes an indexer.
                                // It is named m_strINDEXER, or m_strSYSPROP for the file, blob,
                                // view and key runtime types and for anything in the
                                // clarion.controls namespace. Any other property, even one with
                                // index parameters, becomes a plain property. When the constructor
                                // sets bIndexer, the result is not added to Declarations.
                                if (bMatch == true && indxParams.Length > 0)
                                    ppDecl = new CASTIndexerDecl(this, strIndx, ppInfo.PropertyType, indxParams, ref bIndexer);
                                else
                                    ppDecl = new CASTPropertyDecl(this, ppInfo.Name, ppInfo.PropertyType, indxParams, ref bIndexer);
                                ppDecl.Imported = true;
                                ppDecl.IsStatic = bStatic;
                                ppDecl.Virtual = ((gMethod != null && gMethod.IsVirtual) || (sMethod != null && sMethod.IsVirtual));
                                ppDecl.Derived = bDerived;
                                ppDecl.Final = ((gMethod != null && gMethod.IsFinal) || (sMethod != null && sMethod.IsFinal));
                                ppDecl.IsAbstract = ((gMethod != null && gMethod.IsAbstract) || (sMethod != null && sMethod.IsAbstract));
                                // Interface members are abstract in CLR metadata but are not
                                // flagged abstract here; methods get the same treatment below.
                                if (polType.IsInterface)
                                    ppDecl.IsAbstract = false;

                                // The declaration's own access is only public or protected, from
                                // bPublic. Each accessor's exact visibility is recorded
                                // separately, with true for the setter and false for the getter.
                                ppDecl.SetAccessModifier(false, false, !bPublic, false, false, bPublic);
                                if (sMethod != null)
                                    ppDecl.SetPropAccessModifier(sMethod.IsAssembly, sMethod.IsFamilyAndAssembly, sMethod.IsFamily,
                                        sMethod.IsFamilyOrAssembly, sMethod.IsPrivate, sMethod.IsPublic, true);

                                if (gMethod != null)
                                    ppDecl.SetPropAccessModifier(gMethod.IsAssembly, gMethod.IsFamilyAndAssembly, gMethod.IsFamily,
                                        gMethod.IsFamilyOrAssembly, gMethod.IsPrivate, gMethod.IsPublic, false);

                                ppDecl.ReturnType.Access = accReadWrite;

                                ppDecl.ResolvedParent = this;
                                ppDecl.OwnerClass = this;


                                ppDecl.SetObsolete(ppInfo, CompileUnit);

                                object cAttr = CompileUnit.GetCustomAttribute(typeof(ClaAttributeAttribute), ppInfo);
                                if (cAttr != null)
                                {
                                    ppDecl.IsAttribute = true;
                                }

                                // SetOnly and GetOnly follow the visibility checks above, so a
                                // property with an internal setter is marked GetOnly.
                                if (bGottenRead == false)
                                    ppDecl.SetOnly = true;

                                if (bGottenWrite == false)
                                    ppDecl.GetOnly = true;

                                if (bIndexer == false)
                                {
                                    if (!DeclarationsExists)
                                        Declarations = new CASTDeclarationCollection();
                                    Declarations.Add(ppDecl);
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    if (exc is System.IO.FileLoadException)
                    {
                        System.IO.FileLoadException fle = (System.IO.FileLoadException)exc;
                        Clarion.CWarning.Report(ErrorCode.INFO_INVALID32_FILE, Pos, mbr.Name, polType.FullName, fle.Message);
                    }
                }
            }
            #endregion

            #region ...methods...
            // Group declarations take no methods from the reflected type. Their fields, events,
            // properties and constructors are still loaded.
            if (!(this is CASTGroupDecl))
            {
                foreach (MemberInfo mbr in memebers)
                {
                    try
                    {
                        MethodInfo mInfo = mbr as MethodInfo;
                        // Methods tagged InternalProc are skipped before any other check, on named
                        // loads as well.
                        if (CompileUnit.GetCustomAttribute(typeof(Clarion.InternalProcAttribute), mInfo) != null)
                            continue;

                        // Operators are registered here whether or not they pass the filter below.
                        if (mInfo != null && mInfo.IsSpecialName == true && mInfo.Name.StartsWith("op_", System.StringComparison.CurrentCultureIgnoreCase) == true)
                            AddOperator(mInfo);


                        if (mInfo != null)
                        {
                            // Because && binds tighter than ||, a named load accepts any method
                            // with that name directly. The deltaParent, declaring-type and
                            // dotted-name checks apply only on a full load, where the method must
                            // also be abstract, an operator, outside command-line mode, or an
                            // allowed lexem.
                            if ((strAddDecl != null && mInfo.Name.Equals(strAddDecl, StringComparison.CurrentCultureIgnoreCase)) || (strAddDecl == null && (mInfo.IsAbstract || IsOper(mInfo) || !CompileUnit.CommandLineMode || CompileUnit.IsLexemAllowed(mInfo.Name, polType))) &&
                                deltaParent.Contains(mInfo) == false && mInfo.DeclaringType == mInfo.ReflectedType && mInfo.Name.IndexOf('.') < 0)
                            {
                                bool bIsOverride = false;
                                // The extension check is made before the declaration is built, so
                                // that a kept extension method can also be filed under the
                                // namespace key.
                                bool bIsExtension = CompileUnit.IsExtension(mInfo);

                                CASTProcedureDecl procDecl = null;
                                if (mInfo.IsGenericMethod)
                                    procDecl = new CASTProcedureDecl(this, mInfo, ref bIsOverride);
                                else
                                    procDecl = new CASTProcedureDecl(this, mInfo.Name, mInfo.ReturnType, mInfo.GetParameters(), ref bIsOverride);
                                procDecl.Virtual = mInfo.IsVirtual;
                                procDecl.Final = mInfo.IsFinal;
                                procDecl.Imported = true;
                                procDecl.IsStatic = mInfo.IsStatic;
                                procDecl.ResolvedParent = this;
                                procDecl.OwnerClass = this;
                                procDecl.IsAbstract = mInfo.IsAbstract;
                                procDecl.IsOperator = IsOper(mInfo);
                                if (polType.IsInterface)
                                    procDecl.IsAbstract = false;
                                procDecl.ReflectMethod = mInfo;
                                // GlobalProc is set by a ClaProc attribute, and ProcAttr is true
                                // when no NonProc attribute is present. NotSupported marks
                                // C7-tagged methods when the compile unit is not a C7 file.
                                procDecl.GlobalProc = (!(CompileUnit.GetCustomAttribute(typeof(Clarion.ClaProcAttribute), mInfo) == null));
                                procDecl.ProcAttr = (CompileUnit.GetCustomAttribute(typeof(Clarion.NonProcAttribute), mInfo) == null);
                                procDecl.NotSupported = (CompileUnit.GetCustomAttribute(typeof(Clarion.C7Attribute), mInfo) != null) && (CompileUnit.C7File == false);

                                procDecl.SetObsolete(mInfo, CompileUnit);

                                object strAttr = CompileUnit.GetCustomAttribute(typeof(Clarion.NameAttribute), mInfo);
                                if (strAttr != null)
                                {
                                    Clarion.NameAttribute nAttr = (Clarion.NameAttribute)strAttr;
                                    this.ExtName = nAttr.NAME;
                                }

                                procDecl.SetAccessModifier(mInfo.IsAssembly, mInfo.IsFamilyAndAssembly, mInfo.IsFamily, mInfo.IsFamilyOrAssembly,
                                    mInfo.IsPrivate, mInfo.IsPublic);

                                // The procedure constructor sets bIsOverride. A method flagged
                                // that way is neither added to Declarations nor filed as an
                                // extension.
                                if (bIsOverride == false)
                                {
                                    if (!DeclarationsExists)
                                        Declarations = new CASTDeclarationCollection();

                                    Declarations.Add(procDecl);

                                    // Extension methods are collected per namespace in
                                    // CompileUnit.Extensions, and the collection for strNS is
                                    // created on first use. Every type in the same namespace adds
                                    // to that one collection.
                                    if (bIsExtension == true)
                                    {
                                        Hashtable extTable = CompileUnit.Extensions;
                                        CASTExtensionCollection extColl;
                                        if (extTable.Contains(strNS))
                                        {
                                            extColl = (CASTExtensionCollection)extTable[strNS];
                                        }
                                        else
                                        {
                                            extColl = new CASTExtensionCollection();
                                            extTable[strNS] = extColl;
                                        }

                                        extColl.Add(procDecl);
                                    }
                                }
                            }
                        }
                    }

                    catch (Exception exc)
                    {
                        if (exc is System.IO.FileLoadException)
                        {
                            System.IO.FileLoadException fle = (System.IO.FileLoadException)exc;
                            Clarion.CWarning.Report(ErrorCode.INFO_INVALID32_FILE, Pos, mbr.Name, polType.FullName, fle.Message);
                        }
                    }
                }
            }

            // Constructors are loaded only on a full load.
            if (strAddDecl == null)
            {
                foreach (MemberInfo mbr in constructors)
                {
                    try
                    {
                        ConstructorInfo mInfo = mbr as ConstructorInfo;
                        // Static and inherited constructors are skipped. Each remaining
                        // constructor becomes a procedure named m_strCTOR with a null return type.
                        if (mInfo != null && mInfo.DeclaringType == mInfo.ReflectedType && mInfo.IsStatic == false)
                        {
                            bool bIsOverride = false;
                            CASTProcedureDecl procDecl = new CASTProcedureDecl(this, CASTClassDecl.m_strCTOR, null, mInfo.GetParameters(), ref bIsOverride);
                            procDecl.Virtual = mInfo.IsVirtual;
                            procDecl.Final = mInfo.IsFinal;
                            procDecl.Imported = true;
                            procDecl.IsStatic = mInfo.IsStatic;

                            procDecl.ResolvedParent = this;
                            procDecl.OwnerClass = this;

                            procDecl.SetAccessModifier(mInfo.IsAssembly, mInfo.IsFamilyAndAssembly, mInfo.IsFamily, mInfo.IsFamilyOrAssembly,
                                mInfo.IsPrivate, mInfo.IsPublic);
                            procDecl.SetObsolete(mInfo, CompileUnit);

                            //skip if it is default constructor with no parameters that value type classed will automatically implement
                            if (mInfo.GetParameters().Length > 0 || IsValueType == false)
                            {
                                if (!DeclarationsExists)
                                    Declarations = new CASTDeclarationCollection();

                                Declarations.Add(procDecl);
                            }

                        }
                    }
                    catch (Exception exc)
                    {
                        if (exc is System.IO.FileLoadException)
                        {
                            System.IO.FileLoadException fle = (System.IO.FileLoadException)exc;
                            Clarion.CWarning.Report(ErrorCode.INFO_INVALID32_FILE, Pos, mbr.Name, polType.FullName, fle.Message);
                        }
                    }
                }
            }

            // On a full load, every value type gets one public m_strCTOR declaration with no
            // parameters. It is built without a reflected method and takes the place of the
            // parameterless constructors filtered out above.
            if (IsValueType && strAddDecl == null)
            {
                //Value types constructor
                CASTProcedureDecl procVStruct = new CASTProcedureDecl(CASTClassDecl.m_strCTOR);
                procVStruct.ResolvedParent = this;
                procVStruct.AccessModifier = EAccessModifier.PUBLIC;

                if (!DeclarationsExists)
                    Declarations = new CASTDeclarationCollection();

                Declarations.Add(procVStruct);
            }

            #endregion

            try
            {
                #region ...inner classes...
                // Nested types, public and non-public, are fetched even on a named load, but they
                // are processed only on a full one.
                System.Type[] types = polType.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public);
                if (strAddDecl == null)
                {
                    foreach (Type type in types)
                    {
                        // Each nested type is preloaded, attached to this class with its nested
                        // visibility, and added to Declarations before LoadFrom fills it in.
                        // Because one try wraps the whole loop, a failure on any nested type ends
                        // the loop and drops the nested types after it.
                        CASTDeclaration declClass = Preload(type, CompileUnit);

                        declClass.ResolvedParent = this;
                        declClass.OwnerClass = this;

                        declClass.OriginalName = type.Name;

                        declClass.SetAccessModifier(type.IsNestedAssembly, type.IsNestedFamANDAssem, type.IsNestedFamily,
                            type.IsNestedFamORAssem, (type.IsNotPublic || type.IsNestedPrivate), type.IsPublic || type.IsNestedPublic);

                        if (!DeclarationsExists)
                            Declarations = new CASTDeclarationCollection();

                        Declarations.Add(declClass);
                        declClass.LoadFrom(type, this);
                    }
                }

                #endregion
            }
            catch (Exception)
            {
                //Counldn't load Nested types, AmbiguousMatchException etc.
            }


            // The assembly location published at the start is cleared once loading has finished.
            CompileUnit.m_assCodeBase = "";
        }

    }
}
