using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace VelreNex
{
	/// <summary>
	/// Summary description for TcpServer.
	/// </summary>
	public class ExTcpServer
	{
		/// <summary>
		/// 每个客户端的接收缓冲区大小, 64K.
		/// </summary>
		public const int iReceiveBufferSize = 65536;

		/// <summary>
		/// 客户端会话表, 以客户端Socket为键; Values 是已连接的会话.
		/// </summary>
		public Hashtable htSessionTable = new Hashtable();

		/// <summary>
		/// TCP服务器是否正在侦听.
		/// </summary>
		private bool isListened;

		/// <summary>
		/// 服务器容量, 最多同时连接的客户端数.
		/// </summary>
		private int MaxClient;

		/// <summary>
		/// TCP服务器发送文件的路径.
		/// </summary>
		private string ServerFilePath;

		/// <summary>
		/// TCP服务器编码器.
		/// </summary>
		private ExCoder TcpServerCoder;

		/// <summary>
		/// TCP服务器侦听的终结点.
		/// </summary>
		private IPEndPoint ServerEndPoint;

		/// <summary>
		/// TCP服务器的监听Socket.
		/// </summary>
		private Socket TcpServerSocket;
		/// <summary>
		/// 服务器已满事件, 会话持有被拒绝的Socket.
		/// </summary>
		public event NetEvent OnServerFull;
		/// <summary>
		/// 客户端连接事件
		/// </summary>
		public event NetEvent OnClientConnect;
		/// <summary>
		/// 客户端断开连接事件
		/// </summary>
		public event NetEvent OnClientClose;
		/// <summary>
		/// 接收到数据事件
		/// </summary>
		public event NetEvent OnReceived;

		public ExTcpServer( IPAddress paIP, int paPort, int paMaxClient, ExCoder paCoder, string paFilePath )
		{
			ServerEndPoint = new IPEndPoint( paIP, paPort );
			MaxClient = paMaxClient;
			TcpServerCoder = paCoder;
			ServerFilePath = paFilePath;
		}

		/// <summary>
		/// 开始侦听, 异步接受客户端连接.
		/// </summary>
		public virtual void Start()
		{
			try
			{
				TcpServerSocket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
				TcpServerSocket.Bind( ServerEndPoint );
				TcpServerSocket.Listen( MaxClient );
				isListened = true;
				TcpServerSocket.BeginAccept( new AsyncCallback( OnClientAccepted ), TcpServerSocket );
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}

		/// <summary>
		/// 停止侦听, 关闭所有客户端和监听Socket.
		/// </summary>
		public virtual void Stop()
		{
			try
			{
				if ( isListened )
				{
					// The flag drops first, so the accept that the close ends is not reported.
					isListened = false;
					CloseAllClient();
					TcpServerSocket.Close();
				}
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}

		/// <summary>
		/// 关闭所有客户端会话.
		/// </summary>
		public virtual void CloseAllClient()
		{
			ArrayList sessions;
			lock ( htSessionTable.SyncRoot )
			{
				sessions = new ArrayList( htSessionTable.Values );
			}
			foreach ( ExSession session in sessions )
			{
				CloseSession( session );
			}
		}

		/// <summary>
		/// 关闭一个客户端会话.
		/// </summary>
		public virtual void CloseSession( ExSession paSession )
		{
			CloseClient( paSession.RemoteSocket, ExSession.ExitType.NormalExit );
		}

		/// <summary>
		/// 向会话的客户端发送会话的数据报.
		/// </summary>
		public virtual void SendBytes( ExSession paSession )
		{
			if ( paSession.Datagram.Length > 0 )
			{
				try
				{
					paSession.RemoteSocket.BeginSend( paSession.Datagram, 0, paSession.Datagram.Length, SocketFlags.None, new AsyncCallback( OnDataSent ), paSession.RemoteSocket );
				}
				catch ( Exception e )
				{
					MessageBox.Show( e.Message );
				}
			}
		}

		/// <summary>
		/// 客户端连接: 服务器已满时拒绝, 否则加入会话表并开始接收.
		/// </summary>
		protected virtual void OnClientAccepted( IAsyncResult paAcceptIAR )
		{
			Socket sockListener = (Socket)paAcceptIAR.AsyncState;

			try
			{
				Socket sockClient = sockListener.EndAccept( paAcceptIAR );
				ExSession session = new ExSession( sockClient );
				// Mono answers RemoteEndPoint with null once a receive has failed, so the peer is
				// kept for the reset notice.
				session.Endpoint = sockClient.RemoteEndPoint;

				if ( htSessionTable.Count >= MaxClient )
				{
					// The handler closes the rejected socket; it never enters the table.
					if ( OnServerFull != null )
					{
						OnServerFull( this, new ExNetEventArgs( session ) );
					}
				}
				else
				{
					lock ( htSessionTable.SyncRoot )
					{
						htSessionTable.Add( sockClient, session );
					}
					if ( OnClientConnect != null )
					{
						OnClientConnect( this, new ExNetEventArgs( session ) );
					}
					BeginReceive( sockClient, new byte[iReceiveBufferSize] );
				}

				sockListener.BeginAccept( new AsyncCallback( OnClientAccepted ), sockListener );
			}
			catch ( Exception e )
			{
				// Stop closes the listener, which ends the pending accept.
				if ( isListened )
				{
					MessageBox.Show( e.Message );
				}
			}
		}

		/// <summary>
		/// 开始接收一个客户端的数据, 每个客户端使用自己的缓冲区.
		/// </summary>
		private void BeginReceive( Socket paClient, byte[] paBuffer )
		{
			paClient.BeginReceive( paBuffer, 0, paBuffer.Length, SocketFlags.None, delegate( IAsyncResult iar ) { OnDataReceived( iar, paBuffer ); }, paClient );
		}

		/// <summary>
		/// 接收数据。
		/// </summary>
		protected virtual void OnDataReceived( IAsyncResult paReceiveIAR, byte[] paBuffer )
		{
			Socket sockReceiver = (Socket)paReceiveIAR.AsyncState;

			try
			{
				int iReceiveBytesLength = sockReceiver.EndReceive( paReceiveIAR );

				if ( iReceiveBytesLength == 0 ) //客户端已断开连接
				{
					CloseClient( sockReceiver, ExSession.ExitType.NormalExit );
				}
				else
				{
					byte[] bysReceiveBytes = new byte[iReceiveBytesLength];
					Buffer.BlockCopy( paBuffer, 0, bysReceiveBytes, 0, iReceiveBytesLength );
					if ( OnReceived != null )
					{
						// A fresh session carries the datagram, so the table session's Datagram,
						// which a continuous send uses, is left alone.
						ExSession ss = new ExSession( sockReceiver );
						ss.Datagram = bysReceiveBytes;
						OnReceived( this, new ExNetEventArgs( ss ) );
					}

					//开启下次数据监听委托
					BeginReceive( sockReceiver, paBuffer );
				}
			}
			catch ( SocketException )
			{
				CloseClient( sockReceiver, ExSession.ExitType.ExceptionExit );
			}
			catch ( ObjectDisposedException )
			{
			}
		}

		/// <summary>
		/// 回调函数，判断数据发送是否正确。
		/// </summary>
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
		/// 从会话表移除客户端, 报告OnClientClose, 然后关闭它的Socket.
		/// </summary>
		private void CloseClient( Socket paClient, ExSession.ExitType paExitType )
		{
			ExSession session;
			lock ( htSessionTable.SyncRoot )
			{
				session = (ExSession)htSessionTable[paClient];
				// Leaving the table first makes the zero-byte read that the close causes a no-op.
				htSessionTable.Remove( paClient );
			}
			if ( session == null )
			{
				return;
			}
			session.TypeOfExit = paExitType;
			if ( OnClientClose != null )
			{
				// The socket is still open here, so handlers can read its RemoteEndPoint.
				OnClientClose( this, new ExNetEventArgs( session ) );
			}
			session.Close();
		}

		public bool IsListened
		{
			get { return isListened; }
		}
	}
}
