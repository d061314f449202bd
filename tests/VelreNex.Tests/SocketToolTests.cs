/*
 * Exercises the socket tool form over loopback for each tool type: TCP client, TCP server, UDP
 * client and UDP server. Each test runs on the UI thread through Ui.Run and drives the form only
 * through its private controls: it sets check boxes and numbers, types text and clicks buttons. It
 * then checks what real sockets on the other end see and what the receive box shows. Tests wait by
 * pumping the message loop, so background workers can report back to the form. Each test uses its
 * own ports, so a port left in use by one test cannot break another.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace VelreNex.Tests
{
	public class SocketToolTests : IDisposable
	{
		/// <summary>
		/// The form under test, set by Open and disposed after each test; null until Open runs.
		/// </summary>
		frmSocketTool tool;

		frmSocketTool Open(ToolType type, int port)
		{
			tool = new frmSocketTool(type, "127.0.0.1", port);
			tool.Show();
			return tool;
		}

		/// <summary>
		/// Disposal is queued onto the UI thread because that thread owns the form. The IsDisposed
		/// check skips tests that already called DisposeTool.
		/// </summary>
		public void Dispose()
		{
			Ui.Run(() => { if (tool != null && !tool.IsDisposed) tool.DisposeTool(); });
		}

		/// <summary>
		/// The connect button's caption shows the tool's state, so tests assert on it after each
		/// click.
		/// </summary>
		string Button { get { return Ui.Get<Button>(tool, "btnSocketConnect").Text; } }
		string Received { get { return Ui.Get<RichTextBox>(tool, "rtfSocketReceive").Text; } }
		ComboBox Targets { get { return Ui.Get<ComboBox>(tool, "cboTarget"); } }

		void Check(string box, bool on)
		{
			Ui.Get<CheckBox>(tool, box).Checked = on;
		}

		/// <summary>
		/// The hex flag and the text are set before the click, so the send handler reads both.
		/// </summary>
		void Send(string text, bool hex)
		{
			Check("chkSendHex", hex);
			Ui.Get<RichTextBox>(tool, "rtfSocketSend").Text = text;
			Ui.Click(tool, "btnSocketSend");
		}

		void WaitUntilShown(string text)
		{
			// Waits up to the default 5000 ms; on failure the message carries the whole receive
			// box for diagnosis.
			Assert.True(Ui.WaitFor(() => Received.Contains(text)), "not shown: " + text + "\n" + Received);
		}

		[Fact]
		public void TcpClientConnectsSendsReceivesEchoesAndDisconnects()
		{
			Ui.Run(() =>
			{
				var listener = new TcpListener(IPAddress.Loopback, 47110);
				listener.Start();
				Open(ToolType.TCPClient, 47110);
				Ui.Click(tool, "btnSocketConnect");
				Assert.Equal("断开连接", Button);
				Assert.True(tool.GetConnect());
				// The click above has already connected, so the pending connection is accepted
				// here. Stopping the listener afterwards frees the port but leaves the accepted
				// socket open.
				Socket server = listener.AcceptSocket();
				listener.Stop();

				Send("01 02 ab", true);
				// With hex on, "01 02 ab" is sent as the bytes 1, 2 and 0xAB. The lowercase hex
				// digits are accepted, and the spaces only separate bytes.
				Assert.Equal(new byte[] { 1, 2, 0xAB }, Net.Read(server, 3));

				Check("chkSocketReturn", true);
				server.Send(Encoding.ASCII.GetBytes("hi"));
				// Hex display is on here, so "hi" appears as its ASCII codes 68 69. The regex then
				// checks the time stamp that precedes each received line.
				WaitUntilShown("68 69");
				Assert.Matches(new Regex(@"\[\d\d:\d\d:\d\d \d{3}\] 68 69"), Received);
				Assert.Equal("hi", Net.ReadText(server, 2));

				Check("chkIsHexShow", false);
				server.Send(Encoding.ASCII.GetBytes("text"));
				WaitUntilShown("] text");
				Assert.Equal("text", Net.ReadText(server, 4));

				Ui.Click(tool, "btnSocketConnect");
				Assert.Equal("开始连接", Button);
				Assert.False(tool.GetConnect());
				Assert.True(Net.SeesClose(server));
			});
		}

		[Fact]
		public void TcpClientSendsContinuouslyAtTheIntervalUntilUnchecked()
		{
			Ui.Run(() =>
			{
				var listener = new TcpListener(IPAddress.Loopback, 47111);
				listener.Start();
				Open(ToolType.TCPClient, 47111);
				Ui.Click(tool, "btnSocketConnect");
				Socket server = listener.AcceptSocket();
				listener.Stop();

				// With a 20 ms interval the text repeats; reading 8 characters proves "ab" went
				// out at least four times.
				Check("chkSocketAuto", true);
				Ui.Get<NumericUpDown>(tool, "numSocketDelay").Value = 20;
				Send("ab", false);
				Assert.Equal("abababab", Net.ReadText(server, 8));
				Check("chkSocketAuto", false);
				var worker = Ui.Get<System.ComponentModel.BackgroundWorker>(tool, "bgwSocketComm");
				// Unchecking auto send must let the background worker finish; the group box
				// caption then reports a send total.
				Assert.True(Ui.WaitFor(() => !worker.IsBusy));
				Assert.Contains("发送区  总计发送:(", Ui.Get<GroupBox>(tool, "grpSocketSend").Text);
			});
		}

		[Theory]
		[InlineData(false, "正常关闭")]
		[InlineData(true, "异常关闭")]
		public void TcpClientReportsTheServerLeaving(bool reset, string notice)
		{
			Ui.Run(() =>
			{
				var listener = new TcpListener(IPAddress.Loopback, reset ? 47112 : 47113);
				listener.Start();
				Open(ToolType.TCPClient, reset ? 47112 : 47113);
				Ui.Click(tool, "btnSocketConnect");
				Socket server = listener.AcceptSocket();
				listener.Stop();
				// A zero linger timeout makes Close reset the connection instead of closing it
				// gracefully. That is what selects between the two notices.
				if (reset)
					server.LingerState = new LingerOption(true, 0);
				server.Close();

				WaitUntilShown("服务器断开连接");
				Assert.Contains(notice, Received);
				Assert.Equal("开始连接", Button);
			});
		}

		void Listen(int port, int maxClients)
		{
			Open(ToolType.TCPServer, port);
			// numMaxSocket is the client limit for a server; in Bind the same control holds the
			// local UDP port.
			Ui.Get<NumericUpDown>(tool, "numMaxSocket").Value = maxClients;
			Ui.Click(tool, "btnSocketConnect");
			Assert.Equal("停止侦听", Button);
		}

		[Fact]
		public void TcpServerListsClientsSendsReceivesEchoesSwappedAndStops()
		{
			Ui.Run(() =>
			{
				Listen(47120, 7);
				Assert.True(tool.GetConnect());
				// Each client connects from its own loopback address because the server keys
				// sessions by IP.
				Socket client = Net.Connect("127.0.0.2", 47120);
				Assert.True(Ui.WaitFor(() => Targets.Items.Count == 1));
				Assert.Equal(client.LocalEndPoint.ToString(), Targets.Text);

				Send("05 06", true);
				Assert.Equal(new byte[] { 5, 6 }, Net.Read(client, 2));

				Check("chkSocketReturn", true);
				client.Send(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 });
				WaitUntilShown("00 01 02 03 04 05 06 07");
				// With echo on, the server sends back 0..7 with the pairs 3,4 and 5,6 traded:
				// 0,1,2,5,6,3,4,7.
				Assert.Equal(new byte[] { 0, 1, 2, 5, 6, 3, 4, 7 }, Net.Read(client, 8));

				client.Close();
				WaitUntilShown("客户端断开连接");
				Assert.Contains("正常关闭", Received);
				Assert.Empty(Targets.Items);

				Ui.Click(tool, "btnSocketConnect");
				Assert.Equal("开始侦听", Button);
				Assert.False(tool.GetConnect());
				// Once listening stops, a new connection to the port is refused.
				Assert.Throws<SocketException>(() => Net.Connect("127.0.0.2", 47120));
			});
		}

		[Fact]
		public void TcpServerRefusesClientsPastItsCapacity()
		{
			Ui.Run(() =>
			{
				Listen(47121, 1);
				Socket first = Net.Connect("127.0.0.2", 47121);
				Assert.True(Ui.WaitFor(() => Targets.Items.Count == 1));
				// The limit is 1, so this client from a new IP is turned away and closed, while
				// the first still receives sends.
				Socket second = Net.Connect("127.0.0.3", 47121);

				WaitUntilShown("服务器已满");
				Assert.True(Net.SeesClose(second));
				Assert.Single(Targets.Items);
				Send("07", true);
				Assert.Equal(new byte[] { 7 }, Net.Read(first, 1));
			});
		}

		[Fact]
		public void TcpServerReplacesTheSessionOfAnIpThatConnectsAgain()
		{
			Ui.Run(() =>
			{
				Listen(47122, 7);
				Socket old = Net.Connect("127.0.0.2", 47122);
				Assert.True(Ui.WaitFor(() => Targets.Items.Count == 1));
				Socket other = Net.Connect("127.0.0.3", 47122);
				Socket again = Net.Connect("127.0.0.2", 47122);

				Assert.True(Net.SeesClose(old));
				Assert.True(Ui.WaitFor(() => Targets.Items.Count == 2));
				Assert.Contains(again.LocalEndPoint.ToString(), Received);
				Assert.DoesNotContain(old.LocalEndPoint, Targets.Items.Cast<object>());
				Assert.Contains(other.LocalEndPoint, Targets.Items.Cast<object>());

			// Targets holds endpoint objects, so the item is picked by Equals on the client's
			// local endpoint. Sending then reaches only that client.
			Targets.SelectedItem = Targets.Items.Cast<object>().First(item => item.Equals(other.LocalEndPoint));
			Send("09", true);
			Assert.Equal(new byte[] { 9 }, Net.Read(other, 1));
			Assert.Equal(0, again.Available);
			});
		}

		[Fact]
		public void TcpServerReportsAClientReset()
		{
			Ui.Run(() =>
			{
				Listen(47123, 7);
				Socket client = Net.Connect("127.0.0.2", 47123);
				Assert.True(Ui.WaitFor(() => Targets.Items.Count == 1));
				client.LingerState = new LingerOption(true, 0);
				client.Close();

				WaitUntilShown("异常关闭");
				Assert.Empty(Targets.Items);
			});
		}

		[Fact]
		public void TcpServerContinuousSendKeepsItsBytesWhileDataArrives()
		{
			Ui.Run(() =>
			{
				Listen(47124, 7);
				Socket client = Net.Connect("127.0.0.2", 47124);
				Assert.True(Ui.WaitFor(() => Targets.Items.Count == 1));
				Check("chkSocketAuto", true);
				Ui.Get<NumericUpDown>(tool, "numSocketDelay").Value = 20;
				Send("AA", true);
				client.Send(new byte[] { 0xBB });
				WaitUntilShown("BB");

				// Data arriving during auto send must not replace the bytes being repeated; only
				// 0xAA is read back.
				Assert.Equal(new byte[] { 0xAA, 0xAA, 0xAA, 0xAA }, Net.Read(client, 4));
				Check("chkSocketAuto", false);
			});
		}

		[Fact]
		public void TcpServerShowsABindErrorAndStaysStopped()
		{
			Ui.Run(() =>
			{
				var taken = new TcpListener(IPAddress.Loopback, 47125);
				taken.Start();
				Open(ToolType.TCPServer, 47125);

				// Binding a port that is already taken raises a dialog. MessageOf closes it and
				// returns its text, which must not be null.
				Assert.NotNull(Ui.MessageOf(() => Ui.Click(tool, "btnSocketConnect")));
				Assert.Equal("开始侦听", Button);
				Assert.False(tool.GetConnect());
				taken.Stop();
			});
		}

		void Bind(ToolType type, int port, int localPort)
		{
			Open(type, port);
			// Here numMaxSocket is the local port the tool binds, while port is the peer it sends
			// to.
			Ui.Get<NumericUpDown>(tool, "numMaxSocket").Value = localPort;
			Ui.Click(tool, "btnSocketConnect");
			Assert.Equal("释放端口", Button);
		}

		/// <summary>
		/// Binds the port with address reuse off. Mono turns it on, and UDP sockets that all have it
		/// may share a port, so only such a bind shows whether the port is taken.
		/// </summary>
		static Socket BindWithoutReuse(int port)
		{
			var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
			socket.Bind(new IPEndPoint(IPAddress.Any, port));
			return socket;
		}

		[Fact]
		public void UdpClientBindsSendsReceivesEchoesAndReleases()
		{
			Ui.Run(() =>
			{
				var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47131));
				Bind(ToolType.UDPClient, 47131, 47130);

				Send("hi", false);
				Assert.True(Ui.WaitFor(() => peer.Available > 0));
				var from = new IPEndPoint(IPAddress.Any, 0);
				Assert.Equal("hi", Encoding.ASCII.GetString(peer.Receive(ref from)));
				// The datagram's source port proves the tool sent from the port it bound.
				Assert.Equal(47130, from.Port);

				Check("chkSocketReturn", true);
				peer.Send(Encoding.ASCII.GetBytes("yo"), 2, new IPEndPoint(IPAddress.Loopback, 47130));
				WaitUntilShown("79 6F");
				Assert.True(Ui.WaitFor(() => peer.Available > 0));
				Assert.Equal("yo", Encoding.ASCII.GetString(peer.Receive(ref from)));

				Ui.Click(tool, "btnSocketConnect");
				Assert.Equal("绑定端口", Button);
				peer.Close();
			});
		}

		[Fact]
		public void AUdpBindThatFailedOnceThenWorksHandsEachDatagramOnce()
		{
			Ui.Run(() =>
			{
				Socket taken = BindWithoutReuse(47137);
				var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47139));
				Open(ToolType.UDPClient, 47139);
				Ui.Get<NumericUpDown>(tool, "numMaxSocket").Value = 47137;
				// This first bind fails on the taken port; the retry on 47138 must succeed.
				Assert.NotNull(Ui.MessageOf(() => Ui.Click(tool, "btnSocketConnect")));
				Ui.Get<NumericUpDown>(tool, "numMaxSocket").Value = 47138;
				Ui.Click(tool, "btnSocketConnect");
				Assert.Equal("释放端口", Button);

				Check("chkSocketReturn", true);
				peer.Send(new byte[] { 1 }, 1, new IPEndPoint(IPAddress.Loopback, 47138));
				Assert.True(Ui.WaitFor(() => peer.Available > 0));
				// A condition that is never true turns WaitFor into a 200 ms pumped pause. It
				// leaves time for any extra echo to arrive before exactly one is counted.
				Ui.WaitFor(() => false, 200);
				var from = new IPEndPoint(IPAddress.Any, 0);
				peer.Receive(ref from);
				Assert.Equal(0, peer.Available);
				taken.Close();
				peer.Close();
			});
		}

		[Fact]
		public void UdpServerSendsToTheBroadcastAddress()
		{
			Ui.Run(() =>
			{
				var listener = new UdpClient(new IPEndPoint(IPAddress.Any, 47141));
				// The listener is bound to Any so that it also receives datagrams sent to the
				// broadcast address.
				Bind(ToolType.UDPServer, 47141, 47140);

				Send("ff 01", true);
				Assert.True(Ui.WaitFor(() => listener.Available > 0));
				var from = new IPEndPoint(IPAddress.Any, 0);
				Assert.Equal(new byte[] { 0xFF, 1 }, listener.Receive(ref from));
				Assert.Equal(47140, from.Port);

				Ui.Click(tool, "btnSocketConnect");
				listener.Close();
			});
		}

		[Fact]
		public void LogsWhatTheSocketToolSendsAndReceives()
		{
			Ui.Run(() =>
			{
				// The log file is named after the tool type and today's date. It is deleted first
				// so the text read back comes from this test alone.
				string log = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "UDPClient_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
				System.IO.File.Delete(log);
				var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47133));
				Bind(ToolType.UDPClient, 47133, 47132);
				Check("chkRecordLog", true);

				Send("0102", true);
				Assert.True(Ui.WaitFor(() => peer.Available > 0));
				peer.Send(new byte[] { 0x0F }, 1, new IPEndPoint(IPAddress.Loopback, 47132));
				WaitUntilShown("0F");
				string text = System.IO.File.ReadAllText(log);
				// Logged bytes are hex, each followed by a space, after a send or receive label.
				Assert.Contains("发送数据:01 02 ", text);
				Assert.Contains("接收数据:0F ", text);
				peer.Close();
			});
		}

		[Fact]
		public void ClosingAUdpToolReleasesItsPortAndEndsItsContinuousSend()
		{
			Ui.Run(() =>
			{
				var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47135));
				Bind(ToolType.UDPClient, 47135, 47134);
				Check("chkSocketAuto", true);
				Ui.Get<NumericUpDown>(tool, "numSocketDelay").Value = 1;
				Send("ab", false);
				Assert.True(Ui.WaitFor(() => peer.Available > 0));

				tool.DisposeTool();
				// After DisposeTool, datagrams already queued are drained. A further quiet 200 ms
				// must bring nothing more.
				Ui.WaitFor(() => false, 100);
				var from = new IPEndPoint(IPAddress.Any, 0);
				while (peer.Available > 0)
					peer.Receive(ref from);
				Ui.WaitFor(() => false, 200);
				Assert.Equal(0, peer.Available);
				// Binding without address reuse throws unless the closed tool released port 47134.
				BindWithoutReuse(47134).Close();
				peer.Close();
			});
		}

		[Fact]
		public void UdpKeepsReceivingAfterAReceiveHandlerFails()
		{
			Ui.Run(() =>
			{
				var udp = new ExUdp();
				int calls = 0;
				// The first handler call throws; the second datagram must still be delivered, so
				// the count reaches 2.
				udp.OnReceived += (sender, e) => { if (++calls == 1) throw new InvalidOperationException("handler"); };
				udp.UdpBindIpEndPoint(IPAddress.Loopback, 47136);
				var peer = new UdpClient();
				var to = new IPEndPoint(IPAddress.Loopback, 47136);

				// The handler's exception surfaces as a dialog whose text carries the exception
				// message.
				Assert.Equal("Udp recv err:handler", Ui.MessageOf(() => peer.Send(new byte[] { 1 }, 1, to)));
				peer.Send(new byte[] { 2 }, 1, to);
				Assert.True(Ui.WaitFor(() => calls == 2));
				udp.UdpDispose();
				peer.Close();
			});
		}
	}
}
