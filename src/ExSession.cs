/*
 * Holds one remote client's socket with its endpoint, latest datagram and exit type, which callers
 * set through plain properties. Close shuts the socket down, then closes it.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace VelreNex
{
	/// <summary>
	/// 客户端会话: 一个远程Socket, 它的终结点和最近的数据报.
	/// </summary>
	public class ExSession
	{
		/// <summary>
		/// 会话退出类型.
		/// </summary>
		public enum ExitType
		{
			NormalExit,
			ExceptionExit
		}

		private Socket sckRemote;
		private EndPoint epRemote;
		private byte[] bysDatagram;
		private ExitType exitType;

		public ExSession( Socket paSocket )
		{
			sckRemote = paSocket;
		}

		/// <summary>
		/// 关闭会话; 未连接或已关闭的Socket不报错.
		/// </summary>
		public void Close()
		{
			// Shutdown throws on a socket that is not connected or is already closed; the
			// exception is swallowed so that the Close below still runs.
			try
			{
				sckRemote.Shutdown( SocketShutdown.Both );
			}
			catch ( Exception )
			{
			}
			sckRemote.Close();
		}

		public Socket RemoteSocket
		{
			get { return sckRemote; }
			set { sckRemote = value; }
		}

		public EndPoint Endpoint
		{
			get { return epRemote; }
			set { epRemote = value; }
		}

		public byte[] Datagram
		{
			get { return bysDatagram; }
			set { bysDatagram = value; }
		}

		public ExitType TypeOfExit
		{
			get { return exitType; }
			set { exitType = value; }
		}
	}
}
