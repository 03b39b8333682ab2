/*
 * Models a Clarion FILE declaration in the syntax tree, building on the group declaration it
 * derives from. ProcessAttributes turns the FILE attributes into flags and into driver, name and
 * owner strings, reports repeated attributes and a missing or unknown driver, then hands over to
 * the base class. ResolveNames resets the field, key and blob counters and finds the record group.
 * It also wraps literal strings as expressions, marks the file threaded when it is nested in a
 * procedure or routine, and adds a constructor when none is declared. The IASTFile members expose
 * the resolved result to code that consumes file declarations.
 */
namespace ClarionCompiler.AST {
using System;
using System.Reflection;
using System.Collections;
using Clarion;

using RegexClarion = System.Text.RegularExpressions;

using ClarionCompilerFile;

    /*
     * CFileDecl
     * -------------------------------------------------------------------
     * Class implements FILE declaration
     */
    public class
    CASTFileDecl : CASTGroupDecl, IASTFile
    {
        //THIS
        public Hashtable            m_htFields  = new Hashtable();

        //PRIVATE
        CFileInfo                   m_oFileInfo;
        /// <summary>
        /// Raw strings taken from the DRIVER and OWNER attributes; each stays null while its
        /// attribute is absent, and a non-null value is how a repeated attribute is detected.
        /// </summary>
        string                      m_strDriverName,
                                    m_strDriverString,
                                    m_strOwner;
        /// <summary>
        /// Expression forms of the name, owner and driver string; an attribute can fill them
        /// directly, otherwise ResolveNames builds a primitive expression from the matching string.
        /// </summary>
        CASTExpression              m_oFileName,
                                    m_oOwner,
                                    m_oDriverString;
        /// <summary>
        /// Reset on each unresolved ResolveNames pass and advanced only by the Increase*Counter
        /// methods.
        /// </summary>
        int                         m_iFields,
                                    m_iKeys,
                                    m_iBlobs;
        /// <summary>
        /// Cache for GetRecord, filled by its first call that finds members.
        /// </summary>
        CASTGroupDecl               m_oRecord;

        public override
        void ProcessAttributes()
        {
            // Set when a DRIVER attribute was present but marked Incorrect, so the missing-driver
            // error is not reported on top of the error for the bad attribute.
            bool bDrvName = false;

            if( AttributesExists ) {
                foreach (CASTAttribute item in Attributes) {
                    // Reset for each attribute; only DRIVER, NAME and OWNER set it, when their
                    // string was already filled by an earlier attribute of the same kind.
                    bool bMultiple = false;
                    switch (item.AttrType) {
                    // Flag attributes only set a bit and mark themselves Processed; attributes
                    // outside this switch are left for the base class.
                    case EASTAttributeType.CREATE:
                            IsCreate = true;
                            item.Processed = true;
                        break;
        
                    case EASTAttributeType.RECLAIM:
                            IsReclaim = true;
                            item.Processed = true;
                        break;
        
                    case EASTAttributeType.ENCRYPT:
                            IsEncrypt = true;
                            item.Processed = true;
                        break;
        
                    case EASTAttributeType.OEM:
                            IsOem = true;
                            item.Processed = true;
                        break;
        
                    case EASTAttributeType.BINDABLE:
                            IsBindable = true;
                            item.Processed = true;
                        break;
        
                    case EASTAttributeType.THREAD:
                            Threaded = true;
                            item.Processed = true;
                        break;
        
                    case EASTAttributeType.DRIVER:
                            // Names are resolved against this file before the strings are read, so
                            // arguments that refer to variables can be looked up.
                            item.ResolveNames(this, OwnerClass, null);
                            if (null != m_strDriverName)
                                bMultiple = true;
                            m_strDriverName = item.GetStringFromAttribute(false, 1, 2, 0);
                            m_strDriverString = item.GetStringVarFromAttribute(ref m_oDriverString, 1,1,2);
                            item.Processed = true;
                            if (item.Incorrect)
                                bDrvName = true;
                        break;

                    case EASTAttributeType.NAME:
                            item.Processed = true;
                            item.ResolveNames(this, OwnerClass, null);
                            // m_strExtName belongs to the base declaration; a non-null value here
                            // means an earlier NAME already set it.
                            if (null != m_strExtName)
                                bMultiple = true;
                            m_strExtName = item.GetStringVarFromAttribute(ref m_oFileName);
                        break;

                    case EASTAttributeType.OWNER:
                            item.Processed = true;
                            item.ResolveNames(this, OwnerClass, null);
                            if (null != m_strOwner)
                                bMultiple = true;
                            m_strOwner = item.GetStringVarFromAttribute(ref m_oOwner);
                        break;
                    }

                    if (bMultiple)
                        CError.Report( ErrorCode.ERR_MULTIPLE_ATTRIBUTES, item.Pos, item.Name );
                }
            }

            // A FILE needs a DRIVER; with none, and no incorrect one already reported, the error
            // points at the file itself.
            if ( null == m_strDriverName && !bDrvName)
                CError.Report( ErrorCode.ERR_FILED_WITHOUT_DRIVER, Pos );

            if( CompileUnit.DrvType != null ) {
                //check the driver name (since we have the type of the driver)
                MethodInfo mi = CompileUnit.DrvType.GetMethod( "IsValidName" );
                try {
                    if( null != m_strDriverName && !((bool)mi.Invoke(
                                                    CompileUnit.DrvType,
                                                    new object[]{m_strDriverName}
                                                    ))
                    ) {
                        CError.Report( ErrorCode.ERR_NO_SUCH_OEM_DRIVER, Pos, m_strDriverName );
                    }
                }
                catch( Exception ex ) {
                    // A failed reflective call wraps the real error as InnerException, so that
                    // message is preferred when present.
                    CError.Report(ErrorCode.ERR_METAFILENOTFOUND,
                            Pos,
                            ex.InnerException == null ? ex.Message : ex.InnerException.Message
                    );
                }
            }
            else {
                    // Without a driver type loaded the name cannot be checked, so it is reported
                    // as unknown.
                    CError.Report(ErrorCode.ERR_NO_SUCH_OEM_DRIVER, Pos, m_strDriverName);
            }

            // Runs last, after this switch has marked the FILE-specific attributes Processed.
            base.ProcessAttributes();
        }

        // helper function to descriminate declaration of function from definition
        public override
        bool IsSignatureEqualTo( CASTDeclaration oDecl )
        {
            // A FILE declaration never counts as matching another declaration's signature.
            return false;
        }

        public
        bool    ForceResolve()
        {
            // Resolves with no parent or owner class; it returns at once if the file is already
            // resolved.
            ResolveNames(null, null, null);
            return true;
        }

        public override
        CASTElement
        ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // Returning early keeps the counters from being reset and the constructor from being
            // added twice.
            if (Resolved)
                return this;
            // This file is passed as oParams to the base group resolution.
            base.ResolveNames(oParent, oOwnerClass, this);

            //THIS
            {
            m_iFields = 0;
            m_iKeys   = 0;
            m_iBlobs  = 0;

            CASTGroupDecl   oRecord = null;

        //to prevent autoresolve in CASTIdentifierTypeExpr in the CASTGroup::ResolveNames()
            if (DeclarationsExists)
                foreach (CASTDeclaration decl in Declarations.Items)
                {
                    // Each member's uppercase full name is recorded with an empty value; the table
                    // is later passed to TestRecordOrRecPart when deciding whether to build
                    // FileInfo.
                    m_htFields[decl.MemberFullNameUp] = string.Empty;
                    if (decl is CASTGroupDecl) {
                        // A second group is reported at its own position, and the last group seen
                        // is the one kept as the record.
                        if (null != oRecord)
                            CError.Report( ErrorCode.ERR_FILE_ONLY_ONE_RECORD, decl.Pos );
                        oRecord = (CASTGroupDecl)decl;
                    }
                }


            {
        //to trigger autoresolve in parent
                if (null != Parent)
                    Parent.ResolveNames(this, this, oParams);
        //prepare name expression
                if (null == m_oFileName && null != m_strExtName)
                    m_oFileName = new CASTPrimitiveExpr(m_strExtName, Pos);
                if (null == m_oOwner && null != m_strOwner)
                    m_oOwner = new CASTPrimitiveExpr(m_strOwner, Pos);
                if (null == m_oDriverString && null != m_strDriverString)
                    m_oDriverString = new CASTPrimitiveExpr(m_strDriverString, Pos);

        //threaded                
                CASTElement     pParent = ParentObject;
        // Walks up the parent chain; a file declared inside a procedure or routine becomes
        // threaded even without the THREAD attribute.
        while (null != pParent && (!(pParent is CASTProcedureDefinition) && !(pParent is CASTRoutineDefinition)))
                    pParent = pParent.ParentObject;

                if(null != pParent)
                    Threaded = true;

        //FileInfo

                if(   oRecord != null
                   && oRecord.TestRecordOrRecPart( m_htFields) 
                  )
                    m_oFileInfo = new CFileInfo( this );
            }

            {
            // add constructor declaration/definition
                if(     !DeclarationsExists
                    ||  !DeclarationsExists
                    ||  !Declarations.Contains( m_strCTORup )
                  )
                {
                    // Added when no member is named m_strCTORup; the declaration and definition
                    // are linked to each other through ResolvedElement, and the definition's class
                    // resolves to this file.
                    CASTProcedureDecl   oCTORDecl = new CASTProcedureDecl( m_strCTOR );
                    oCTORDecl.AddedCtor = true;
                    if( !DeclarationsExists ) {
                        // A file with no members still gets a collection so the constructor can be
                        // added.
                        Declarations = new CASTDeclarationCollection();
                    }
                    Declarations.Add( oCTORDecl );
                
                    CASTProcedureDefinition oCTORDef = new CASTProcedureDefinition( m_strCTOR, new CASTType( Name, null ) );
                    oCTORDef.AddedTOR = true;
                    oCTORDef.Class.ResolvedElement = this;
                    oCTORDef.ResolvedElement = oCTORDecl;
                    oCTORDecl.ResolvedElement = oCTORDef;
                }
            }
            }

            return this;
        }

            //THIS
        public int IncreaseFieldsCounter()      { m_iFields++; return m_iFields - 1; }

        /// <summary>
        /// Blob and key counters pre-increment, so the first call returns 1, while the fields
        /// counter returns the value before incrementing: its first call returns 0, its second 1.
        /// </summary>
        public int IncreaseBlobsCounter()       { return ++m_iBlobs; }

        public int IncreaseKeysCounter()        { return ++m_iKeys; }

        /// <summary>
        /// Walks all members, setting ResolvedParent to this file on each group and keeping the
        /// last one; with no members it returns null and tries again on the next call, otherwise
        /// later calls return the cache.
        /// </summary>
        public CASTGroupDecl    GetRecord()
        {
            if( m_oRecord == null && DeclarationsExists) {
                foreach (CASTDeclaration decl in Declarations.Items) {
                    if( decl is CASTGroupDecl ) {
                        m_oRecord = (CASTGroupDecl)decl;
                        m_oRecord.ResolvedParent = this;
                    }
                }
            }
            return m_oRecord;
        }

        
        //PUBLIC  ///////////////////////////////////////////////////////////////////////////////////////

        public override EDeclKind Kind    { get { return EDeclKind.File;  }}
        /// <summary>
        /// Null unless ResolveNames found a record that passed TestRecordOrRecPart.
        /// </summary>
        public CFileInfo        FileInfo { get{ return m_oFileInfo; } }
        public CASTExpression   FileName{ get { return m_oFileName; } }
        public CASTExpression   Owner { get { return m_oOwner; } }
        public CASTExpression   DriverString { get { return m_oDriverString; } }

        public bool IsCreate
        {
            // Each flag property reads or sets one bit of m_iFlags; setting false clears only that
            // bit.
            get { return (m_iFlags & EState.IsCreate) != 0; }
            set
            {
                if (value) m_iFlags |= EState.IsCreate;
                else m_iFlags &= ~EState.IsCreate;
            }
        }
    
        public bool IsReclaim
        {
            // Kept in the HasOptionalParams bit of m_iFlags.
            get { return (m_iFlags & EState.HasOptionalParams) != 0; }
            set
            {
                if (value) m_iFlags |= EState.HasOptionalParams;
                else m_iFlags &= ~EState.HasOptionalParams;
            }
        }
    
        public bool IsEncrypt
        {
            get { return (m_iFlags & EState.IsEncrypt) != 0; }
            set
            {
                if (value) m_iFlags |= EState.IsEncrypt;
                else m_iFlags &= ~EState.IsEncrypt;
            }
        }
    
        public bool IsOem
        {
            get { return (m_iFlags & EState.IsOem) != 0; }
            set
            {
                if (value) m_iFlags |= EState.IsOem;
                else m_iFlags &= ~EState.IsOem;
            }
        }
    
        //IASTFile
        string IASTFile.GetLabel()  { return Name; }
        string IASTFile.GetDriverName() { return m_strDriverName; }
        string IASTFile.GetDriverString() { return m_strDriverString; }
        /// <summary>
        /// Returns ExtName, the value the NAME attribute set, not the label.
        /// </summary>
        string IASTFile.GetName()   { return ExtName; }
        string IASTFile.GetOwner()  { return m_strOwner; }
        string IASTFile.GetPre()    { return PreName; }

        IASTFileField IASTFile.GetRecord()
        {
            // As in GetRecord the last group member wins, but nothing is cached or changed here,
            // and null comes back when there is no group.
            IASTFileField   oRcd = null;
            if (DeclarationsExists)
                foreach (CASTDeclaration decl in Declarations.Items)
                {
                    if (decl is CASTGroupDecl)
                        oRcd = (IASTFileField)decl;
                }

            return oRcd;
        }

        ICollection IASTFile.GetKeys()
        {
            // Collects every member implementing IASTFileKey in declaration order; an empty list
            // when there are no members.
            ArrayList   list = new ArrayList();
            if (DeclarationsExists)
                foreach (CASTDeclaration decl in Declarations.Items)
                {
                    if (decl is IASTFileKey)
                        list.Add( decl );
                }

            return list;
        }

        ICollection IASTFile.GetBlobs()
        {
            // Same walk as GetKeys, keeping members that implement IASTFileBlob.
            ArrayList   list = new ArrayList();
            if (DeclarationsExists)
                foreach (CASTDeclaration decl in Declarations.Items)
                {
                    if (decl is ClarionCompilerFile.IASTFileBlob)
                        list.Add( decl );
                }

            return list;
        }

        bool IASTFile.IsCreate()    { return IsCreate; }

        bool IASTFile.IsReclaim()   { return IsReclaim; }

        bool IASTFile.IsEncrypt()   { return IsEncrypt; }

        bool IASTFile.IsBindable()  { return IsBindable; }

        /// <summary>
        /// Reports Threaded, set either by THREAD or by nesting inside a procedure or routine.
        /// </summary>
        bool IASTFile.IsThread()    { return Threaded; }

        bool IASTFile.IsOem()       { return IsOem; }

        ///////////////////////////////////////////////////////////////////////////////////////////////////

        public
        CASTFileDecl()    { Parent = new CASTType(EClarType.FILE); TypeOnly = false; }
    };

}
