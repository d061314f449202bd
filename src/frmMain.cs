/*
 * Hosts debugging tools as tabs. The toolbar picks a tool type, plus an IP and port for socket
 * tools, and btnAdd_Click builds the matching frmTool and embeds it in a new tab. The tab title
 * follows the tool's connection state through StatusChange. Closing a tab or the window calls
 * DisposeTool on the tools involved.
 */
using System;
using System.Windows.Forms;

namespace VelreNex
{
	/// <summary>
	/// 主窗体: 每个调试工具在自己的标签页中.
	/// </summary>
	public class frmMain : Form
	{
		private System.Windows.Forms.ToolStrip tsMain;
		private System.Windows.Forms.ToolStripComboBox cboToolType;
		private System.Windows.Forms.ToolStripLabel lblIP;
		private System.Windows.Forms.ToolStripTextBox txtIP;
		private System.Windows.Forms.ToolStripLabel lblPort;
		private System.Windows.Forms.ToolStripTextBox txtPort;
		private System.Windows.Forms.ToolStripButton btnAdd;
		private System.Windows.Forms.ToolStripButton btnClose;
		private System.Windows.Forms.TabControl tabTools;

		public frmMain()
		{
			InitializeComponent();
			// The combo lists the ToolType names, so btnAdd_Click can parse its Text straight back
			// into the enum.
			cboToolType.Items.AddRange( Enum.GetNames( typeof( ToolType ) ) );
			cboToolType.SelectedIndex = 0;
		}

		private void InitializeComponent()
		{
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.cboToolType = new System.Windows.Forms.ToolStripComboBox();
			this.lblIP = new System.Windows.Forms.ToolStripLabel();
			this.txtIP = new System.Windows.Forms.ToolStripTextBox();
			this.lblPort = new System.Windows.Forms.ToolStripLabel();
			this.txtPort = new System.Windows.Forms.ToolStripTextBox();
			this.btnAdd = new System.Windows.Forms.ToolStripButton();
			this.btnClose = new System.Windows.Forms.ToolStripButton();
			this.tabTools = new System.Windows.Forms.TabControl();
			this.tsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tsMain
			// 
			this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cboToolType,
            this.lblIP,
            this.txtIP,
            this.lblPort,
            this.txtPort,
            this.btnAdd,
            this.btnClose});
			this.tsMain.Location = new System.Drawing.Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new System.Drawing.Size(640, 25);
			this.tsMain.TabIndex = 0;
			// 
			// cboToolType
			// 
			this.cboToolType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboToolType.Name = "cboToolType";
			this.cboToolType.Size = new System.Drawing.Size(100, 25);
			// 
			// lblIP
			// 
			this.lblIP.Name = "lblIP";
			this.lblIP.Text = "IP地址:";
			// 
			// txtIP
			// 
			this.txtIP.Name = "txtIP";
			this.txtIP.Size = new System.Drawing.Size(100, 25);
			this.txtIP.TextBox.MinimumSize = new System.Drawing.Size(100, 0);
			this.txtIP.Text = "127.0.0.1";
			// 
			// lblPort
			// 
			this.lblPort.Name = "lblPort";
			this.lblPort.Text = "端口:";
			// 
			// txtPort
			// 
			this.txtPort.MaxLength = 5;
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(50, 25);
			this.txtPort.TextBox.MinimumSize = new System.Drawing.Size(50, 0);
			// 
			// btnAdd
			// 
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Text = "添加";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnClose
			// 
			this.btnClose.Name = "btnClose";
			this.btnClose.Text = "关闭";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// tabTools
			// 
			this.tabTools.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabTools.Location = new System.Drawing.Point(0, 25);
			this.tabTools.Name = "tabTools";
			this.tabTools.Size = new System.Drawing.Size(640, 495);
			this.tabTools.TabIndex = 1;
			// 
			// frmMain
			// 
			this.ClientSize = new System.Drawing.Size(640, 520);
			this.Controls.Add(this.tabTools);
			this.Controls.Add(this.tsMain);
			this.Name = "frmMain";
			this.Text = "VelreNex 串口/网络调试工具";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			ToolType type = (ToolType)Enum.Parse( typeof( ToolType ), cboToolType.Text );
			frmTool tool;
			string title;
			if ( type == ToolType.SerialPort )
			{
				frmAddSerial dlg = new frmAddSerial();
				if ( dlg.ShowDialog( this ) != DialogResult.OK )
				{
					return;
				}
				tool = new frmSerialTool( dlg.PortName, dlg.BaudRate, dlg.Parity, dlg.DataBit, dlg.StopBit, dlg.FlowCtrl );
				title = dlg.PortName;
			}
			else
			{
				// The port must be non-empty and pass IsNum; otherwise a message is shown and no
				// tab is added.
				if ( txtPort.Text.Length == 0 || !ExFunctions.GetInstance().IsNum( txtPort.Text ) )
				{
					MessageBox.Show( "请输入端口号!" );
					return;
				}
				tool = new frmSocketTool( type, txtIP.Text, Convert.ToInt32( txtPort.Text ) );
				title = type + " " + txtIP.Text + ":" + txtPort.Text;
			}

			TabPage page = new TabPage();
			page.Tag = tool;
			// A form must stop being top-level before it can sit inside a TabPage as a child
			// control.
			tool.TopLevel = false;
			tool.FormBorderStyle = FormBorderStyle.None;
			tool.Dock = DockStyle.Fill;
			page.Controls.Add( tool );
			StatusChangeHandler refresh = delegate { page.Text = title + ( tool.GetConnect() ? " (已连接)" : " (未连接)" ); };
			tool.StatusChange += refresh;
			refresh();
			tabTools.TabPages.Add( page );
			tabTools.SelectedTab = page;
			tool.Show();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			TabPage page = tabTools.SelectedTab;
			if ( page != null )
			{
				( (frmTool)page.Tag ).DisposeTool();
				// DisposeTool runs before the page is removed and disposed, so the tool releases
				// its port or sockets first.
				tabTools.TabPages.Remove( page );
				page.Dispose();
			}
		}

		private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Each open tool is disposed when the window closes, so no port or socket outlives it.
			foreach ( TabPage page in tabTools.TabPages )
			{
				( (frmTool)page.Tag ).DisposeTool();
			}
		}
	}
}
