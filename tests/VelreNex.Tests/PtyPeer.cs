using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace VelreNex.Tests
{
	/// <summary>
	/// The other end of the socat pty pair that test.sh starts (stubs/serial-pair.sh): the serial
	/// tool opens ToolEnd, the test reads and writes PeerEnd. Opened once, as a reader left on a
	/// closed pty would keep reading it.
	/// </summary>
	static class PtyPeer
	{
		public const string ToolEnd = "/dev/ttyUSB0";
		public const string PeerEnd = "/dev/ttyUSB1";

		static readonly List<byte> got = new List<byte>();
		static readonly FileStream stream = Open();

		static FileStream Open()
		{
			// A buffer of 1: Mono's FileStream would otherwise write back what it last read.
			var pty = new FileStream(PeerEnd, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
			var reader = new Thread(() =>
			{
				var buffer = new byte[4096];
				int n;
				while ((n = pty.Read(buffer, 0, buffer.Length)) > 0)
					lock (got)
						for (int i = 0; i < n; i++)
							got.Add(buffer[i]);
			});
			reader.IsBackground = true;
			reader.Start();
			return pty;
		}

		public static void Write(string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}

		/// <summary>Forgets what has come so far, after a short wait for stragglers.</summary>
		public static void Clear()
		{
			Ui.WaitFor(() => false, 100);
			lock (got)
				got.Clear();
		}

		/// <summary>Everything that has come, once at least count bytes have (or the wait ran out).</summary>
		public static string Read(int count, int timeoutMs = 5000)
		{
			Ui.WaitFor(() => { lock (got) return got.Count >= count; }, timeoutMs);
			lock (got)
			{
				string text = Encoding.ASCII.GetString(got.ToArray());
				got.Clear();
				return text;
			}
		}
	}
}
