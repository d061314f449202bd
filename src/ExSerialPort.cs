using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace VelreNex
{
	/// <summary>
	/// 串口: SerialPort 加上自己的接收线程, 每次读到数据时报告 SerialPortReceived.
	/// </summary>
	public class ExSerialPort : SerialPort
	{
		public delegate void SerialPortReceivedEventHandler( int receivedBytes, byte[] receivedBuffer );

		/// <summary>
		/// 接收到数据事件, 在接收线程上报告.
		/// </summary>
		public event SerialPortReceivedEventHandler SerialPortReceived;

		/// <summary>
		/// 接收线程; OpenPort 启动它, 端口关闭后它自行结束.
		/// </summary>
		private Thread thdReceive;

		/// <summary>
		/// ClosePort 取得两者: 端口不在读或写的中途关闭.
		/// </summary>
		private readonly object readLock = new object();
		private readonly object writeLock = new object();

		public ExSerialPort()
		{
			Timeout = 1000;
		}

		/// <summary>
		/// 打开串口并开始接收; 失败时提示, 串口保持关闭.
		/// </summary>
		public void OpenPort()
		{
			try
			{
				Open();
				// Mono never raises DataReceived, so the port reads on its own thread.
				thdReceive = new Thread( new ThreadStart( ReceiveLoop ) );
				thdReceive.IsBackground = true;
				thdReceive.Start();
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}

		/// <summary>
		/// 关闭串口, 接收线程随之结束.
		/// </summary>
		public void ClosePort()
		{
			try
			{
				lock ( readLock )
				lock ( writeLock )
				{
					Close();
				}
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}

		public void WritePort( byte[] buffer, int offset, int count )
		{
			try
			{
				// A send still under way when the port closes (a continuous send, an echo) is dropped.
				lock ( writeLock )
				{
					if ( IsOpen )
					{
						Write( buffer, offset, count );
					}
				}
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}

		private void ReceiveLoop()
		{
			byte[] bysReceiveBuffer = new byte[ReadBufferSize];
			// A thread left over from an earlier open ends once a newer one replaces it.
			while ( IsOpen && thdReceive == Thread.CurrentThread )
			{
				int iReceiveBytesLength;
				try
				{
					// The port is read only while it is open and holds bytes, under a lock that
					// ClosePort takes: a read still waiting on a closed port would take what comes
					// to the next file or socket that gets its descriptor.
					lock ( readLock )
					{
						iReceiveBytesLength = IsOpen && BytesToRead > 0 ? Read( bysReceiveBuffer, 0, bysReceiveBuffer.Length ) : 0;
					}
				}
				catch ( Exception )
				{
					// The port failed under the read.
					break;
				}
				if ( iReceiveBytesLength == 0 )
				{
					Thread.Sleep( 10 );
					continue;
				}
				byte[] bysReceiveBytes = new byte[iReceiveBytesLength];
				Buffer.BlockCopy( bysReceiveBuffer, 0, bysReceiveBytes, 0, iReceiveBytesLength );
				if ( SerialPortReceived != null )
				{
					SerialPortReceived( iReceiveBytesLength, bysReceiveBytes );
				}
			}
		}

		/// <summary>
		/// 超时时限(毫秒), 读写共用.
		/// </summary>
		public int Timeout
		{
			get { return ReadTimeout; }
			set
			{
				ReadTimeout = value;
				WriteTimeout = value;
			}
		}
	}
}
