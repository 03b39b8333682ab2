/*
 * Serializes a view's filter, order, projected fields and tree of joins into one flat byte block,
 * exposed as Info, and collects the join expression texts, exposed as Joins. The constructor
 * writes into a scratch native buffer: a zeroed RtlView header, then NUL-terminated filter and
 * order text, then the description built by CopyTypeDesc, which calls AddProject and recurses
 * depth-first through AddJoin. Each file or key met along the way is registered with the view and
 * gets a component code in m_Comps, while the header's nCompNum counts them. Those codes are
 * appended last, and ArrayCopy copies the used bytes out.
 */
using System.Collections;
using Clarion;

namespace ClarionCompilerFile
{   
    public class CViewInfo
    {
        /// <summary>
        /// Component codes in the order files and keys are met, indexed by the header's nCompNum;
        /// room for 256 entries.
        /// </summary>
        private byte[]    m_Comps;
        private byte[]    m_arrViewInfo;
        /// <summary>
        /// One entry per join, depth-first: the expression text for a file join, null for a key
        /// join.
        /// </summary>
        private ArrayList m_arrJoinExprs;

        public byte[] Info
        {
            get { return m_arrViewInfo; }
        }

        public string[] Joins
        {
            get { return (string[])m_arrJoinExprs.ToArray( typeof( string ) ); }
        }

        /// <summary>
        /// Builds the view descriptor: the RtlView header, the filter and order texts, the view
        /// description CopyTypeDesc writes and one component byte per file or key (0 file, 1 key).
        /// Positions are byte offsets from the start of the header.
        /// </summary>
        unsafe public CViewInfo( IASTView pView )
        {
            m_Comps = new byte[256];
            m_arrJoinExprs = new ArrayList();

            sbyte* pBase = (sbyte*)mem.alloc( 0x40000 );
            RtlView* pRtlView = (RtlView*)pBase;
            sbyte* p = pBase + sizeof( RtlView );
            // Zeroing matters: an absent filter or order keeps offset 0, and nCompNum starts at 0
            // before CopyTypeDesc counts components. A present text never has offset 0, because
            // the header comes first.
            mem.set( pRtlView, 0, (uint)sizeof( RtlView ) );

            if( pView.GetFilter() != null )
            {
                (*pRtlView).sFilter = (uint)( p - pBase );
                p = StrCopy( p, pView.GetFilter() );
            }
            if( pView.GetOrder() != null )
            {
                (*pRtlView).sOrder = (uint)( p - pBase );
                p = StrCopy( p, pView.GetOrder() );
            }

            (*pRtlView).TypeDesc = (uint)( p - pBase );
            sbyte* pDesc = p;
            // The header is passed along so that every nested call can append to m_Comps and bump
            // nCompNum.
            p = CopyTypeDesc( p, pView, pRtlView );
            (*pRtlView).nSize = (int)( p - pDesc );

            (*pRtlView).Comps = (uint)( p - pBase );
            // Component codes go after the description because their count is only known once the
            // whole join tree has been walked.
            for( int i = 0; i < (*pRtlView).nCompNum; i++ )
            {
                *p++ = (sbyte)m_Comps[i];
            }

            // The used bytes are copied into managed memory before the scratch buffer is freed.
            ArrayCopy( pBase, (int)( p - pBase ) );
            mem.free( pBase );
        }

        unsafe public sbyte * CopyTypeDesc( sbyte * p, IASTView pView ,RtlView* pRtlView)
        {
            IASTViewProject pProj;
            int i;
            IEnumerator eJoins;

            pProj = pView.GetProj();

            mem.set( p, (byte)0, sizeof( short ) );
            p += sizeof( short );

            pView.RegisterFile( pView.GetPrimary() );

            // The primary file is always component 0, with code 0.
            m_Comps[(*pRtlView).nCompNum++] = 0;

            p = AddProject( p, pProj );

            if( pView.GetJoins() != null )
            {
                eJoins = pView.GetJoins().GetEnumerator();
                eJoins.Reset();
                i = 0;
                
                while( eJoins.MoveNext() )
                {
                    // Only the first join of a sibling list carries the list's count in its
                    // leading byte; later siblings get 0. For example, three joins write 3, 0, 0.
                    p = AddJoin( p, pView ,pRtlView, (IASTViewJoin)eJoins.Current, i == 0 ? pView.GetJoins().Count : 0 );
                    i++;
                }
            }
            // End mark.
            mem.set( p, (byte)0, sizeof( short ) );
            p += sizeof( short );
            
            return p;
        }

        unsafe public sbyte * AddJoin( sbyte * p, IASTView pView ,RtlView* pRtlView,IASTViewJoin pJoin, int n )
        {
            IASTViewProject pProj;
            IEnumerator eJoins;
            string expr;
            int i;
            sbyte* q;

            pProj = pJoin.GetProj();

            // Reserve the leading count byte, then fill it through q.
            q=p;
            p += sizeof (sbyte);
            *q= (sbyte) n;


            if( pJoin.GetKey() != null )
            {
                pView.RegisterKey(pJoin.GetKey());

                // Key join: code 1, then a byte with the field count and one short per field.
                m_Comps[(*pRtlView).nCompNum++] = 1;
                (*p++) = (sbyte)pJoin.GetFields().Length;
                
                for (i = 0;i < pJoin.GetFields().Length;i++)
                {                  
                    mem.set(p,(short)pJoin.GetFields()[i]);
                    p += sizeof( short );
                }
                                                      
                // Keeps Joins aligned with the join order even when a key join has no expression.
                m_arrJoinExprs.Add( null );
            }
            else
            {
                pView.RegisterFile(pJoin.GetFile());

                // File join: code 0, then a 0xFF byte in place of the field count, then the
                // NUL-terminated join expression.
                m_Comps[(*pRtlView).nCompNum++] = 0;

                (*p++) = (sbyte) (~0);

                expr = pJoin.GetExpr();

                p = StrCopy( p, expr );

                m_arrJoinExprs.Add( expr );
            }

            // One byte: 1 for an inner join, 0 otherwise.
            if( pJoin.IsInner() )
            {
                (*p++) = 1;
            }
            else
            {
                (*p++) = 0;
            }

            p = AddProject( p, pProj );

            // Nested joins follow this join's projection and use the same count rule as the top
            // level.
            if( pJoin.GetJoins() != null )
            {
                eJoins = pJoin.GetJoins().GetEnumerator();
                eJoins.Reset();
                i = 0;
                while( eJoins.MoveNext() )
                {
                    p = AddJoin( p, pView ,pRtlView, (IASTViewJoin)eJoins.Current,
                        i == 0 ? pJoin.GetJoins().Count : 0 );
                    i++;
                }
            }
          
            
            return p;
        }

        unsafe public sbyte * AddProject( sbyte * p, IASTViewProject pProj )
        {
            int[]      pProjectArray;
            int i, n;

            pProjectArray = pProj.GetFields();

            // A count short, then one short per field. A negative field becomes two shorts, -1 and
            // then its absolute value, while the count still holds the array length; for example,
            // {3, -5} writes 2, 3, -1, 5.
            if( pProjectArray != null && pProjectArray.Length > 0 )
            {
                mem.set( p, (short)pProjectArray.Length );
                p += sizeof( short );

                i = 0;
                n = pProjectArray.Length;
                while( i < n )
                {
                    if( pProjectArray[i] < 0 )
                    {
                        mem.set( p, (short)-1 );
                        p += sizeof( short );
                        mem.set( p, (short)-pProjectArray[i] );
                    }
                    else
                    {
                        mem.set( p, (short)pProjectArray[i] );
                    }
                    
                    i++;
                    p += sizeof( short );
                }
            }
            else
            {
                // A null or empty projection is written as a single -1 short.
                mem.set( p, (short)-1 );
                p += sizeof( short );
            }
            
            return p;
        }

        unsafe public sbyte * StrCopy( sbyte * p, string s )
        {
            int i = 0, n = s.Length;

            // Writes one byte per character, keeping only its low 8 bits, then a NUL terminator;
            // returns the position after it.
            while( i < n )
            {
                *(p) = (sbyte) s[i];
                i++;
                p += sizeof( sbyte );
            }
            *(p++) = 0;
            
            return p;
        }
        unsafe public sbyte* ArrayCopy(sbyte* p,int nLen)
        {
            m_arrViewInfo = new byte[nLen];
            for (int i=0;i<nLen;i++)
                m_arrViewInfo[i] = (byte)p[i];
            // Returns p unchanged; the constructor ignores the result.
            return p;
        }
    }
}
