using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;

namespace VelreNex
{
	/// <summary>
	/// Summary description for TcpClient.
	/// </summary>
	public class ExTcpClient
	{
		/// <summary>
		/// 接收缓冲区大小, 4M.
		/// </summary>
		public const int iReceiveBufferSize = 4194304;

		/// <summary>
		/// 接收数据缓冲区.
		/// </summary>
		private byte[] bysReceiveBuffer;

		/// <summary>
		/// TCP客户端发送文件的路径.
		/// </summary>
		private string ClientFilePath;

		/// <summary>
		/// TCP客户端是否已连接到服务器.
		/// </summary>
		private bool isConnected;

		/// <summary>
		/// TCP客户端编码器.
		/// </summary>
		private ExCoder TcpClientCoder;

		/// <summary>
		/// TCP客户端会话.
		/// </summary>
		private ExSession TcpClientSession;

		/// <summary>
		/// TCP客户端的监听Socket.
		/// </summary>
		private Socket TcpClientSocket;
        /// <summary>
        /// 连接事件
        /// </summary>
        public event NetEvent OnConnected;
        /// <summary>
        /// 接收到数据事件
        /// </summary>
        public event NetEvent OnReceived;
        /// <summary>
        /// 服务器断开连接事件。
        /// </summary>
        public event NetEvent OnServerDisconnect;


		public ExTcpClient( string paFilePath )
		{
			bysReceiveBuffer = new byte[iReceiveBufferSize];
			TcpClientCoder = new ExCoder( ExCoder.EncodingMothod.Default );
			ClientFilePath = paFilePath;
		}

		public ExTcpClient( ExCoder paCoder, string paFilePath )
		{
			bysReceiveBuffer = new byte[iReceiveBufferSize];
			TcpClientCoder = paCoder;
			ClientFilePath = paFilePath;
		}

		/// <summary>
		/// TCP客户端连接到服务器.
		/// </summary>
		public virtual void Connect( IPAddress paIP, int paPort )
		{
			try
			{
				if ( IsConnected )
				{
					// Dropping an existing session first keeps one socket per client; Disconnect
					// does nothing while the flag is false, so a socket still connecting is simply
					// replaced.
					Disconnect();
				}
				
				TcpClientSocket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
				IPEndPoint iepServer = new IPEndPoint( paIP, paPort );
				// BeginConnect returns at once; the connected flag, the session and the receive
				// loop are set up only later in OnServerConnected, so sends made before that
				// callback are refused.
				TcpClientSocket.BeginConnect( iepServer, new AsyncCallback( OnServerConnected ), TcpClientSocket ); 
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}


		/// <summary>
		/// TCP客户端断开与服务器的连接.
		/// </summary>
		public virtual void Disconnect()
		{
			try
			{
				if ( IsConnected ) 
				{
					// The session is closed and cleared before the flag drops, so ClientSession
					// returns null after a disconnect.
					TcpClientSession.Close();
					TcpClientSession = null;
					
					isConnected = false;
					TcpClientSocket.Close();
				}
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}
        /// <summary>
        /// 接收数据。
        /// </summary>
        /// <param name="paReceiveIAR"></param>
		protected virtual void OnDataReceived( IAsyncResult paReceiveIAR )
		{
			Socket sockReceiver = (Socket)paReceiveIAR.AsyncState;

			try 
			{
				int iReceiveBytesLength = sockReceiver.EndReceive( paReceiveIAR );
				
				// A zero-byte read means the server closed its side; no new receive is posted, so
				// the loop stops here, and the client disconnects after its handlers ran.
				if ( iReceiveBytesLength == 0 ) //服务器已断开连接
				{
					TcpClientSession.TypeOfExit = ExSession.ExitType.NormalExit;
					if ( OnServerDisconnect != null )
					{
                        OnServerDisconnect(this, new ExNetEventArgs(this.TcpClientSession));
					}
					Disconnect();
				}
				else
				{
					// The shared buffer is reused by the next receive, so each event gets its own
					// copy of exactly the bytes read.
					byte[] bysReceiveBytes = new byte[iReceiveBytesLength];
					Buffer.BlockCopy( bysReceiveBuffer, 0, bysReceiveBytes, 0, iReceiveBytesLength );
					if ( OnReceived != null )
					{
                        // Received data is given a fresh session holding only this datagram, while
                        // connect and disconnect events carry the client's own session.
                        ExSession ss=new ExSession(sockReceiver);
                        ss.Datagram =bysReceiveBytes;
                        OnReceived( this, new ExNetEventArgs(ss));
					}

					//开启下次数据监听委托
					TcpClientSocket.BeginReceive( bysReceiveBuffer, 0, iReceiveBufferSize, SocketFlags.None, new AsyncCallback( OnDataReceived ), TcpClientSocket);
				}
			}
			catch ( SocketException se )
			{
				// 10054 is the Winsock code for a connection reset by the peer; it is reported as
				// an abnormal server exit instead of a message box, then the client disconnects.
				if ( 10054 == se.ErrorCode )
				{
					TcpClientSession.TypeOfExit = ExSession.ExitType.ExceptionExit;
					
					if ( OnServerDisconnect != null )
					{
                        OnServerDisconnect(this, new ExNetEventArgs(this.TcpClientSession));
					}
					Disconnect();
				}
				// 10004 (interrupted) is how Mono ends the pending receive when Disconnect closes
				// the socket, as ObjectDisposedException is below.
				else if ( 10004 != se.ErrorCode )
				{
					MessageBox.Show( se.Message );
				}
			}
			catch ( ObjectDisposedException )
			{
			}
		}

		/// <summary>
		/// 回调函数，判断数据发送是否正确。
		/// </summary>
		/// <param name="paSendIAR"></param>
		protected virtual void OnDataSent( IAsyncResult paSendIAR )
		{
			Socket sockSender = (Socket)paSendIAR.AsyncState;

			try
			{
				sockSender.EndSend( paSendIAR );
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}

		/// <summary>
        /// TCP客户端会话建立，服务器连接成功。
		/// </summary>
		protected virtual void OnServerConnected( IAsyncResult paConnectedIAR )
		{
			try
			{
				Socket tempClientSocket = (Socket) paConnectedIAR.AsyncState;
				tempClientSocket.EndConnect( paConnectedIAR );

				// The flag is set only after EndConnect succeeds; a failed connect throws first
				// and leaves the client disconnected.
				isConnected = true;

				TcpClientSession = new ExSession( tempClientSocket );
				// Kept for the reset notice: Mono has no RemoteEndPoint once a receive has failed.
				TcpClientSession.Endpoint = tempClientSocket.RemoteEndPoint;

				if( OnConnected != null )
				{
                    // Handlers run before the first receive is posted, so nothing is read until
                    // they return.
                    OnConnected(this, new ExNetEventArgs(this.TcpClientSession));
				}
				
				TcpClientSocket.BeginReceive( bysReceiveBuffer, 0, iReceiveBufferSize, SocketFlags.None, new AsyncCallback( OnDataReceived ), TcpClientSocket);
			}
			catch (	Exception e )
			{
				// A failed connect closes its socket, which Disconnect skips while the flag is false.
				if ( !isConnected )
				{
					((Socket)paConnectedIAR.AsyncState).Close();
				}
				MessageBox.Show( e.Message );
			}
		}

		/// <summary>
		/// 客户端向服务器发送数据流.
		/// </summary>
		/// <param name="paBytesSend">待发送数据流.</param>
		public virtual void SendBytes( byte[] paBytesSend )
		{	
			// An empty array is ignored without any message; a null array throws before the try
			// block.
			if ( paBytesSend.Length > 0 ) 
			{
				try
				{
					if ( ! isConnected )
					{
						MessageBox.Show( "TcpClient未连接到服务器!" );
						return;
					}

					TcpClientSocket.BeginSend( paBytesSend, 0, paBytesSend.Length, SocketFlags.None, new AsyncCallback( OnDataSent ), TcpClientSocket );
				}
				catch ( Exception e )
				{
					MessageBox.Show( e.Message );
				}
			}
		}
		
		/// <summary>
		/// 客户端向服务器发送文件.
		/// </summary>
		/// <param name="paFilePath">文件路径.</param>
		public virtual void SendFile( string paFilePath )
		{
			if ( paFilePath.Length > 0 ) 
			{
				try
				{
					if ( !isConnected )
					{
						MessageBox.Show( "TcpClient未连接到服务器!" );
						return;
					}

					if ( File.Exists( paFilePath ) )
					{
						byte[] Bytes = TcpClientCoder.GetFileBytes( paFilePath );
						// The whole file is read into memory and sent in a single asynchronous
						// call.
						TcpClientSocket.BeginSend( Bytes, 0, Bytes.Length, SocketFlags.None, new AsyncCallback( OnDataSent ), TcpClientSocket );
					}
					else
					{
						MessageBox.Show( "文件不存在!" );
					}
				}
				catch ( Exception e )
				{
					MessageBox.Show( e.Message );
				}
			}
		}

		public ExCoder ClientCoder
		{
			get { return TcpClientCoder; }
		}

		public ExSession ClientSession
		{
			get { return TcpClientSession; }
		}

		public Socket ClientSocket
		{
			get { return TcpClientSocket; }
		}

		public string FilePath
		{
			get { return ClientFilePath; }
		}

		public bool IsConnected
		{
			get { return isConnected; }
		}
	}
}
