/*
 * Captures the IP packets reaching one local address through a raw socket with receive-all
 * switched on, and raises OnReceivePacket with each packet wrapped in an ExIpPacket. The
 * constructor refuses to proceed on anything but Windows NT 5 or later, or for a user outside the
 * Administrators group. Start opens the socket and issues the first asynchronous receive into a
 * shared 65535-byte buffer. Each completion copies the bytes out, raises the event and issues the
 * next receive, so one receive is outstanding at a time until an error or Stop closes the socket.
 */
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;


namespace VelreNex
{
    public class ExSocketMonitor
    {

        /// <summary>
        /// SIO_RCVALL combines the input and vendor I/O control flags with code 1; Start passes it
        /// with an input value of 1 to turn receive-all on.
        /// </summary>
        const int IOC_VENDOR = 0x18000000;
        const int IOC_IN = unchecked(((int)0x80000000));
        const int SIO_RCVALL = IOC_IN | IOC_VENDOR | 1;

        /// <summary>
        /// Static, so the count is shared by every instance and never reset.
        /// </summary>
        private static int ippacketNum = 0;

        const int SECURITY_BUILTIN_DOMAIN_RID = 0x00000020;
        const int DOMAIN_ALIAS_RID_ADMINS = 0x00000220;


        private byte[] m_Buffer;
        private IPAddress m_IP;
        private Socket m_Monitor;

        [DllImport("advapi32.dll")]
        private extern static int AllocateAndInitializeSid(
            byte[] pIdentifierAuthority,
            byte nSubAuthorityCount,
            int dwSubAuthority0,
            int dwSubAuthority1,
            int dwSubAuthority2,
            int dwSubAuthority3,
            int dwSubAuthority4,
            int dwSubAuthority5,
            int dwSubAuthority6,
            int dwSubAuthority7,
            out IntPtr pSid);

        [DllImport("advapi32.dll")]
        private extern static int CheckTokenMembership(
            IntPtr TokenHandle,
            IntPtr SidToCheck, ref int IsMember);

        [DllImport("advapi32.dll")]
        private extern static IntPtr FreeSid(IntPtr pSid);

        public event NewPacketEventHandler OnReceivePacket;

        public ExSocketMonitor(IPAddress ip)
        {
            bool isWinTwoKPlus = Environment.OSVersion.Platform == System.PlatformID.Win32NT
                && Environment.OSVersion.Version.Major >= 5;
            if (!isWinTwoKPlus)
            {
                throw new System.NotSupportedException("This program requires Windows 2000, Windows XP or Windows .NET Server!");
            }
            bool isAdmin = IsUserAnAdmin();
            if (!isAdmin)
            {
                throw new NotSupportedException("This program can only be run by administrators!");
            }
            m_IP = ip;
            m_Buffer = new byte[65535];
        }

        ~ExSocketMonitor()
        {
            Stop();
        }

        private bool IsUserAnAdmin()
        {
            IntPtr AdministratorsGroup;
            byte[] NtAuthority = new byte[6];
            // The NT authority is a six-byte value with 5 in its last byte; with the two
            // sub-authorities that follow, it names the built-in Administrators group.
            NtAuthority[5] = 5; //SECURITY_NT_AUTHORITY
            int success = AllocateAndInitializeSid(
                NtAuthority, 2, SECURITY_BUILTIN_DOMAIN_RID,
                DOMAIN_ALIAS_RID_ADMINS, 0, 0, 0, 0, 0, 0,
                out AdministratorsGroup);
            if (success != 0)
            {
                // A zero token handle makes the check use the caller's own token; success is
                // reused to receive the membership flag, and is forced to 0 if the call itself
                // fails.
                if (CheckTokenMembership(IntPtr.Zero, AdministratorsGroup, ref success) == 0)
                {
                    success = 0;
                }
                FreeSid(AdministratorsGroup);
            }

            return (success != 0);
        }

        protected void OnNewPacketArrived(ExIpPacket packet)
        {
            // Counted even when no handler is attached.
            System.Threading.Interlocked.Increment(ref ippacketNum);
            if (OnReceivePacket != null)
                OnReceivePacket(this, packet);
        }

        private void OnPacketReceived(IAsyncResult ar)
        {
            try
            {
                int num = m_Monitor.EndReceive(ar);
                // Errors from building the packet or from handlers are swallowed so that receiving
                // continues.
                try
                {
                    if (m_Monitor != null)
                    {
                        // The packet is copied out because the same buffer goes straight back to
                        // the next receive.
                        byte[] tmpBuffer = new byte[num];
                        Array.Copy(Buffer, 0, tmpBuffer, 0, num);
                        OnNewPacketArrived(new ExIpPacket(tmpBuffer));
                    }
                }
                catch { }
                m_Monitor.BeginReceive(Buffer, 0, Buffer.Length, SocketFlags.None,
                    new AsyncCallback(OnPacketReceived), null);
            }
            catch (System.Exception ex)
            {
                // Any receive failure, including the one that follows Stop closing the socket,
                // ends monitoring.
                Stop();
            }
        }

        public void Start()
        {
            if (m_Monitor == null)
            {
                try
                {
                    m_Monitor = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.IP);
                    m_Monitor.Bind(new IPEndPoint(IP, 0));
                    m_Monitor.IOControl(SIO_RCVALL, BitConverter.GetBytes(1), null);
                    m_Monitor.BeginReceive(m_Buffer, 0, m_Buffer.Length,
                        SocketFlags.None, new AsyncCallback(OnPacketReceived), null);
                }
                catch (System.Exception ex)
                {
                    // Closed and reset so that a later Start can retry; the caller gets the error.
                    if (m_Monitor != null) m_Monitor.Close();
                    m_Monitor = null;
                    throw;
                }
            }
        }

        public void Stop()
        {
            if (m_Monitor != null)
            {
                m_Monitor.Close();
                m_Monitor = null;
            }
        }

        protected byte[] Buffer
        {
            get
            {
                return m_Buffer;
            }
        }
        public IPAddress IP
        {
            get
            {
                return m_IP;
            }
        }

        public int IpPacketNum
        {
            get
            {
                return ippacketNum;
            }
        }

    }
}
