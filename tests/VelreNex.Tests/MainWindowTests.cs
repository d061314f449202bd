/*
 * Drives frmMain by control name. The tests add socket tools of each type, refuse a non-numeric
 * port and close a tab. One checks that closing the window disposes every tool and frees a
 * listening server's port.
 */
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace VelreNex.Tests
{
	public class MainWindowTests
	{
		static frmMain Open()
		{
			var main = new frmMain();
			main.Show();
			return main;
		}

		/// <summary>
		/// Only the type and the port are set; the IP stays at the default 127.0.0.1.
		/// </summary>
		static void Add(frmMain main, string type, string port)
		{
			Ui.Get<ToolStripComboBox>(main, "cboToolType").Text = type;
			Ui.Get<ToolStripTextBox>(main, "txtPort").Text = port;
			Ui.Click(main, "btnAdd");
		}

		[Fact]
		public void AddsAToolInItsOwnTabAndClosesIt()
		{
			Ui.Run(() =>
			{
				var main = Open();
				var tabs = Ui.Get<TabControl>(main, "tabTools");
				Add(main, "TCPClient", "9000");
				Assert.Single(tabs.TabPages);
				// Title format is type, IP:port, then the connection state.
				Assert.Equal("TCPClient 127.0.0.1:9000 (未连接)", tabs.SelectedTab.Text);
				Assert.IsType<frmSocketTool>(tabs.SelectedTab.Tag);

				Ui.Click(main, "btnClose");
				Assert.Empty(tabs.TabPages);
				main.Close();
			});
		}

		[Fact]
		public void AddsEachSocketTypeInItsOwnTab()
		{
			Ui.Run(() =>
			{
				var main = Open();
				var tabs = Ui.Get<TabControl>(main, "tabTools");
				foreach (string type in new[] { "TCPServer", "TCPClient", "UDPServer", "UDPClient" })
					Add(main, type, "9001");
				Assert.Equal(new[] { "TCPServer", "TCPClient", "UDPServer", "UDPClient" },
					tabs.TabPages.Cast<TabPage>().Select(page => page.Text.Split(' ')[0]));
				main.Close();
			});
		}

		[Theory]
		[InlineData("")]
		[InlineData("80a")]
		public void APortThatIsNotANumberIsRefused(string port)
		{
			Ui.Run(() =>
			{
				var main = Open();
				// "" fails the length check and "80a" fails IsNum; MessageOf returns the message
				// shown, which must not be null.
				Assert.NotNull(Ui.MessageOf(() => Add(main, "TCPClient", port)));
				Assert.Empty(Ui.Get<TabControl>(main, "tabTools").TabPages);
				main.Close();
			});
		}

		[Fact]
		public void TheTabFollowsTheToolsStateAndClosingTheWindowDisposesEveryTool()
		{
			Ui.Run(() =>
			{
				var main = Open();
				var tabs = Ui.Get<TabControl>(main, "tabTools");
				Add(main, "TCPServer", "47160");
				var tool = (frmSocketTool)tabs.SelectedTab.Tag;
				Ui.Click(tool, "btnSocketConnect");
				Assert.Equal("TCPServer 127.0.0.1:47160 (已连接)", tabs.SelectedTab.Text);

				main.Close();
				Assert.False(tool.GetConnect());
				// After the window closes, nothing listens on 47160, so a connect is refused.
				Assert.Throws<SocketException>(() => Net.Connect("127.0.0.1", 47160));
			});
		}
	}
}
