/*
 * Tests frmSerialTool over a pty pair: the tool opens PtyPeer.ToolEnd while the test writes and
 * reads PtyPeer.PeerEnd. Each test runs on the UI thread through Ui.Run and opens the tool through
 * Open or the main window, and Dispose disposes it afterwards. Controls are reached by name with
 * Ui.Get and driven by setting values and clicking. Results are read from the peer, the receive
 * box's text and colors, group box captions, the port's lines and the log file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace VelreNex.Tests
{
	public class SerialToolTests : IDisposable
	{
		frmSerialTool tool;

		void Open(string flowCtrl = "None")
		{
			// Drops bytes left from an earlier test, so later Read calls see only this test's
			// traffic.
			PtyPeer.Clear();
			// Arguments are port, baud rate, parity, data bits, stop bits and flow control, all as
			// strings.
			tool = new frmSerialTool(PtyPeer.ToolEnd, "115200", "None", "8", "1", flowCtrl);
			tool.Show();
			Ui.Click(tool, "btnOpenPort");
			// The button caption switches to 关闭串口 only once the port is open.
			Assert.Equal("关闭串口", Ui.Get<Button>(tool, "btnOpenPort").Text);
		}

		public void Dispose()
		{
			// Runs on the UI thread and skips a tool that closing the main window has already
			// disposed.
			Ui.Run(() => { if (!tool.IsDisposed) tool.DisposeTool(); });
		}

		ExSerialPort Port { get { return Ui.Get<ExSerialPort>(tool, "exSerialPort"); } }
		RichTextBox Received { get { return Ui.Get<RichTextBox>(tool, "rtfSerialReceive"); } }

		void Check(string box, bool on)
		{
			Ui.Get<CheckBox>(tool, box).Checked = on;
		}

		void Send(string text, bool hex)
		{
			Check("chkSendHex", hex);
			Ui.Get<RichTextBox>(tool, "rtfSerialSend").Text = text;
			Ui.Click(tool, "btnSerialSend");
		}

		void WaitUntilShown(string text)
		{
			// The failure message carries the whole receive text for diagnosis.
			Assert.True(Ui.WaitFor(() => Received.Text.Contains(text)), "not shown: " + text + "\n" + Received.Text);
		}

		Color ColorOf(string text)
		{
			// Selects the first occurrence of the text and reads its color.
			Received.Select(Received.Text.IndexOf(text), text.Length);
			return Received.SelectionColor;
		}

		[Fact]
		public void MainWindowAddsASerialToolWithTheDialogsChoices()
		{
			Ui.Run(() =>
			{
				PtyPeer.Clear();
				var main = new frmMain();
				main.Show();
				Ui.Get<ToolStripComboBox>(main, "cboToolType").Text = "SerialPort";
				string ports = null, defaults = null;
				// AnswerDialog clicks Add and hands the modal frmAddSerial to the callback, which
				// records the port list and defaults, then accepts with the chosen port and 9600.
				Ui.AnswerDialog(() => Ui.Click(main, "btnAdd"), form =>
				{
					var dialog = (frmAddSerial)form;
					ports = string.Join(",", Ui.Get<ComboBox>(dialog, "cboCOM").Items.Cast<object>());
					defaults = string.Join(",", dialog.BaudRate, dialog.DataBit, dialog.StopBit, dialog.Parity, dialog.FlowCtrl);
					dialog.PortName = PtyPeer.ToolEnd;
					dialog.BaudRate = "9600";
					Ui.Click(dialog, "btnOk");
				});
				Assert.Contains(PtyPeer.ToolEnd, ports);
				Assert.Contains(PtyPeer.PeerEnd, ports);
				Assert.Equal("115200,8,1,None,None", defaults);

				var tabs = Ui.Get<TabControl>(main, "tabTools");
				tool = Assert.IsType<frmSerialTool>(tabs.SelectedTab.Tag);
				Assert.Equal(PtyPeer.ToolEnd + " (未连接)", tabs.SelectedTab.Text);
				Ui.Click(tool, "btnOpenPort");
				Assert.Equal(PtyPeer.ToolEnd + " (已连接)", tabs.SelectedTab.Text);
				// The baud rate picked in the dialog reaches the opened port.
				Assert.Equal(9600, Port.BaudRate);

				Ui.Click(tool, "btnOpenPort");
				Assert.Equal("打开串口", Ui.Get<Button>(tool, "btnOpenPort").Text);
				Assert.Equal(PtyPeer.ToolEnd + " (未连接)", tabs.SelectedTab.Text);
				main.Close();
			});
		}

		[Fact]
		public void SendsTextAndHexOnceAndContinuouslyWithAGreyEchoAndCounters()
		{
			Ui.Run(() =>
			{
				Open();
				Send("hello", false);
				Assert.Equal("hello", PtyPeer.Read(5));
				// Sent data is echoed after a tab in gray.
				WaitUntilShown("\thello");
				Assert.Equal(Color.Gray, ColorOf("hello"));
				// The caption counts sends and bytes: one send of 5 bytes.
				Assert.True(Ui.WaitFor(() => Ui.Get<GroupBox>(tool, "grpSerialSend").Text == "发送区  总计发送:(1)次  共5字节"));

				// Hex "41 42 0a" goes out as 'A', 'B', '\n', and the echo shows it uppercased as
				// "41 42 0A ".
				Send("41 42 0a", true);
				Assert.Equal("AB\n", PtyPeer.Read(3));
				WaitUntilShown("41 42 0A ");

				var worker = Ui.Get<System.ComponentModel.BackgroundWorker>(tool, "bgwSerialCommunication");
				// The worker must be idle before a continuous send can start.
				Assert.True(Ui.WaitFor(() => !worker.IsBusy));
				Check("chkSerialAuto", true);
				Ui.Get<NumericUpDown>(tool, "numSerialDelay").Value = 20;
				Send("5A", true);
				// 0x5A is 'Z'; at a 20 ms delay at least four arrive, and more may, hence
				// Substring.
				Assert.Equal("ZZZZ", PtyPeer.Read(4).Substring(0, 4));
				Check("chkSerialAuto", false);
				Assert.True(Ui.WaitFor(() => !worker.IsBusy));
			});
		}

		[Fact]
		public void ReceivesTimestampedBlueLinesInHexOrTextWithCountersAndClears()
		{
			Ui.Run(() =>
			{
				Open();
				PtyPeer.Write("AB");
				WaitUntilShown("41 42 ");
				// A received line is "[HH:mm:ss fff] ", a tab, the hex bytes each followed by a
				// space, then a newline.
				Assert.Matches(new Regex(@"^\[\d\d:\d\d:\d\d \d{3}\] \t41 42 \n"), Received.Text);
				Assert.Equal(Color.Blue, ColorOf("41 42"));
				// One receive of 2 bytes.
				Assert.True(Ui.WaitFor(() => Ui.Get<GroupBox>(tool, "grpSerialReceive").Text == "接收区  总计接收:(1)次  共2字节"));

				// Unchecking hex display shows received bytes as text.
				Check("chkIsHexShow", false);
				PtyPeer.Write("xyz");
				WaitUntilShown("\txyz");

				Ui.Click(tool, "btnClearCount");
				Assert.Equal("接收区", Ui.Get<GroupBox>(tool, "grpSerialReceive").Text);
				Ui.Click(tool, "btnClearRData");
				Assert.Equal("", Received.Text);

				PtyPeer.Write("again");
				WaitUntilShown("again");
				// The receive box's right-click menu item ClearAll also empties it.
				Ui.RightClickMenu(tool, "rtfSerialReceive_MouseDown", Received, "RightPopMenu", "ClearAll");
				Assert.Equal("", Received.Text);
			});
		}

		[Fact]
		public void EchoesWhatArrivesWhenOriginalReturnIsChecked()
		{
			Ui.Run(() =>
			{
				Open();
				Check("chkReturn", true);
				PtyPeer.Write("ping");
				// With chkReturn checked, received bytes are sent straight back.
				Assert.Equal("ping", PtyPeer.Read(4));
				WaitUntilShown("70 69 6E 67 ");
				// The echo is counted as a send of 4 bytes.
				Assert.True(Ui.WaitFor(() => Ui.Get<GroupBox>(tool, "grpSerialSend").Text == "发送区  总计发送:(1)次  共4字节"));
			});
		}

		[Fact]
		public void ModemAsyncSendsTheCommandsAndEchoesOnlyAfterConnect()
		{
			Ui.Run(() =>
			{
				Open();
				Check("chkAsyModem", true);
				// Turning on the modem raises DTR and RTS; on this pty pair CD and CTS follow
				// them.
				Assert.True(Port.DtrEnable && Port.RtsEnable);
				Assert.True(Port.CDHolding && Port.CtsHolding);

				Ui.Click(tool, "btnAsyn");
				// Three commands, each ending in '\r': 4 + 6 + 7 = 17 bytes.
				Assert.Equal("atz\ratM=0\ratS0=1\r", PtyPeer.Read(17));

				Check("chkIsHexShow", false);
				Check("chkReturn", true);
				PtyPeer.Write("early");
				WaitUntilShown("early");
				// Before CONNECT, incoming data is shown but not echoed, so nothing arrives within
				// 500 ms.
				Assert.Equal("", PtyPeer.Read(1, 500));

				PtyPeer.Write("\r\nCONNECT 115200\r\n");
				WaitUntilShown("CONNECT 115200");
				PtyPeer.Write("data");
				// After the CONNECT line, echoing starts.
				Assert.Equal("data", PtyPeer.Read(4));

				// "+++" drops DTR and RTS for 200 ms.
				PtyPeer.Write("+++");
				Assert.True(Ui.WaitFor(() => !Port.DtrEnable && !Port.RtsEnable));
				Assert.True(Ui.WaitFor(() => Port.DtrEnable && Port.RtsEnable));
				// "+++" is still echoed once the lines come back up.
				Assert.Equal("+++", PtyPeer.Read(3));

				// CD and CTS follow DTR and RTS: with the lines down nothing is echoed.
				Port.DtrEnable = false;
				PtyPeer.Write("late");
				WaitUntilShown("late");
				// With DTR low the data is shown but not echoed.
				Assert.Equal("", PtyPeer.Read(1, 500));
			});
		}

		[Fact]
		public void ModemAddsACarriageReturnToWhatItSends()
		{
			Ui.Run(() =>
			{
				Open();
				Check("chkAsyModem", true);
				Send("AT", false);
				// In modem mode a '\r' is added whether the data is typed as text or as hex; 41 54
				// is "AT".
				Assert.Equal("AT\r", PtyPeer.Read(3));
				var worker = Ui.Get<System.ComponentModel.BackgroundWorker>(tool, "bgwSerialCommunication");
				Assert.True(Ui.WaitFor(() => !worker.IsBusy));
				Send("41 54", true);
				Assert.Equal("AT\r", PtyPeer.Read(3));
			});
		}

		[Fact]
		public void AWhitespaceOnlyPacketIsNeitherShownNorEchoed()
		{
			Ui.Run(() =>
			{
				Open();
				Check("chkIsHexShow", false);
				Check("chkReturn", true);
				PtyPeer.Write(" \r\n");
				// The 3 bytes are counted but neither shown nor echoed.
				Assert.True(Ui.WaitFor(() => Ui.Get<GroupBox>(tool, "grpSerialReceive").Text.Contains("共3字节")));
				Assert.Equal("", Received.Text);
				Assert.Equal("", PtyPeer.Read(1, 500));
			});
		}

		[Fact]
		public void ClosingTheToolWhileItSendsAndEchoesEndsTheSendingWithoutAnError()
		{
			Ui.Run(() =>
			{
				Open();
				Check("chkReturn", true);
				Check("chkSerialAuto", true);
				Ui.Get<NumericUpDown>(tool, "numSerialDelay").Value = 10;
				Send("5A", true);
				PtyPeer.Write("ping");
				// Waits until the continuous Z sends and the echo are both flowing before the tool
				// is closed.
				PtyPeer.Read(8);
				// The sender and the echo now wait for the UI thread, which closes the tool.
				System.Threading.Thread.Sleep(50);
				tool.DisposeTool();
				PtyPeer.Clear();
				// After closing, nothing more reaches the peer within 300 ms.
				Assert.Equal("", PtyPeer.Read(1, 300));
			});
		}

		[Fact]
		public void AClosedPortIsNotReadUnderItsDescriptorAnyMore()
		{
			Ui.Run(() =>
			{
				Open();
				// The port's descriptor number, read from a private field of its stream.
				int fd = Ui.Get<int>(Port.BaseStream, "fd");
				// The second click closes the port.
				Ui.Click(tool, "btnOpenPort");

				// The socket that gets the closed port's descriptor keeps what is sent to it, also
				// once a read left on the port would have timed out (Timeout, 1000 ms).
				var sockets = new List<UdpClient>();
				// Opens UDP sockets until one is handed the same descriptor number, giving up
				// after 20.
				do sockets.Add(new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)));
				while ((int)sockets.Last().Client.Handle != fd && sockets.Count < 20);
				var reused = sockets.Last();
				Assert.Equal(fd, (int)reused.Client.Handle);
				// The socket sends one byte to itself. It must still hold the byte after 1200 ms,
				// longer than the 1000 ms timeout, so no read left on the closed port took it.
				reused.Send(new byte[] { 1 }, 1, (IPEndPoint)reused.Client.LocalEndPoint);
				Ui.WaitFor(() => false, 1200);
				Assert.Equal(1, reused.Available);
				sockets.ForEach(socket => socket.Close());
			});
		}

		[Theory]
		[InlineData("None", Handshake.None)]
		[InlineData("RTS", Handshake.RequestToSend)]
		[InlineData("RtsXOnOff", Handshake.RequestToSendXOnXOff)]
		[InlineData("XOnXOff", Handshake.XOnXOff)]
		public void EachFlowControlChoiceOpensThePortWithItsHandshake(string choice, Handshake handshake)
		{
			Ui.Run(() =>
			{
				Open(choice);
				// Each flow-control name opens the port with the Handshake listed beside it.
				Assert.Equal(handshake, Port.Handshake);
			});
		}

		[Fact]
		public void APortThatCannotOpenShowsWhyAndStaysClosed()
		{
			Ui.Run(() =>
			{
				tool = new frmSerialTool("/dev/ttyUSB9", "115200", "None", "8", "1", "None");
				tool.Show();
				// /dev/ttyUSB9 is not part of the pair, so the open fails with a message and the
				// button keeps its 打开串口 caption.
				Assert.NotNull(Ui.MessageOf(() => Ui.Click(tool, "btnOpenPort")));
				Assert.Equal("打开串口", Ui.Get<Button>(tool, "btnOpenPort").Text);
				Assert.False(tool.GetConnect());
			});
		}

		[Fact]
		public void LogsWhatIsSentAndReceived()
		{
			Ui.Run(() =>
			{
				// The log file is named from the last part of the port path plus the date.
				string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "ttyUSB0_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
				File.Delete(log);
				Open();
				Check("chkRecordLog", true);
				Send("hi", false);
				Assert.Equal("hi", PtyPeer.Read(2));
				PtyPeer.Write("yo");
				WaitUntilShown("79 6F ");
				string text = File.ReadAllText(log);
				Assert.Contains("发送数据:hi", text);
				// Sent data is logged as typed; received data is logged in hex as shown.
				Assert.Contains("接收数据:79 6F ", text);
			});
		}

		[Fact]
		public void HexWithALetterOutsideAsciiIsRefusedAndNothingIsSent()
		{
			Ui.Run(() =>
			{
				Open();
				// 书 (U+4E66) has the low byte of 'f'.
				Assert.Equal("输入的十六进制数错!", Ui.MessageOf(() => Send("41 书", true)));
				// The refused hex sends nothing.
				Assert.Equal("", PtyPeer.Read(1, 300));
			});
		}

		[Fact]
		public void AFailedOpenThenAnOpenHandsEachPacketOnlyOnce()
		{
			Ui.Run(() =>
			{
				PtyPeer.Clear();
				tool = new frmSerialTool("/dev/ttyUSB9", "115200", "None", "8", "1", "None");
				tool.Show();
				Assert.NotNull(Ui.MessageOf(() => Ui.Click(tool, "btnOpenPort")));
				// The port name is changed after the failed open, then the port is opened again.
				tool.PortName = PtyPeer.ToolEnd;
				Ui.Click(tool, "btnOpenPort");
				Check("chkReturn", true);

				PtyPeer.Write("ping");
				Assert.Equal("ping", PtyPeer.Read(4));
				// "ping" comes back exactly once: a second echo would show up within 300 ms.
				Assert.Equal("", PtyPeer.Read(1, 300));
			});
		}
	}
}
