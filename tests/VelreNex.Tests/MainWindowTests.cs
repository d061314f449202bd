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
				Assert.Equal("TCPClient 127.0.0.1:9000 (未连接)", tabs.SelectedTab.Text);
				Assert.IsType<frmSocketTool>(tabs.SelectedTab.Tag);

				Ui.Click(main, "btnClose");
				Assert.Empty(tabs.TabPages);
				main.Close();
			});
		}
	}
}
