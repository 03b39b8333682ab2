/*
 * Wraps a native CIPDriver struct, reached through the base connection's an pointer, and runs the
 * login exchange and reconnection with a server. Handshake reads a greeting and checks its prefix.
 * It then sends a client hello with file and user fields and reads back either an error or a
 * connection number. CheckConnect resolves the host and handshakes on a temporary driver. It then
 * sends a packet with the stored connection number and position, and swaps the new socket and SSL
 * handle into this object before disconnecting the temporary driver. The last three methods
 * forward to the first view.
 */
namespace Clarion.Driver
  {
  using global::System.Runtime.InteropServices;

  public unsafe partial class CIPDriver_ : DorbeVo.Clarion.Files.CConnection_
    {
    /// <summary>
    /// The base is given sizeof(CIPDriver), and this property casts its an pointer to that struct,
    /// so every driver field is read and written through it.
    /// </summary>
    public CIPDriver* @_ { get { return (CIPDriver*)this.an; } }

    public CIPDriver_(bool bCheck) : base( sizeof( CIPDriver ) )
      {
      this._->m_bCheck = bCheck;
      this.m_bResend = false;
      }

    public override int Handshake( DrvFCB* Fcb )
      {
      sbyte* szBuffer     = stackalloc sbyte[256];
      sbyte* szBufferServ = stackalloc sbyte[1000];
      
      sbyte* szServerHello    = mem.strdup( RA_SERVER_HELLO );
      sbyte* szServerHelloSll = mem.strdup( RA_SERVER_HELLO_SLL );
      
      int lenServerHello    = mem.strlen ( szServerHello );
      int lenServerHelloSll = mem.strlen ( szServerHelloSll );
      
      // Stays true until the successful end, so any failing return leaves m_bCheck set.
      this._->m_bCheck = true;
      // A zero or negative count means nothing arrived; otherwise res indexes the terminator so
      // the reply can be compared as a string.
      int res = this.Recv( Fcb, szBufferServ, 100 );
      if ( res <= 0 ) {
          return 90;
          }
          
      szBufferServ[ res ] = 0;

      if ( mem.cmp( szBufferServ, szServerHelloSll, lenServerHelloSll ) == 0 ) {
          mem.sprintf( szBuffer, "{0} {1:d}.{2:d}.{3:d}.{4:d}",
              RA_CLIENT_HELLO,
              2,
              0,
              0,
              63 );
          
          // Null fields become empty text so the separators stay in place, e.g. only user "u" set
          // gives "<hello>$$::u:".
          mem.sprintf( szBufferServ, "{0}${1}${2}:{3}:{4}:{5}",
              new string( szBuffer ),
              Fcb->ip.szPropFilePre == null ? "" : new string( Fcb->ip.szPropFilePre ),
              Fcb->ip.szDataDll     == null ? "" : new string( Fcb->ip.szDataDll     ),
              Fcb->fileStr          == null ? "" : new string( Fcb->fileStr          ),
              Fcb->ip.szUser        == null ? "" : new string( Fcb->ip.szUser        ),
              Fcb->ip.szPassword    == null ? "" : new string( Fcb->ip.szPassword    )
              );

          // The length plus one also sends the terminating zero.
          int len = this.Send( Fcb, szBufferServ, mem.strlen( szBufferServ ) + 1, 0 );
          if ( len == 0 ) {
              return 90;
              }

          res = this.Recv( Fcb, szBufferServ, 100 );
          if ( res <= 0 ) {
              return 90;
              }

          szBufferServ[ res ] = 0;

          sbyte* szError    = mem.strdup( "ERROR:" );
          int lenError = mem.strlen( szError );
          // The reply is split at the first '=': the text between the prefix and '=' is the
          // message and the text after it is the code, so "ERROR:Bad=5" gives "Bad" and "5".
          // Without '=' the message is empty and the whole remainder is the code.
          if ( mem.cmp( szBufferServ, szError, lenError ) == 0 ) {
              sbyte* strError     = mem.strdup( "" );
              sbyte* strErrorCode = mem.strchr( szBufferServ, '=' );
              if ( strErrorCode == null ) {
                  strErrorCode = szBufferServ + lenError;
                  }
              else {
                  strError = szBufferServ + lenError;
                  *strErrorCode = (sbyte)'\0';
                  ++strErrorCode;
                  }

              Cla.setfileerror( strError, strErrorCode );
              return 90;
              }
          
          // Any other reply is parsed as a decimal connection number, and non-numeric text makes
          // uint.Parse throw.
          this._->m_nConnNum = uint.Parse( new string( szBufferServ ) );
          }
      
      else {
          SetFileError( "Incompatible IP Server or OpenSSL version", 29 );
          return 90;
          }
      
      this._->m_bCheck = false;
      
      return 0;
      }

    public override int CheckConnect( DrvFCB* Fcb )
      {
      int omResult = 0;
      
      // The current handles are kept so they can be handed to the temporary driver after a
      // successful reconnect.
      byte *pSSL = this._->m_pSSL;
      nint socket = this._->m_Socket;

      CIPDriver* pDrv = CIPDriver.@new( true );
      string host = new string( Fcb->ip.szHost );
      System.Net.IPHostEntry phe = null;
      try {
          // A lookup failure is treated like an empty address list.
          phe = System.Net.Dns.GetHostEntry( host );
          }
      catch ( System.Net.Sockets.SocketException ) {
          }
      System.Net.IPAddress[] addr = phe == null ? new System.Net.IPAddress[ 0 ] : phe.AddressList;
      if ( addr.Length == 0 ) {
          this._->m_bLostSession = true;
          omResult = 90;
          }

      if ( omResult == 0 ) {
          omResult = pDrv->Connect( Fcb );
          }

      if ( omResult == 0 ) {
          omResult = pDrv->Handshake( Fcb );
          // The new driver continues from the total and the packet number before the last one
          // recorded in the FCB.
          pDrv->m_nPosition = (uint)Fcb->ip.nTotal;
          pDrv->m_nPacketNum = Fcb->ip.pOut->nPacketNum - 1;
          }

      if ( omResult == 0 ) {
          DrvFCB     stFCB;
          CIPPacket* Pkt = CIPPacket.@new();

          // A zeroed FCB holding only the temporary driver and packet makes SendPacket use the new
          // connection.
          mem.@set( (void*)&stFCB, 0, (uint)sizeof( DrvFCB ) );
          stFCB.ip.Drv = pDrv;
          stFCB.ip.Pkt = Pkt;

          Pkt->Init();
          Pkt->AddCmd( -103, Fcb, 0u );
          Pkt->AddNum( 14, this._->m_nConnNum );
          Pkt->AddNum( 13, (uint)(Fcb->ip.bSend? 1 : 0) );
          Pkt->AddNum( 5, (uint)Fcb->ip.nTotal );

          omResult = pDrv->SendPacket( Pkt, &stFCB, null );
          this._->m_bLostSession = pDrv->m_bLostSession;
          Pkt->delete();
          }

      if ( omResult == 0 ) {
          // If SendPacket left m_bResend set, the pending block is sent again from m_nPosition;
          // otherwise the FCB total takes that position.
          if ( pDrv->m_bResend ) {
              REMOTEBLOCK* pRemBuf = Fcb->ip.Pkt->Get();
              if ( pDrv->Send( Fcb, (sbyte*)pRemBuf, pRemBuf->nSize, (int)pDrv->m_nPosition ) == 0 ) {
                  omResult = 90;
                  }
              }
          else {
              Fcb->ip.nTotal = (int)pDrv->m_nPosition;
              }
          }

      if ( omResult == 0 ) {
          // After the swap, the Disconnect below acts on the old handles. On failure it acts on
          // the temporary driver's own handles.
          this._->m_pSSL   = pDrv->m_pSSL;
          this._->m_Socket = pDrv->m_Socket;

          pDrv->m_pSSL = pSSL;
          pDrv->m_Socket = socket;
          }

      pDrv->Disconnect();
      return omResult;
      }

    public unsafe virtual void CloseThread()
      {
      // This method, Get and Remove all use only the view at index 0.
      this.m_Views[ 0 ].RemoveThread( mem.CurrentThreadId() );
      }
    
    public uint Get( ClaVCBBLK* Vcb )
      {
      return this.m_Views[ 0 ].Get( Vcb );
      }
    
    public void Remove( ClaVCBBLK* Vcb )
      {
      this.m_Views[ 0 ].Remove( Vcb );
      }
    }
  }
