using System.Net;
using System.Net.Sockets;
using System.Text;

namespace VelreNex.Tests
{
	/// <summary>The far end of a socket tool's connection, read while the message loop runs.</summary>
	static class Net
	{
		public static Socket Connect(string fromIp, int port)
		{
			var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket.Bind(new IPEndPoint(IPAddress.Parse(fromIp), 0));
			socket.Connect(IPAddress.Loopback, port);
			return socket;
		}

		/// <summary>Exactly count bytes, or what had come when the wait ran out.</summary>
		public static byte[] Read(Socket socket, int count)
		{
			Ui.WaitFor(() => socket.Available >= count);
			var buffer = new byte[System.Math.Min(count, socket.Available)];
			socket.Receive(buffer);
			return buffer;
		}

		public static string ReadText(Socket socket, int count)
		{
			return Encoding.ASCII.GetString(Read(socket, count));
		}

		/// <summary>True once the peer has closed its side (a read returns 0).</summary>
		public static bool SeesClose(Socket socket)
		{
			return Ui.WaitFor(() => socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
		}
	}
}
