/*
 * Tests ExTcpClient and ExCoder over loopback TCP. A sent file must arrive as a frame that
 * SaveFile writes back unchanged, and a file of 16 MiB or more must pack whole while another
 * stream holds it open. The client must also notice when the server closes gracefully or resets.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace VelreNex.Tests
{
	public class FileFrameTests
	{
		[Fact]
		public void SendFileSendsTheFrameThatSaveFileWritesBack()
		{
			Ui.Run(() =>
			{
				string dir = Path.Combine(Path.GetTempPath(), "velrenex-frame");
				Directory.CreateDirectory(dir);
				string source = Path.Combine(dir, "data.bin");
				// 70000 bytes, larger than 65536, so the content does not fit in one 64K buffer.
				byte[] content = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
				File.WriteAllBytes(source, content);

				var listener = new TcpListener(IPAddress.Loopback, 47150);
				listener.Start();
				var client = new ExTcpClient(new ExCoder(ExCoder.EncodingMothod.UTF8), dir);
				client.Connect(IPAddress.Loopback, 47150);
				Socket server = listener.AcceptSocket();
				listener.Stop();
				Assert.True(Ui.WaitFor(() => client.IsConnected));

				client.SendFile(source);
				// The expected frame is 5 leading bytes, the name and the content: 5 + 8 + 70000 =
				// 70013.
				int length = 5 + "data.bin".Length + content.Length;
				var frame = new byte[length];
				int got = 0;
				// Reads until the whole frame is in, or until no more bytes come within the wait.
				while (got < length && Ui.WaitFor(() => server.Available > 0))
					got += server.Receive(frame, got, length - got, SocketFlags.None);

				// The test expects 'f', the name length 8, then 1, 17, 112, which is 70000 read
				// big-endian (65536 + 17*256 + 112).
				Assert.Equal(new byte[] { (byte)'f', 8, 1, 17, 112 }, frame.Take(5));
				Assert.Equal("data.bin", Encoding.UTF8.GetString(frame, 5, 8));
				string copy = Path.Combine(dir, "copy.bin");
				new ExCoder(ExCoder.EncodingMothod.UTF8).SaveFile(copy, frame);
				Assert.Equal(content, File.ReadAllBytes(copy));
				client.Disconnect();
			});
		}

		[Fact]
		public void AFileOf16MiBOrMoreHeldOpenForReadingIsPackedAndSavedWhole()
		{
			Ui.Run(() =>
			{
				string dir = Path.Combine(Path.GetTempPath(), "velrenex-frame");
				Directory.CreateDirectory(dir);
				string source = Path.Combine(dir, "big.bin");
				// 16*1024*1024 + 3 = 16777219, above 16777215, the largest value three bytes can
				// hold.
				byte[] content = Enumerable.Range(0, 16 * 1024 * 1024 + 3).Select(i => (byte)i).ToArray();
				File.WriteAllBytes(source, content);
				var coder = new ExCoder(ExCoder.EncodingMothod.UTF8);
				byte[] frame;
				// The FileStream holds the file open with FileShare.Read while GetFileBytes reads
				// it.
				using (new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
					frame = coder.GetFileBytes(source);

				Assert.NotNull(frame);
				string copy = Path.Combine(dir, "big-copy.bin");
				coder.SaveFile(copy, frame);
				Assert.True(content.SequenceEqual(File.ReadAllBytes(copy)));
			});
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TheClientIsNoLongerConnectedOnceTheServerLeaves(bool reset)
		{
			Ui.Run(() =>
			{
				// Each case gets its own port so that the two runs cannot collide.
				var listener = new TcpListener(IPAddress.Loopback, reset ? 47151 : 47152);
				listener.Start();
				var client = new ExTcpClient(new ExCoder(ExCoder.EncodingMothod.UTF8), "");
				client.Connect(IPAddress.Loopback, reset ? 47151 : 47152);
				Socket server = listener.AcceptSocket();
				listener.Stop();
				Assert.True(Ui.WaitFor(() => client.IsConnected));
				if (reset)
					server.LingerState = new LingerOption(true, 0);
				server.Close();

				Assert.True(Ui.WaitFor(() => !client.IsConnected));
			});
		}
	}
}
