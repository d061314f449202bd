using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace VelreNex
{
    public class ExUdp
    {
        /// <summary>
        /// Created once per instance. After UdpDispose closes it, it cannot be bound again.
        /// </summary>
        public Socket UdpClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        /// <summary>
        /// 增加事件消息
        /// </summary>
        public event NetEvent OnReceived;

        public const int iReceiveBufferSize = 1024;
        /// <summary>
        /// Shared by every receive. Each datagram is copied out before the next receive is posted,
        /// because that receive overwrites it.
        /// </summary>
        public byte[] bysReceiveBuffer = new byte[iReceiveBufferSize];

        /// <summary>
        /// 是否已绑定
        /// </summary>
        private bool isBind = false;
        /// <summary>
        /// 对方的终结点
        /// </summary>
        private EndPoint RemoteEndpoint;
        private ExSession UdpClientSession;

        /// <summary>
        /// 接收数据函数--异步
        /// </summary>
        /// <param name="paOnReceivedIAR"></param>
        protected virtual void OnDataReceived(IAsyncResult paOnReceivedIAR)
        {
            try
            {
                Socket socket = (Socket)paOnReceivedIAR.AsyncState;
                // RemoteEndpoint is passed by ref and comes back as the sender's address.
                int MESSAGE_SIZE = socket.EndReceiveFrom(paOnReceivedIAR, ref RemoteEndpoint);
                UdpClientSession = new ExSession(socket);
                byte[] bytesDgram = new byte[MESSAGE_SIZE];
                System.Buffer.BlockCopy(bysReceiveBuffer, 0, bytesDgram, 0, MESSAGE_SIZE);
                if (OnReceived != null)
                {
                    UdpClientSession.RemoteSocket = UdpClientSocket;
                    UdpClientSession.Endpoint = RemoteEndpoint;
                    UdpClientSession.Datagram = bytesDgram;
                    // Runs on a thread-pool I/O thread, before the next receive is posted. A slow
                    // handler delays further datagrams, and UI work needs Invoke.
                    OnReceived(this, new ExNetEventArgs(UdpClientSession));
                }
                // Re-ABeginReceiveFrom, so that it keeps Listening for the remote host.  
                //主动监听,准备接收下一个数据包  
                socket.BeginReceiveFrom(bysReceiveBuffer, 0, bysReceiveBuffer.Length, SocketFlags.None, ref RemoteEndpoint, new AsyncCallback(OnDataReceived), socket);
            }
            catch (Exception ex)
            {
                // The error that UdpDispose causes by closing the socket (disposed, or 10004
                // interrupted under Mono) ends receiving and is not reported. Any other error, from a
                // handler or a reset reported for an earlier send, is reported and receiving goes on.
                if (!(ex is ObjectDisposedException) && !(ex is SocketException && ((SocketException)ex).ErrorCode == 10004))
                {
                    try
                    {
                        UdpClientSocket.BeginReceiveFrom(bysReceiveBuffer, 0, bysReceiveBuffer.Length, SocketFlags.None, ref RemoteEndpoint, new AsyncCallback(OnDataReceived), UdpClientSocket);
                    }
                    catch (ObjectDisposedException)
                    { }
                    MessageBox.Show("Udp recv err:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 后台异步向对方发送数据完成
        /// </summary>
        /// <param name="SendIarResult"></param>
        protected virtual void OnDataSent(IAsyncResult SendIarResult)
        {
            try
            {
                Socket
                    s = (Socket)SendIarResult.AsyncState;

                s.EndSendTo(SendIarResult);
            }
            catch (Exception ex)
            {
                // A send still completing when UdpDispose closes the socket ends with a disposed
                // error; like the receive, it is not reported.
                if (!(ex is ObjectDisposedException))
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// 开启UDP服务,绑定IP和端口
        /// </summary>
        /// <param name="BindIP"></param>
        /// <param name="BindPort"></param>
        public virtual void UdpBindIpEndPoint(IPAddress BindIP, int BindPort)
        {
            try
            {
                IPEndPoint ipep = new IPEndPoint(BindIP, BindPort);//指定接收数据的本地主机地址和端口 
                
                //绑定后去监视才会生效
                UdpClientSocket.Bind(ipep); //使用IP终结点信息开启数据监听
                isBind = true;
                // The local endpoint only gives ReceiveFrom an IPv4-typed endpoint; every
                // completed receive replaces it with the sender.
                RemoteEndpoint = ipep;//监听终结点
                //开始异步接收数据
                UdpClientSocket.BeginReceiveFrom(bysReceiveBuffer, 0, bysReceiveBuffer.Length, SocketFlags.None, ref RemoteEndpoint, new AsyncCallback(OnDataReceived), UdpClientSocket);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        ///销毁监听
        /// </summary>
        public virtual void UdpDispose()
        {
            try
            {
                UdpClientSocket.Close();
                UdpClientSession = null;
                isBind = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 发送UDP数据
        /// </summary>
        /// <param name="paRemoteEndPoint"></param>
        /// <param name="paBytesSend"></param>
        public virtual void UdpSendBytes(EndPoint paRemoteEndPoint, byte[] paBytesSend)
        {
            // An empty array sends nothing. A null array throws here, outside the try.
            if (paBytesSend.Length > 0)
            {
                try
                {
                    UdpClientSocket.BeginSendTo(paBytesSend, 0, paBytesSend.Length, SocketFlags.None, paRemoteEndPoint, new AsyncCallback(OnDataSent), UdpClientSocket);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// socket 设置
        /// </summary>
        public void UdpSetSocketOptions()
        {
            // Broadcast must be enabled before sending to a broadcast address, otherwise SendTo
            // fails.
            UdpClientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
        }

        public bool IsBind
        {
            get { return isBind; }
        }

        public ExSession RemoteSession
        {
            get { return UdpClientSession; }
        }
    }
}
