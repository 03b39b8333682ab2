/*
 * Parser reduction actions that build declaration nodes for attributes, enums, ITEMIZE blocks,
 * labels and closing blocks. Every action shares three stacks: the element array m_arrElements
 * (count m_iElementsNum), the statement index array m_arrStatements (count m_iStatementsNum), and
 * the token stack m_arrTokensStack, read relative to m_iStackPos. Most actions find where their
 * own elements begin by comparing each element's source index with a token's index. They then move
 * the elements after that point into a parent node and cut the element count back. ITEMIZE parsing
 * is stateful through m_oPre: itemizehead resets the running value and prefix, itemizeattr may set
 * the PRE prefix, and each itemline reads and advances the running value. The block-closing
 * actions datadecl2 and decl1 search down the statement stack for the nearest container and attach
 * the elements pushed after it.
 */
using System;
using System.Collections;
using System.Text;

using Clarion;

using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
public partial class CAnalyzer : CASTElement
{       
  // action methods
  // -------------- DataAttr  ------------------
  // datadecl: 'AUTO' % dataattr[ EASTDeclAttr.AUTO ]
  public void dataattr0( )
  {
          // The attribute is either one already reduced onto the element stack or a new one whose
          // arguments are gathered from the elements after the attribute token.
          CASTAttribute attr = null;
          
          // An attribute on top of the element stack is popped so that the declaration beneath it
          // can be reached.
          if ( m_arrElements[ m_iElementsNum - 1 ] is CASTAttribute )
          {
            attr =  (CASTAttribute)m_arrElements[ m_iElementsNum - 1 ];
            m_iElementsNum--;
          }	
	  else
	  {            
            attr = CreateAttribute( -1 );
            // Scans down for the last element that starts at or before the token below the stack
            // top; every element above it becomes an argument. Example: elements [decl, e1, e2],
            // with e1 and e2 after the token, gives pos 0, both are added, and the count becomes
            // 1.
            for ( int pos = m_iElementsNum - 1; pos > -1 ; pos-- )
            {
              if ( m_arrElements[ pos ].Pos.Index <= m_arrTokensStack[m_iStackPos-1].Index )
              {
                  for ( int i = pos + 1; i < m_iElementsNum; i++ )
                  {
                      m_arrElements[ i ].InitParent = m_oName;
                      if (!attr.ArgumentsExists)
                      {
                        attr.Arguments = new CASTExpressionCollection();
                      }
                      attr.Arguments.Add( (CASTExpression)m_arrElements[ i ] );
                      m_arrElements[ i ].InitParent = attr;
                  }
                  // Cuts the element stack back so that the moved arguments are no longer on it.
                  m_iElementsNum = pos + 1;
                  // For NEW, an object-creation expression left on top is dropped from the element
                  // stack, and the statement count is lowered by one as well.
                  if (attr.AttrType == EASTAttributeType.NEW)
                  {
                    if (m_arrElements[m_iElementsNum - 1] is CASTObjectCreateExpr)
                    {
                      m_iStatementsNum -= 1;
                      m_iElementsNum  -= 1;
                    }
                  }
                  break;
              }
            }
          }
          
          // A type element left on top is discarded so that the declaration under it is on top.
          if ( m_arrElements[ m_iElementsNum - 1 ] is CASTType )
          {
              m_iElementsNum--;
          }
          
          // A PRE attribute whose first argument is a plain name registers that name, in its
          // NameUp form, as a chunk owned by m_oName.
          if ( attr.AttrType == EASTAttributeType.PRE )
          {
            if ( attr.ArgumentsExists && attr.Arguments[0] is CASTSimpleReferenceExpr )
            {
              CASTSimpleReferenceExpr sre = (CASTSimpleReferenceExpr)attr.Arguments[0];
              m_oCU.AddChunk(CLexAnalyzer.GetID(sre.Name).NameUp, sre.Pos, m_oName);
            }
          }
          
          // If the top element is not a declaration, the attribute is attached to nothing and is
          // lost.
          if ( m_arrElements[ m_iElementsNum - 1 ] is CASTDeclaration )
          {
              CASTDeclaration decl = (CASTDeclaration)m_arrElements[ m_iElementsNum - 1 ];
              
              attr.InitParent = m_oName;
              if (!decl.AttributesExists)
              {
                decl.Attributes = new CASTAttributeCollection();
              }
              decl.Attributes.Add( attr );
              attr.InitParent = decl;
              // Extends the declaration's body and full region to the current end position so that
              // they cover the attribute.
              decl.BodyReg.PositionBody = m_iPositionEnd;
              decl.BodyReg.LineBody = m_iLineEnd;
              decl.BodyReg.ColumnBody = m_iColumnEnd;
              decl.Reg.PositionEnd = m_iPositionEnd;
              decl.Reg.LineEnd = m_iLineEnd;
              decl.Reg.ColumnEnd = m_iColumnEnd;			 
            
              AddComments(decl);
			  
              if ( attr.AttrType == EASTAttributeType.LINK )
              {
                  // LINK is reported and ignored unless the declaration is a class declaration and
                  // not a group declaration.
                  if ( !(decl is CASTClassDecl) || decl is CASTGroupDecl )
                  {
                      CError.Report( ErrorCode.ERR_2_EXP36308, attr.Pos );
                      return;
                  }
                  if ( attr.ArgumentsExists && attr.Arguments.Count > 0 )
                  {
                      // The file name comes either from a literal first argument or from an equate
                      // named by it.
                      string fileName = null;
                      if ( attr.Arguments[0] is CASTPrimitiveExpr )
                      {
                         CASTPrimitiveExpr prim = (CASTPrimitiveExpr) attr.Arguments[0];
                         fileName    = (string)prim.Value;
                      }
                      else if ( attr.Arguments[0] is CASTSimpleReferenceExpr )
                      {
                         CASTSimpleReferenceExpr sre = (CASTSimpleReferenceExpr) attr.Arguments[0];
                         string nameUp = CLexAnalyzer.GetID(sre.Name).NameUp;
                         // Program equates are looked up before other equates, both here and in
                         // the alias walk below.
                         CEquateInfo equate = (CEquateInfo)m_htProgEquates[nameUp];
                         
                         if (equate == null)
                            equate = (CEquateInfo)m_htEquates[nameUp];

                         // Follows chains of ID-kind equates, using each one's NameUp as the next
                         // key. The walk stops when the key is in neither table, in which case
                         // that ID's Name becomes the file name. Example: A equates to B and B
                         // equates to a string, so the string is used.
                         while (equate != null && equate.Kind == LexemEnum.ID)
                         {
                             string key = equate.NameUp;
                             
                             if (m_htProgEquates.ContainsKey(key))
                                 equate = (CEquateInfo)m_htProgEquates[key];
                             else if (m_htEquates.ContainsKey(key))
                                 equate = (CEquateInfo)m_htEquates[key];
                             else
                                 break;
                         }
                         
                         if (equate != null)
                             switch (equate.Kind)
                             {
                             case LexemEnum.ID:
                                 fileName = equate.Name;
                                 break;
                             case LexemEnum.STR:
                                 fileName = equate.StrData;
                                 break;
                             }
                      }
                      // An unresolved name reports an error, and nothing is recorded.
                      if ( fileName == null )
                      {
                         CError.Report( ErrorCode.ERR_2_EXP36409, attr.Pos );
                         return;
                      }
                      // A name without a dot is rejected. The error is reported only when
                      // m_bC7File is false, but the method returns in both cases.
                      int pointpos = fileName.LastIndexOf('.');
                      if (pointpos == -1)
                      {
                         if (!m_bC7File)
                             CError.Report(ErrorCode.ERR_2_EXP36510, attr.Pos);
                         return;
                      }
                      string ext = fileName.Substring(pointpos);
                      // The extension includes the dot and is compared case-insensitively, so
                      // "mod.LIB" matches ".lib". Such names are never recorded.
                      if (ext.Equals(".obj", StringComparison.CurrentCultureIgnoreCase) || 
                              ext.Equals(".lib", StringComparison.CurrentCultureIgnoreCase) || 
                              ext.Equals(".exe", StringComparison.CurrentCultureIgnoreCase) || 
                              ext.Equals(".dll", StringComparison.CurrentCultureIgnoreCase))
                      {
                          if (!m_bC7File)
                              CError.Report(ErrorCode.ERR_08_EXP36766, attr.Pos);
                          return;
                      }
                      
                      // Only a second argument that evaluates to non-zero marks the file for
                      // recording. With one argument the file is not recorded.
                      bool ischecked = false;
                      if (attr.Arguments.Count > 1)
                      {
                          if (attr.Arguments[1] is CASTPrimitiveExpr )
                          {
                              CASTPrimitiveExpr prim = (CASTPrimitiveExpr) attr.Arguments[1];
                              // A literal counts only if it can be evaluated and its Int32 value
                              // is non-zero.
                              if (prim.IsEvaluatable() && prim.GetEvalInt32() != 0)
                                  ischecked = true;
                          }
                          else if (attr.Arguments[1] is CASTSimpleReferenceExpr )
                          {
                              CASTSimpleReferenceExpr sre = (CASTSimpleReferenceExpr) attr.Arguments[1];
                              string nameUp = CLexAnalyzer.GetID(sre.Name).NameUp;
                              CEquateInfo equate = (CEquateInfo)m_htProgEquates[nameUp];
                              
                              if (equate == null)
                                  equate = (CEquateInfo)m_htEquates[nameUp];
                            
                              // Same alias walk as for the file name, ending at an INT or STR
                              // equate or at none.
                              while (equate != null && equate.Kind == LexemEnum.ID)
                              {
                                  string key = equate.NameUp;
                                
                                  if (m_htProgEquates.ContainsKey(key))
                                      equate = (CEquateInfo)m_htProgEquates[key];
                                  else if (m_htEquates.ContainsKey(key))
                                      equate = (CEquateInfo)m_htEquates[key];
                                  else
                                      break;
                              }
                            
                              if (equate != null)
                                  switch (equate.Kind)
                                  {
                                  case LexemEnum.INT:
                                      ischecked = equate.IntData != 0;
                                      break;
                                  case LexemEnum.STR:
                                      // A string equate is parsed as an integer, so "1" marks the
                                      // file and "0" does not.
                                      ischecked = int.Parse(equate.StrData) != 0;
                                      break;
                                  }
                          }
                      }
                      
                      // Duplicates are not filtered, so linking the same file twice adds it twice.
                      if (ischecked)
                          m_arrLinkedFiles.Add(fileName);
                  }
              }
          }
  }
  
  // -------------- Enum  ------------------
  // datadecl: label Enum parms0 | label Enum prms parms0 |
  //           label  ENUM  parms0 eend {enum}
  public void enum0( )
  {
      // A declaration is created only when the token below the top is a LABEL with an ID.
      // InProfile is cleared either way.
      if ( m_arrTokensStack[ m_iStackPos - 1 ] != null && m_arrTokensStack[ m_iStackPos - 1 ].ID != null &&
              m_arrTokensStack[ m_iStackPos - 1 ].Kind == LexemEnum.LABEL )
      {
          CASTEnumDecl decl =
              new CASTEnumDecl( m_arrTokensStack[m_iStackPos-1].ID.Name, m_arrTokensStack[m_iStackPos-1].BodyReg(m_arrTokensStack[m_iStackPos]));
          // Names containing the reserved marker are reported, but the declaration is still
          // created and added.
          if (decl.OriginalName.Contains("__CLN__"))
            CError.Report( ErrorCode.ERR_2_EXP36785, decl.Pos, decl.OriginalName);
          
          // Pushed both as an element and as a statement so that enum1 can find it as the top
          // statement.
          AddStatement( AddObject( decl ) );
      }
      
      m_oPre.Lex.InProfile = false;
  }
  
  // enum: enumhead itemsdecl eend {enum1}
  public void enum1()
  {
      // Statement slot 0 is never examined by these actions, so an enum at that slot is left
      // untouched.
      if ( m_iStatementsNum > 1 )
      {
          CASTElement stmt = m_arrElements[ m_arrStatements[ m_iStatementsNum - 1 ] ];
          
          if ( stmt is CASTEnumDecl )
          {
              CASTEnumDecl enr = (CASTEnumDecl)stmt;
              // Cuts the element stack back to end at the enum declaration. The statement entry is
              // not popped here.
              m_iElementsNum = m_arrStatements[ m_iStatementsNum - 1 ];
              m_iElementsNum++;
			  
              AddComments(enr);
          }
      }
  }
  
  // -------------- Itemdecl  ------------------
  // itemsdecl: itemdecl % item |
  //            itemsdecl term itemdecl
  // itemdecl: itemid | itemid EQUAL itemvalue | itemline %itemvalue
  
  // itemsdecl: itemdecl
  public void item0( )
  {
          // Closes one item: if the top statement is an enum item, it is popped and the elements
          // are cut back to end at that item.
          if ( m_iStatementsNum > 1 )
          {
              CASTElement stmt = m_arrElements[ m_arrStatements[ m_iStatementsNum - 1 ] ];
          
              if ( stmt is CASTEnumItem )
              {
                  CASTEnumItem tpm = (CASTEnumItem)stmt;
              
                  m_iStatementsNum--;
                  m_iElementsNum = m_arrStatements[ m_iStatementsNum ];
                  m_iElementsNum++;
              
                  AddComments(tpm);
              }
          }
  }
  
  // itemdecl: itemid
  public void itemid0()
  {
      // The plain form reads the ID from the token on top of the stack and positions the item
      // there.
      if ( m_arrTokensStack[ m_iStackPos ].Kind == LexemEnum.ID )  
      {
          CASTEnumItem decl = new CASTEnumItem( m_arrTokensStack[ m_iStackPos ].ID.Name,
                                                m_arrTokensStack[ m_iStackPos ].Pos );
          AddObject( decl );
      }
      
      m_oPre.Lex.InProfile = false;
  }
  
  // itemdecl: label itemid
  public void itemid1()
  {
      // The labelled form reads the name from the token below the top, and its region spans from
      // that label to the top token.
      if ( m_arrTokensStack[ m_iStackPos - 1 ] != null && m_arrTokensStack[ m_iStackPos - 1 ].ID != null &&
              m_arrTokensStack[ m_iStackPos - 1 ].Kind == LexemEnum.LABEL )  
      {
          CASTEnumItem decl = new CASTEnumItem( m_arrTokensStack[ m_iStackPos - 1 ].ID.Name,
                                                m_arrTokensStack[ m_iStackPos - 1 ].Reg(m_arrTokensStack[ m_iStackPos ]) );
          if (decl.OriginalName.Contains("__CLN__"))
            CError.Report( ErrorCode.ERR_2_EXP36785, decl.Pos, decl.OriginalName);
          
          AddObject( decl );
      }
      
      m_oPre.Lex.InProfile = false;
  }
  
  // itemdecl: itemid EQUAL itemvalue
  public void itemvalue0()
  {
      // Takes the nearest enum item from the top, extends its region to the current token and
      // attaches no value.
      for ( int pos = m_iElementsNum - 1; pos > -1 ; pos-- )
      {
          if ( m_arrElements[ pos ] is CASTEnumItem )
          {
              CASTEnumItem decl = (CASTEnumItem)m_arrElements[ pos ];
              
              decl.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
              decl.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
              decl.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
              
              AddComments(decl);
              return;
          }
      }
  }
  
  // itemdecl: itemid EQUAL itemvalue
  public void itemvalue1()
  {
      for ( int pos = m_iElementsNum - 1; pos > -1 ; pos-- )
      {
          if ( m_arrElements[ pos ] is CASTEnumItem )
          {
              CASTEnumItem decl = (CASTEnumItem)m_arrElements[ pos ];
              
              // The element just above the item must be an expression. Otherwise the loop ends and
              // nothing changes.
              if (!(m_arrElements[ pos + 1 ] is CASTExpression))
                  break;
              decl.ValueExpr = (CASTExpression)m_arrElements[ pos + 1 ];
              decl.ValueExpr.InitParent = decl;
              
              // The value region runs from the token two below the top up to the top token.
              decl.ValueExprReg = m_arrTokensStack[m_iStackPos-2].Reg(m_arrTokensStack[m_iStackPos]);
              decl.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
              decl.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
              decl.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
              
              // Drops the value expression, and anything above it, from the element stack now that
              // the item owns it.
              m_iElementsNum = pos + 1;
              
              AddComments(decl);
              return;
          }
      }
  }
    
  // itemline: itemline ID ']'
  public void itemline()
  {
      string cname = string.Empty;
      string cdata = string.Empty;
      CASTExpression nextExpr = null;
      
      if ( m_htFiles != null )
      {
	  // When the file's text is held in m_htFiles, cdata is the source slice from the item token
	  // to m_iPositionEnd. Example: a token at position 100 with an end of 112 gives 12
	  // characters. Otherwise it stays empty.
	  string cfile = (string)m_htFiles[CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos-2].File).NameUp];
	  if (cfile != null)
	  {
	      cdata = cfile.Substring( m_arrTokensStack[m_iStackPos-2].Position,m_iPositionEnd - m_arrTokensStack[m_iStackPos-2].Position );
	  }
      }
      CEquateInfo equate = new CEquateInfo( m_arrTokensStack[m_iStackPos-2], cdata );
	  
      CASTEnumItem decl = new CASTEnumItem( m_arrTokensStack[m_iStackPos-2].ID.Name,
                                            m_arrTokensStack[m_iStackPos-2].Pos );
      
      if (decl.OriginalName.Contains("__CLN__"))
          CError.Report( ErrorCode.ERR_2_EXP36785, decl.Pos, decl.OriginalName);
      
      // Same backward scan as in dataattr0. The last expression after the token below the top is
      // taken as the explicit value, and the elements above the scan point are dropped.
      for ( int pos = m_iElementsNum-1; pos > -1; pos--)
      {
          if (m_arrElements[ pos ].Pos.Index <= m_arrTokensStack[m_iStackPos-1].Index )
          {
              for ( int i = pos + 1; i < m_iElementsNum; i++ )
              {
                  if ( m_arrElements[ i ] is CASTExpression )
                  {
                      nextExpr = (CASTExpression)m_arrElements[ i ];
                  }
              }
              m_iElementsNum = pos + 1;
              break;
          }
      }
      
      // With no explicit value, the item takes the running value and the counter becomes that
      // value plus one. Example: a block starting at 1 gives its items 1, 2 and 3.
      if (nextExpr == null)
      {
          equate.Data = m_oPre.ItemizeValue;
          CASTBinaryOperatorExpr bexpr1 = new CASTBinaryOperatorExpr( 
                  new CASTPrimitiveExpr( m_oPre.ItemizeValue ), 
                  EASTBinaryOperatorType.Add, new CASTPrimitiveExpr( 1 )); 
          // Evaluation is done with the bottom element of the stack as the expression's parent.
          bexpr1.InitParent = m_arrElements[0];
          m_oPre.ItemizeValue = bexpr1.Evaluate();
          // A counter that cannot be evaluated becomes null, and a later item using it is then
          // typed INT below.
          if (m_oPre.ItemizeValue == CASTExpression.NotAValue)
            m_oPre.ItemizeValue = null;
      }
      else
      {
          nextExpr.InitParent = m_arrElements[0];
          equate.Data = nextExpr.Evaluate();
          // A non-constant explicit value is reported, and the method returns before any equate or
          // item is added. The counter is left unchanged.
          if (equate.Data == CASTExpression.NotAValue)
          {
              CError.Report( ErrorCode.ERR_2_EXP36811, nextExpr.Pos );
              return;
          }

          // An explicit value resets the counter. Example: an item set to 10 makes the next
          // implicit item 11.
          CASTBinaryOperatorExpr bexpr1 = new CASTBinaryOperatorExpr( 
                  new CASTPrimitiveExpr( equate.Data ), 
                  EASTBinaryOperatorType.Add, new CASTPrimitiveExpr( 1 )); 
          bexpr1.InitParent = m_arrElements[0];
          m_oPre.ItemizeValue = bexpr1.Evaluate();
          if (m_oPre.ItemizeValue == CASTExpression.NotAValue)
            m_oPre.ItemizeValue = null;
      }
      
      // The equate kind follows the runtime type of the value. Strings are wrapped in a
      // StringBuilder, and anything else, including null, is treated as INT.
      if ( equate.Data is String )
      {
          equate.Kind = LexemEnum.STR;
          equate.Data = new StringBuilder((string)equate.Data);
      }
      else if ( equate.Data is float || equate.Data is double)
      {
          equate.Kind = LexemEnum.REAL;
      }
      else if ( equate.Data is ClaDecimal)
      {
          equate.Kind = LexemEnum.DECIMAL;
      }
      else 
      {
          equate.Kind = LexemEnum.INT;
      }
      
      // The name is built from a prefix and the item ID. Example: PRE(Clr) with item Red gives
      // "Clr:Red".
      if ( m_oPre.ItemPre != null && m_oPre.ItemPre.Length > 0 )
      {// item attr - PRE( )
          cname = m_oPre.ItemPre + ":" + m_arrTokensStack[m_iStackPos-2].ID.Name;
      }
      else
      {// item label
          // The label prefix is used only when ItemPre is empty but not null, which happens when
          // itemizeattr saw PRE without obtaining a prefix. When ItemPre is null, the bare item
          // name is used.
          if ( m_oPre.ItemLabel == null || m_oPre.ItemLabel.Length == 0 || m_oPre.ItemPre == null )
          {
              cname = m_arrTokensStack[m_iStackPos-2].ID.Name;
          }
          else
          {
              cname = m_oPre.ItemLabel + ":" + m_arrTokensStack[m_iStackPos-2].ID.Name;
          }
      }
	  
      string nameUp = CLexAnalyzer.GetID(cname).NameUp;
      bool owerwrite = false;
      // An equate with the same name in m_htEquates is removed and replaced. An equal name in
      // m_htProgEquates only sets the overwrite flag.
      if (m_htEquates.ContainsKey(nameUp))
      {
          owerwrite = true;
          m_htEquates.Remove(nameUp);
      }
      else if (m_htProgEquates.ContainsKey(nameUp))
      {
          owerwrite = true;
      }

      AddEquate(cname, equate, owerwrite, m_arrTokensStack[m_iStackPos-2].Pos);
      // The item's value is read from the equate after AddEquate has run.
      decl.Value = equate.IntData;
      // The item is pushed only as an element, not as a statement.
      AddObject( decl );
  }  
  
    // itemizehead: label ITEMIZE dataattr
    // itemizehead1: ITEMIZE dataattr
    public void itemizehead()
    {
        CASTExpression expr = null;
        CASTItemizeDecl decl = null;
        // Each ITEMIZE block starts with a cleared prefix, so the PRE state of one block cannot
        // carry into the next.
        m_oPre.Itemize = true;
        m_oPre.ItemPre = null;
        // The start expression, if any, is the last expression above the token below the top. The
        // elements above the scan point are dropped.
        for ( int i = m_iElementsNum - 1; i > -1; i-- )
        {
            if ( m_arrElements[ i ].Pos.Index <= m_arrTokensStack[m_iStackPos-1].Index )
            {
                for ( int j = i + 1; j < m_iElementsNum; j++ )
                {
                    if ( m_arrElements[ j ] is CASTExpression )
                    {
                        expr = (CASTExpression)m_arrElements[ j ];
                    }
                }
                m_iElementsNum = i + 1;
                break;
            }
        }
        if ( m_arrTokensStack[ m_iStackPos - 2 ] != null && m_arrTokensStack[ m_iStackPos - 2 ].ID != null &&
                m_arrTokensStack[ m_iStackPos - 2 ].Kind == LexemEnum.LABEL )
        {
            // The region ends at the top token when there is a start expression, and at the token
            // below it when there is none.
            if (expr != null)
                decl = new CASTItemizeDecl( m_arrTokensStack[m_iStackPos-2].ID.Name,
                                   m_arrTokensStack[m_iStackPos-2].BodyReg(m_arrTokensStack[m_iStackPos]));
            else
                decl = new CASTItemizeDecl( m_arrTokensStack[m_iStackPos-2].ID.Name,
                                   m_arrTokensStack[m_iStackPos-2].BodyReg(m_arrTokensStack[m_iStackPos-1]));
        }
        else
        {
            if (expr != null)
                decl = new CASTItemizeDecl( null, m_arrTokensStack[m_iStackPos-1].BodyReg(m_arrTokensStack[ m_iStackPos ]));
            else
                decl = new CASTItemizeDecl( null, m_arrTokensStack[m_iStackPos-1].BodyReg(m_arrTokensStack[ m_iStackPos - 1 ]));
        }
        m_oPre.ItemLabel = decl.OriginalName;
        // A start value that cannot be evaluated is reported and replaced by 1. With no start
        // expression, numbering also starts at 1.
        if (expr != null)
        {
            expr.InitParent = m_arrElements[0];
            m_oPre.ItemizeValue = expr.Evaluate();
            if (m_oPre.ItemizeValue == CASTExpression.NotAValue)
            {
                CError.Report( ErrorCode.ERR_2_EXP36812, expr.Pos );
                m_oPre.ItemizeValue = 1;
            }
        }
        else
            m_oPre.ItemizeValue = 1;
        // Pushed as an element and as a statement, so itemline and item0 work above it.
        AddStatement( AddObject( decl ));
        m_oPre.Lex.InProfile = false;
    }

    // itemizeattr: dataattr
    public void itemizeattr()
    {
        // Only a PRE attribute is accepted. Any other attribute is reported with its name.
        if ( m_arrTokensStack[ m_iStackPos - 1 ].Kind == LexemEnum.PRE )
        {
            // The ITEMIZE declaration is expected just below the top element. dataattr0 then
            // attaches the pending attribute to it.
            if ( m_arrElements[m_iElementsNum - 2] is CASTItemizeDecl )
            {
                CASTItemizeDecl tpm = (CASTItemizeDecl)m_arrElements[m_iElementsNum - 2];
                this.dataattr0();
                // Only the first attribute is inspected, because both branches break out of the
                // loop.
                foreach (CASTAttribute attr in tpm.Attributes)
                {
                    if (attr.ArgumentsExists && attr.Arguments[0] is CASTSimpleReferenceExpr)
                    {
                        CASTSimpleReferenceExpr sre = (CASTSimpleReferenceExpr)attr.Arguments[0];
                        if (m_oPre.ItemPre == null)
                        {
                            // The prefix keeps the name's original spelling, not its NameUp form.
                            // A second PRE prefix for the same block is reported.
                            m_oPre.ItemPre = CLexAnalyzer.GetID(sre.Name).Name;
                        }
                        else
                        {
                            CError.Report( ErrorCode.ERR_2_EXP36813, sre.Pos );
                        }
                        break;
                    }
                    else
                    {
                        CError.Report( ErrorCode.ERR_2_EXP36914, attr.Pos );
                        break;
                    }
                }
            }
            // Sets ItemPre to an empty string when no prefix was found. itemline treats this as "a
            // PRE attribute was seen" and falls back to the label prefix.
            if (m_oPre.ItemPre == null)
            {
                m_oPre.ItemPre = string.Empty;
            }
        }
        else
        {
            CASTPosition pos = m_arrTokensStack[m_iStackPos-1].Pos;
            CError.Report( ErrorCode.ERR_2_EXP37015, pos, m_arrTokensStack[m_iStackPos-1].ID.Name );
        }
    }
    
    // -------------- Label  ------------------
    // label: ID {label0} | %empty {label1}  
    
    // label: %empty
    public void label0( )
    {
        // Both label actions reset m_bArgs.
        m_bArgs = false;
        // Clears the slot one above the stack top. The label checks in this class treat a null
        // token slot as no label.
        m_arrTokensStack[ m_iStackPos + 1 ] = null;
    }
    
    // label: ID
    public void label1( )
    {
        m_bArgs = false;
        // Label IDs containing the reserved marker are reported, but parsing continues.
        if (m_arrTokensStack[m_iStackPos].ID != null && m_arrTokensStack[m_iStackPos].ID.Name.Contains("__CLN__"))
          CError.Report( ErrorCode.ERR_2_EXP36785, m_arrTokensStack[m_iStackPos].Pos, m_arrTokensStack[m_iStackPos].ID.Name);
    }
}
}
//datadecl: import impexpand datadecl eimp % datadecl2  |
//          mapmodule proceduremaps endmap datadecl eend % datadecl2 | 
//          declblock attrdecllist eend datadecl eend % datadecl2  

namespace ClarionCompiler.SyntaxAnalyzer
{
public partial class CAnalyzer : CASTElement
{  
  // datadecl: import impexpand datadecl eimp
  // datadecl: mapmodule proceduremaps endmap datadecl eend
  // datadecl: declblock attrdecllist eend datadecl eend
  public void datadecl2()
  {
      // Saves the statement count so that it can be restored if no class declaration is found.
      int pos = m_iStatementsNum;
      
      // Walks down from the top statement, popping each non-class statement, until it reaches the
      // nearest class declaration.
      while (m_iStatementsNum > 1 )
      {
          if ( m_arrElements[ m_arrStatements[ m_iStatementsNum - 1 ] ] is CASTClassDecl )
          {
              CASTClassDecl claDecl = (CASTClassDecl) m_arrElements[ m_arrStatements[ m_iStatementsNum - 1 ] ];
              if (claDecl is CASTQueueDecl)
              {
                  CASTQueueDecl queue = (CASTQueueDecl)claDecl;
                  // For a queue, the children go into its inner group rather than into the queue
                  // node itself.
                  claDecl = queue.GetInnerGroup();
              }
              
              // Every element pushed after the class statement becomes a child of the class.
              for ( int i = m_arrStatements[ m_iStatementsNum - 1 ] + 1; i < m_iElementsNum; i++ )
              {
                  if ( m_arrElements[ i ] is CASTProcedureDecl )
                  {
                      CASTProcedureDecl procDecl = (CASTProcedureDecl)m_arrElements[ i ];
                      // The chunk name is the NameUp form of "Class.Method". Example: class MyCls
                      // with method Init gives the key for "MyCls.Init".
                      procDecl.ChunkName = CLexAnalyzer.GetID(claDecl.OriginalName + "."+ procDecl.OriginalName).NameUp;
                      procDecl.InitParent = m_oName;
                      claDecl.AddChild( procDecl );
                      procDecl.InitParent = claDecl;
                      // A repeated chunk name sets the table entry to null, so the table holds a
                      // declaration only for names that appear once.
                      if (m_htMethods.ContainsKey(procDecl.ChunkName))
                          m_htMethods[procDecl.ChunkName] = null;
                      else
                          m_htMethods.Add( procDecl.ChunkName, procDecl );
                  }
                  else
                  {
                      m_arrElements[ i ].InitParent = m_oName;
                      claDecl.AddChild( m_arrElements[ i ] );
                      m_arrElements[ i ].InitParent = claDecl;
                      
                      // Nested classes inside a generic class are marked generic too.
                      if (claDecl.IsGeneric && m_arrElements[ i ] is CASTClassDecl)
                      {
                          CASTClassDecl claDeclGeneric = (CASTClassDecl)m_arrElements[ i ];
                          claDeclGeneric.IsGeneric = true;
                      }
                  }
              }
              // The body region ends at the token that closes the block.
              claDecl.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
              claDecl.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
              claDecl.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
              
              // Pops the class statement along with those above it and cuts the elements back to
              // end at the class.
              m_iStatementsNum--;
              m_iElementsNum = m_arrStatements[ m_iStatementsNum ];
              m_iElementsNum++;
              
              AddComments(claDecl);
              return;
          }
          m_iStatementsNum--;
      }
      // Reached only when no class statement was found, so the stack is restored unchanged.
      m_iStatementsNum = pos;
  }
}
}
namespace ClarionCompiler.SyntaxAnalyzer
{
public partial class CAnalyzer : CASTElement
{  
// datadecl: code eend  
//           | procedurehead code eend |
//           procedurehead ABSTRACT % dataattr[ EASTDeclAttr.ABSTRACT ] |
//           procedurehead ABSTRACT eend % dataattr[ EASTDeclAttr.ABSTRACT ]|
//           procedurehead EXTERNAL % dataattr[ EASTDeclAttr.EXTERNAL ] |
//           procedurehead INTERNAL % dataattr[ EASTDeclAttr.INTERNAL ] |
//           procedurehead INTERNAL eend % dataattr[ EASTDeclAttr.INTERNAL ] |
//           decl | %declcst decl code | %declcst decl exec
  public void decl1()
  {
          // Same search as datadecl2, but it looks for a procedure definition, a routine
          // definition or a namespace.
          int pos = m_iStatementsNum;
          
          while (m_iStatementsNum > 1 )
          {
              CASTElement stmt = m_arrElements[ m_arrStatements[ m_iStatementsNum - 1 ] ];
              
              if ( stmt is CASTProcedureDefinition )
              {
                  CASTProcedureDefinition prDefDecl = (CASTProcedureDefinition)stmt;
                  // Only declaration elements are attached. Other elements after the definition
                  // are discarded when the stack is cut back.
                  for ( int i = m_arrStatements[ m_iStatementsNum - 1 ] + 1; i < m_iElementsNum; i++ )
                  {
                      if ( m_arrElements[ i ] is CASTDeclaration )
                      {
                          m_arrElements[ i ].InitParent = m_oName;
                          prDefDecl.AddChild( m_arrElements[ i ] );
                          m_arrElements[ i ].InitParent = prDefDecl;
                      }
                  }
                  
                  AddComments(prDefDecl);
                  // The definition's statement entry stays on the stack. Only the statements above
                  // it, popped during the search, are removed.
                  m_iElementsNum = m_arrStatements[ m_iStatementsNum - 1 ];
                  m_iElementsNum++;
                  return;
              }
              else
              if ( stmt is CASTRoutineDefinition )
              {
                  CASTRoutineDefinition prDefDecl = (CASTRoutineDefinition)stmt;
                  for ( int i = m_arrStatements[ m_iStatementsNum - 1 ] + 1; i < m_iElementsNum; i++ )
                  {
                      if ( m_arrElements[ i ] is CASTDeclaration )
                      {
                          m_arrElements[ i ].InitParent = m_oName;
                          prDefDecl.AddChild( m_arrElements[ i ] );
                          m_arrElements[ i ].InitParent = prDefDecl;
                      }
                  }
                  
                  AddComments(prDefDecl);
                  m_iElementsNum = m_arrStatements[ m_iStatementsNum - 1 ];
                  m_iElementsNum++;
                  return;
              }
              else
              if ( stmt is CASTNamespace)
              {   
                  int attrpos = m_arrStatements[ m_iStatementsNum - 1 ] + 1;
                  // If the element right after the namespace is an attribute without Assembly set,
                  // the method returns and leaves the elements in place. Statements popped during
                  // the search stay popped.
                  if ((m_arrElements[attrpos] is CASTAttribute) && !((CASTAttribute)m_arrElements[attrpos]).Assembly)
                      return;
                  
                  AddData( (CASTNamespace)stmt );
                  m_iElementsNum = m_arrStatements[ m_iStatementsNum - 1 ];
                  m_iElementsNum++;
                  return;
              }
              m_iStatementsNum--;
          }
          // No matching statement was found, so the saved count is put back.
          m_iStatementsNum = pos;
  }
}
}
