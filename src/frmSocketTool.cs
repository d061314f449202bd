/*
 * Runs one of four socket modes in a WinForms panel, TCP client, TCP server, UDP server or UDP
 * client, chosen by the ToolType given to the constructor, which then lays out the controls for
 * that mode. The connect button's caption is the connection state: each click picks a branch by
 * caption, acts, and changes the caption only if the library reports success. A send click builds
 * SendBuffer and picks exSession or ipEndPoint, then a BackgroundWorker sends it once, or
 * repeatedly while isAutoSend stays true. Library callbacks arrive off the UI thread and re-run
 * themselves through Invoke before they touch controls, the shared counters, the log and the
 * optional echo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Runtime.CompilerServices;

namespace VelreNex
{
	public class frmSocketTool : frmTool
	{
		private System.Windows.Forms.Button btnSocketConnect;
		private System.Windows.Forms.Button btnSocketSend;
		private System.Windows.Forms.ComboBox cboTarget;
		private System.Windows.Forms.CheckBox chkSocketAuto;
		private System.Windows.Forms.CheckBox chkSocketReturn;
		private System.Windows.Forms.ToolStripMenuItem ClearAll;
		private System.Windows.Forms.GroupBox grpSocketReceive;
		private System.Windows.Forms.GroupBox grpSocketSend;
		private System.Windows.Forms.Label lblMS;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.Label lblSocketCapability;
		private System.Windows.Forms.Label lblSocketDelay;
		private System.Windows.Forms.Label lblTarget;
		private System.Windows.Forms.Panel pnlSocketSendR;
		private System.Windows.Forms.ContextMenuStrip RightPopMenu;
		private System.Windows.Forms.RichTextBox rtfSocketReceive;
		private System.Windows.Forms.RichTextBox rtfSocketSend;
		private System.Windows.Forms.SplitContainer SocketCommSplit;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkIsHexShow;
		private System.Windows.Forms.CheckBox chkSendHex;
		private System.Windows.Forms.Label lblStatusInfo;
		private System.Windows.Forms.NumericUpDown numMaxSocket;
		private System.Windows.Forms.Label lblOtherPort;
		private System.Windows.Forms.NumericUpDown numSocketDelay;
		private System.Windows.Forms.Button btnClearCount;
		private System.Windows.Forms.Button btnClearRData;
		private System.Windows.Forms.CheckBox chkRecordLog;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Backing delegate for StatusChange, invoked directly after a successful connect,
		/// disconnect, listen or stop-listen and when the server drops; every call checks it for
		/// null since there may be no subscriber.
		/// </summary>
		private StatusChangeHandler statusChangeHandler;
		private ToolType toolType;
		/// <summary>
		/// Written by btnSocketSend_Click and read by the worker on every pass; the click returns
		/// early while the worker is busy, so the buffer does not change under a running send.
		/// </summary>
		private byte[] SendBuffer;
		/// <summary>
		/// SentCount and SentDataCount are raised both by the worker thread and by echo replies on
		/// the UI thread; all four counters are reset only by btnClearCount_Click.
		/// </summary>
		private int SentCount;
		private int ReceivedCount;
		private int SentDataCount;
		private int ReceivedDataCount;
		private string ipAddress;
		/// <summary>
		/// Remote port for the TCP client and UDP client, listen port for the TCP server; UDP
		/// binding takes its local port from numMaxSocket instead.
		/// </summary>
		private int port;
		/// <summary>
		/// Loop condition of the worker; cleared by disconnecting, stopping, unchecking auto-send,
		/// DisposeTool, a server drop, or the close of the targeted session.
		/// </summary>
		private bool isAutoSend;
		/// <summary>
		/// Starts true, is set false just before a client connect and back to true by the
		/// server-disconnect callback, so the connect click can tell whether the link dropped
		/// during its wait.
		/// </summary>
		private bool isServerDisconnected = true;
		private IPEndPoint ipEndPoint;
		/// <summary>
		/// Assigned only when auto-send is checked at send time; the worker sleeps for at least 1
		/// ms whatever its value.
		/// </summary>
		private int DelayMs;
		/// <summary>
		/// 1 after a right click on the receive box, 2 after one on the send box; picks which box
		/// the context menu's ClearAll empties.
		/// </summary>
		private int ClickPosition;
		private BackgroundWorker bgwSocketComm;
		/// <summary>
		/// The TCP server session that sends go to, matched from cboTarget's text at send time.
		/// </summary>
		private ExSession exSession;
		private ExTcpClient exTcpClient;
		private ExTcpServer exTcpServer;
		private ExUdp exUdp;

		#region Constants
		private const int PROTOCOL_TCPACTIVE = 0;
		private const int PROTOCOL_TCPPASSIVE = 1;
		private const int PROTOCOL_UDPBROADCAST = 3;
		private const int PROTOCOL_UDPP2P = 2;
		#endregion
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.RightPopMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ClearAll = new System.Windows.Forms.ToolStripMenuItem();
			this.SocketCommSplit = new System.Windows.Forms.SplitContainer();
			this.grpSocketReceive = new System.Windows.Forms.GroupBox();
			this.rtfSocketReceive = new System.Windows.Forms.RichTextBox();
			this.chkIsHexShow = new System.Windows.Forms.CheckBox();
			this.grpSocketSend = new System.Windows.Forms.GroupBox();
			this.rtfSocketSend = new System.Windows.Forms.RichTextBox();
			this.pnlSocketSendR = new System.Windows.Forms.Panel();
			this.numSocketDelay = new System.Windows.Forms.NumericUpDown();
			this.lblMS = new System.Windows.Forms.Label();
			this.chkSocketAuto = new System.Windows.Forms.CheckBox();
			this.lblSocketDelay = new System.Windows.Forms.Label();
			this.btnSocketSend = new System.Windows.Forms.Button();
			this.chkSendHex = new System.Windows.Forms.CheckBox();
			this.lblSocketCapability = new System.Windows.Forms.Label();
			this.btnSocketConnect = new System.Windows.Forms.Button();
			this.chkSocketReturn = new System.Windows.Forms.CheckBox();
			this.cboTarget = new System.Windows.Forms.ComboBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.lblTarget = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnClearRData = new System.Windows.Forms.Button();
			this.btnClearCount = new System.Windows.Forms.Button();
			this.lblOtherPort = new System.Windows.Forms.Label();
			this.numMaxSocket = new System.Windows.Forms.NumericUpDown();
			this.lblStatusInfo = new System.Windows.Forms.Label();
			this.chkRecordLog = new System.Windows.Forms.CheckBox();
			this.RightPopMenu.SuspendLayout();
			this.SocketCommSplit.Panel1.SuspendLayout();
			this.SocketCommSplit.Panel2.SuspendLayout();
			this.SocketCommSplit.SuspendLayout();
			this.grpSocketReceive.SuspendLayout();
			this.grpSocketSend.SuspendLayout();
			this.pnlSocketSendR.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSocketDelay)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numMaxSocket)).BeginInit();
			this.SuspendLayout();
			// 
			// RightPopMenu
			// 
			this.RightPopMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ClearAll});
			this.RightPopMenu.Name = "RightPopMenu";
			this.RightPopMenu.Size = new System.Drawing.Size(95, 26);
			this.RightPopMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.RightPopMenu_ItemClicked);
			// 
			// ClearAll
			// 
			this.ClearAll.Name = "ClearAll";
			this.ClearAll.Size = new System.Drawing.Size(94, 22);
			this.ClearAll.Tag = "ClearAll";
			this.ClearAll.Text = "清除";
			// 
			// SocketCommSplit
			// 
			this.SocketCommSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SocketCommSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.SocketCommSplit.Location = new System.Drawing.Point(0, 106);
			this.SocketCommSplit.Name = "SocketCommSplit";
			this.SocketCommSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// SocketCommSplit.Panel1
			// 
			this.SocketCommSplit.Panel1.Controls.Add(this.grpSocketReceive);
			// 
			// SocketCommSplit.Panel2
			// 
			this.SocketCommSplit.Panel2.Controls.Add(this.grpSocketSend);
			this.SocketCommSplit.Size = new System.Drawing.Size(616, 361);
			this.SocketCommSplit.SplitterDistance = 209;
			this.SocketCommSplit.TabIndex = 2;
			// 
			// grpSocketReceive
			// 
			this.grpSocketReceive.BackColor = System.Drawing.Color.White;
			this.grpSocketReceive.Controls.Add(this.rtfSocketReceive);
			this.grpSocketReceive.Controls.Add(this.chkIsHexShow);
			this.grpSocketReceive.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpSocketReceive.Location = new System.Drawing.Point(0, 0);
			this.grpSocketReceive.Name = "grpSocketReceive";
			this.grpSocketReceive.Size = new System.Drawing.Size(616, 209);
			this.grpSocketReceive.TabIndex = 0;
			this.grpSocketReceive.TabStop = false;
			this.grpSocketReceive.Text = "接收区";
			// 
			// rtfSocketReceive
			// 
			this.rtfSocketReceive.BackColor = System.Drawing.Color.White;
			this.rtfSocketReceive.ContextMenuStrip = this.RightPopMenu;
			this.rtfSocketReceive.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtfSocketReceive.ForeColor = System.Drawing.Color.Black;
			this.rtfSocketReceive.Location = new System.Drawing.Point(3, 17);
			this.rtfSocketReceive.Name = "rtfSocketReceive";
			this.rtfSocketReceive.ReadOnly = true;
			this.rtfSocketReceive.Size = new System.Drawing.Size(610, 189);
			this.rtfSocketReceive.TabIndex = 1;
			this.rtfSocketReceive.Text = "";
			this.rtfSocketReceive.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rtfSocketReceive_MouseDown);
			this.rtfSocketReceive.TextChanged += new System.EventHandler(this.rtfSocketReceive_TextChanged);
			// 
			// chkIsHexShow
			// 
			this.chkIsHexShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.chkIsHexShow.AutoSize = true;
			this.chkIsHexShow.Checked = true;
			this.chkIsHexShow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIsHexShow.Location = new System.Drawing.Point(546, 3);
			this.chkIsHexShow.Name = "chkIsHexShow";
			this.chkIsHexShow.Size = new System.Drawing.Size(66, 16);
			this.chkIsHexShow.TabIndex = 16;
			this.chkIsHexShow.Text = "HEX显示";
			this.chkIsHexShow.UseVisualStyleBackColor = true;
			// 
			// grpSocketSend
			// 
			this.grpSocketSend.BackColor = System.Drawing.Color.White;
			this.grpSocketSend.Controls.Add(this.rtfSocketSend);
			this.grpSocketSend.Controls.Add(this.pnlSocketSendR);
			this.grpSocketSend.Controls.Add(this.chkSendHex);
			this.grpSocketSend.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpSocketSend.Location = new System.Drawing.Point(0, 0);
			this.grpSocketSend.Name = "grpSocketSend";
			this.grpSocketSend.Size = new System.Drawing.Size(616, 148);
			this.grpSocketSend.TabIndex = 0;
			this.grpSocketSend.TabStop = false;
			this.grpSocketSend.Text = "发送区";
			// 
			// rtfSocketSend
			// 
			this.rtfSocketSend.BackColor = System.Drawing.Color.White;
			this.rtfSocketSend.ContextMenuStrip = this.RightPopMenu;
			this.rtfSocketSend.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtfSocketSend.ForeColor = System.Drawing.Color.Black;
			this.rtfSocketSend.Location = new System.Drawing.Point(3, 17);
			this.rtfSocketSend.Name = "rtfSocketSend";
			this.rtfSocketSend.Size = new System.Drawing.Size(479, 128);
			this.rtfSocketSend.TabIndex = 1;
			this.rtfSocketSend.Text = "";
			this.rtfSocketSend.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rtfSocketSend_MouseDown);
			// 
			// pnlSocketSendR
			// 
			this.pnlSocketSendR.Controls.Add(this.numSocketDelay);
			this.pnlSocketSendR.Controls.Add(this.lblMS);
			this.pnlSocketSendR.Controls.Add(this.chkSocketAuto);
			this.pnlSocketSendR.Controls.Add(this.lblSocketDelay);
			this.pnlSocketSendR.Controls.Add(this.btnSocketSend);
			this.pnlSocketSendR.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlSocketSendR.Location = new System.Drawing.Point(482, 17);
			this.pnlSocketSendR.Name = "pnlSocketSendR";
			this.pnlSocketSendR.Size = new System.Drawing.Size(131, 128);
			this.pnlSocketSendR.TabIndex = 0;
			// 
			// numSocketDelay
			// 
			this.numSocketDelay.Location = new System.Drawing.Point(36, 32);
			this.numSocketDelay.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.numSocketDelay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numSocketDelay.Name = "numSocketDelay";
			this.numSocketDelay.Size = new System.Drawing.Size(50, 21);
			this.numSocketDelay.TabIndex = 2;
			this.numSocketDelay.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			// 
			// lblMS
			// 
			this.lblMS.AutoSize = true;
			this.lblMS.Location = new System.Drawing.Point(92, 36);
			this.lblMS.Name = "lblMS";
			this.lblMS.Size = new System.Drawing.Size(17, 12);
			this.lblMS.TabIndex = 15;
			this.lblMS.Text = "MS";
			// 
			// chkSocketAuto
			// 
			this.chkSocketAuto.AutoSize = true;
			this.chkSocketAuto.Location = new System.Drawing.Point(7, 12);
			this.chkSocketAuto.Name = "chkSocketAuto";
			this.chkSocketAuto.Size = new System.Drawing.Size(72, 16);
			this.chkSocketAuto.TabIndex = 10;
			this.chkSocketAuto.Text = "连续发送";
			this.chkSocketAuto.UseVisualStyleBackColor = true;
			this.chkSocketAuto.CheckedChanged += new System.EventHandler(this.chkSocketAuto_CheckedChanged);
			// 
			// lblSocketDelay
			// 
			this.lblSocketDelay.AutoSize = true;
			this.lblSocketDelay.Location = new System.Drawing.Point(6, 36);
			this.lblSocketDelay.Name = "lblSocketDelay";
			this.lblSocketDelay.Size = new System.Drawing.Size(29, 12);
			this.lblSocketDelay.TabIndex = 8;
			this.lblSocketDelay.Text = "间隔";
			// 
			// btnSocketSend
			// 
			this.btnSocketSend.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.btnSocketSend.Location = new System.Drawing.Point(8, 59);
			this.btnSocketSend.Name = "btnSocketSend";
			this.btnSocketSend.Size = new System.Drawing.Size(118, 60);
			this.btnSocketSend.TabIndex = 5;
			this.btnSocketSend.Text = "发送数据";
			this.btnSocketSend.UseVisualStyleBackColor = true;
			this.btnSocketSend.Click += new System.EventHandler(this.btnSocketSend_Click);
			// 
			// chkSendHex
			// 
			this.chkSendHex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.chkSendHex.AutoSize = true;
			this.chkSendHex.Checked = true;
			this.chkSendHex.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSendHex.Location = new System.Drawing.Point(546, 0);
			this.chkSendHex.Name = "chkSendHex";
			this.chkSendHex.Size = new System.Drawing.Size(66, 16);
			this.chkSendHex.TabIndex = 17;
			this.chkSendHex.Text = "HEX发送";
			this.chkSendHex.UseVisualStyleBackColor = true;
			// 
			// lblSocketCapability
			// 
			this.lblSocketCapability.Location = new System.Drawing.Point(191, 50);
			this.lblSocketCapability.Name = "lblSocketCapability";
			this.lblSocketCapability.Size = new System.Drawing.Size(79, 16);
			this.lblSocketCapability.TabIndex = 13;
			this.lblSocketCapability.Text = "客户端数量:";
			this.lblSocketCapability.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblSocketCapability.Visible = false;
			// 
			// btnSocketConnect
			// 
			this.btnSocketConnect.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.btnSocketConnect.Location = new System.Drawing.Point(7, 45);
			this.btnSocketConnect.Name = "btnSocketConnect";
			this.btnSocketConnect.Size = new System.Drawing.Size(173, 47);
			this.btnSocketConnect.TabIndex = 8;
			this.btnSocketConnect.Text = "开始连接";
			this.btnSocketConnect.UseVisualStyleBackColor = true;
			this.btnSocketConnect.Click += new System.EventHandler(this.btnSocketConnect_Click);
			// 
			// chkSocketReturn
			// 
			this.chkSocketReturn.AutoSize = true;
			this.chkSocketReturn.Location = new System.Drawing.Point(201, 80);
			this.chkSocketReturn.Name = "chkSocketReturn";
			this.chkSocketReturn.Size = new System.Drawing.Size(72, 16);
			this.chkSocketReturn.TabIndex = 5;
			this.chkSocketReturn.Text = "原包返回";
			this.chkSocketReturn.UseVisualStyleBackColor = true;
			// 
			// cboTarget
			// 
			this.cboTarget.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTarget.DropDownWidth = 118;
			this.cboTarget.ForeColor = System.Drawing.Color.Maroon;
			this.cboTarget.FormattingEnabled = true;
			this.cboTarget.Location = new System.Drawing.Point(253, 17);
			this.cboTarget.Name = "cboTarget";
			this.cboTarget.Size = new System.Drawing.Size(167, 20);
			this.cboTarget.TabIndex = 14;
			this.cboTarget.SelectedIndexChanged += new System.EventHandler(this.cboTarget_SelectedIndexChanged);
			// 
			// lblPort
			// 
			this.lblPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPort.AutoSize = true;
			this.lblPort.ForeColor = System.Drawing.Color.Black;
			this.lblPort.Location = new System.Drawing.Point(411, 81);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(83, 12);
			this.lblPort.TabIndex = 13;
			this.lblPort.Text = "本地端口:0000";
			// 
			// lblTarget
			// 
			this.lblTarget.AutoSize = true;
			this.lblTarget.ForeColor = System.Drawing.Color.Black;
			this.lblTarget.Location = new System.Drawing.Point(198, 22);
			this.lblTarget.Name = "lblTarget";
			this.lblTarget.Size = new System.Drawing.Size(53, 12);
			this.lblTarget.TabIndex = 15;
			this.lblTarget.Text = "目标机: ";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.White;
			this.groupBox1.Controls.Add(this.chkRecordLog);
			this.groupBox1.Controls.Add(this.btnClearRData);
			this.groupBox1.Controls.Add(this.btnClearCount);
			this.groupBox1.Controls.Add(this.lblOtherPort);
			this.groupBox1.Controls.Add(this.numMaxSocket);
			this.groupBox1.Controls.Add(this.lblStatusInfo);
			this.groupBox1.Controls.Add(this.lblSocketCapability);
			this.groupBox1.Controls.Add(this.cboTarget);
			this.groupBox1.Controls.Add(this.chkSocketReturn);
			this.groupBox1.Controls.Add(this.btnSocketConnect);
			this.groupBox1.Controls.Add(this.lblTarget);
			this.groupBox1.Controls.Add(this.lblPort);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(616, 106);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Socket状态";
			// 
			// btnClearRData
			// 
			this.btnClearRData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClearRData.Location = new System.Drawing.Point(513, 45);
			this.btnClearRData.Name = "btnClearRData";
			this.btnClearRData.Size = new System.Drawing.Size(90, 23);
			this.btnClearRData.TabIndex = 30;
			this.btnClearRData.Text = "清空接收区";
			this.btnClearRData.UseVisualStyleBackColor = true;
			this.btnClearRData.Click += new System.EventHandler(this.btnClearRData_Click);
			// 
			// btnClearCount
			// 
			this.btnClearCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClearCount.Location = new System.Drawing.Point(513, 14);
			this.btnClearCount.Name = "btnClearCount";
			this.btnClearCount.Size = new System.Drawing.Size(90, 23);
			this.btnClearCount.TabIndex = 22;
			this.btnClearCount.Text = "清空统计信息";
			this.btnClearCount.UseVisualStyleBackColor = true;
			this.btnClearCount.Click += new System.EventHandler(this.btnClearCount_Click);
			// 
			// lblOtherPort
			// 
			this.lblOtherPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblOtherPort.AutoSize = true;
			this.lblOtherPort.ForeColor = System.Drawing.Color.Black;
			this.lblOtherPort.Location = new System.Drawing.Point(511, 81);
			this.lblOtherPort.Name = "lblOtherPort";
			this.lblOtherPort.Size = new System.Drawing.Size(83, 12);
			this.lblOtherPort.TabIndex = 21;
			this.lblOtherPort.Text = "对方端口:0000";
			// 
			// numMaxSocket
			// 
			this.numMaxSocket.Location = new System.Drawing.Point(268, 48);
			this.numMaxSocket.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numMaxSocket.Name = "numMaxSocket";
			this.numMaxSocket.Size = new System.Drawing.Size(50, 21);
			this.numMaxSocket.TabIndex = 20;
			this.numMaxSocket.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
			// 
			// lblStatusInfo
			// 
			this.lblStatusInfo.Location = new System.Drawing.Point(12, 20);
			this.lblStatusInfo.Name = "lblStatusInfo";
			this.lblStatusInfo.Size = new System.Drawing.Size(168, 20);
			this.lblStatusInfo.TabIndex = 18;
			this.lblStatusInfo.Text = "初始化状态...";
			// 
			// chkRecordLog
			// 
			this.chkRecordLog.AutoSize = true;
			this.chkRecordLog.Location = new System.Drawing.Point(279, 80);
			this.chkRecordLog.Name = "chkRecordLog";
			this.chkRecordLog.Size = new System.Drawing.Size(72, 16);
			this.chkRecordLog.TabIndex = 31;
			this.chkRecordLog.Text = "记录日志";
			this.chkRecordLog.UseVisualStyleBackColor = true;
			// 
			// frmSocketTool
			// 
			this.ClientSize = new System.Drawing.Size(616, 467);
			this.Controls.Add(this.SocketCommSplit);
			this.Controls.Add(this.groupBox1);
			this.ForeColor = System.Drawing.Color.Black;
			this.Name = "frmSocketTool";
			this.ShowInTaskbar = false;
			this.Text = "Socket通讯";
			this.RightPopMenu.ResumeLayout(false);
			this.SocketCommSplit.Panel1.ResumeLayout(false);
			this.SocketCommSplit.Panel2.ResumeLayout(false);
			this.SocketCommSplit.ResumeLayout(false);
			this.grpSocketReceive.ResumeLayout(false);
			this.grpSocketReceive.PerformLayout();
			this.grpSocketSend.ResumeLayout(false);
			this.grpSocketSend.PerformLayout();
			this.pnlSocketSendR.ResumeLayout(false);
			this.pnlSocketSendR.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSocketDelay)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numMaxSocket)).EndInit();
			this.ResumeLayout(false);
		}

		#region	Define UnderlyingToolEvent

		/// <summary>
		/// Explicit accessors store handlers in statusChangeHandler, which the form invokes directly
		/// whenever the connection state changes. Synchronized locks the instance during add and
		/// remove.
		/// </summary>
		public override event StatusChangeHandler StatusChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				statusChangeHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				statusChangeHandler -= value;
			}
		}
		#endregion
		
		#region	Public Methods

		public frmSocketTool( ToolType type, string ip, int port )
		{
			// InitializeComponent must run first because cboProtocol and the worker setup touch
			// the controls it creates.
			InitializeComponent();
			toolType = type;
			this.Dock = DockStyle.Fill;
			BackgroundWorkerInitialize();

			ipAddress = ip;
			this.port = port;

			// Runs after ip and port are stored because it writes port into the port labels.
			cboProtocol();
		}

		/// <summary>
		/// Ends a continuous send, then stops the server and its clients, disconnects the client, or
		/// releases the UDP port, before closing the form.
		/// </summary>
		public override void DisposeTool()
		{
			// Clearing the flag ends a running worker loop after its current pass and sleep.
			isAutoSend = false;

			// server listen
			if ( exTcpServer != null && exTcpServer.IsListened )
			{
				// Clients are closed before the listener stops.
				exTcpServer.CloseAllClient();
				exTcpServer.Stop();
			}

			// connected client
			if ( exTcpClient != null && exTcpClient.IsConnected )
			{
				exTcpClient.Disconnect();
			}

			// bound udp
			if ( exUdp != null && exUdp.IsBind )
			{
				UnbindIPEndPoint();
			}

			this.Close();
		}

		#endregion
		
		#region Events Handlers of Controls
		/// <summary>
		/// Resets the four counters and puts the plain captions back on both group boxes, removing
		/// the totals they showed.
		/// </summary>
		private void btnClearCount_Click(object sender, EventArgs e)
		{
			ReceivedCount = 0;
			SentCount = 0;
			SentDataCount = 0;
			ReceivedDataCount = 0;
			grpSocketReceive.Text = "接收区";
			grpSocketSend.Text = "发送区";
		}
		
		/// <summary>
		/// Dispatches on the button caption. Each branch acts, waits briefly so the library can
		/// update its state, then checks IsConnected, IsListened or IsBind and only on success
		/// changes caption and status. A failed attempt leaves the caption as it was, so the next
		/// click retries the same action.
		/// </summary>
		private void btnSocketConnect_Click(object sender, EventArgs e)
		{
			// connect to host
			if ( btnSocketConnect.Text == "开始连接" )
			{
				// connect
				if ( !ExFunctions.GetInstance().IsIPAddress( ipAddress ) )
				{
					MessageBox.Show( "IP地址非法!" );
					return;
				}
				
				lblStatusInfo.Text = ">>>>>>正在连接中...";
				TcpConnect_Active();
				ExFunctions.GetInstance().ApplicationDelayMs(38);
				// Both must hold: no disconnect callback arrived during the wait, and the client
				// reports connected.
				if ( !isServerDisconnected && exTcpClient.IsConnected )
				{
					// show client port
					btnSocketConnect.Text = "断开连接";
					string[] s = exTcpClient.ClientSocket.LocalEndPoint.ToString().Split(':');
					if ( s.Length == 2 )
					{
						lblPort.Text = "本地端口:" + s[1];
					}
					
					if ( statusChangeHandler != null ) statusChangeHandler();
					lblStatusInfo.Text = ">>>>>>已连接到服务器!";
				}
			}
			else if ( btnSocketConnect.Text == "断开连接" )
			{
				// disconnect
				TcpDisConnect_Active();
				// Clearing the flag lets a running auto-send stop at its next loop check.
				isAutoSend = false;
				if ( !exTcpClient.IsConnected )
				{
					if ( statusChangeHandler != null ) statusChangeHandler();
					btnSocketConnect.Text = "开始连接";
					lblStatusInfo.Text = ">>>>>>已断开连接...";
				}
			}
			else if ( btnSocketConnect.Text == "开始侦听" )
			{
				if ( !ExFunctions.GetInstance().IsIPAddress( ipAddress ) )
				{
					MessageBox.Show( "IP地址非法!" );
					return;
				}

				if ( port < 0 )
				{
					MessageBox.Show( "请输入侦听端口!" );
					return;
				}

				// In TCP server mode numMaxSocket holds the client capacity passed to ExTcpServer,
				// so zero is rejected before listening.
				if ( numMaxSocket.Value == 0 )
				{
					MessageBox.Show( "请输入服务器容量!" );
					return;
				}

				// listen
				TcpConnect_Passive();
				ExFunctions.GetInstance().ApplicationDelayMs(38);
				if ( exTcpServer.IsListened )
				{
					btnSocketConnect.Text = "停止侦听";
					lblStatusInfo.Text = ">>>>>>服务器监听中...";
					if ( statusChangeHandler != null ) statusChangeHandler();
				}
			}
			else if ( btnSocketConnect.Text == "停止侦听" )
			{
				// stop listen
				TcpDisconnect_Passive();
				isAutoSend = false;
				if ( !exTcpServer.IsListened )
				{
					// The listed client endpoints belong to the stopped server, so the list and
					// its text are emptied.
					cboTarget.Items.Clear();
					cboTarget.Text = "";
					btnSocketConnect.Text = "开始侦听";
					lblStatusInfo.Text = ">>>>>>已停止侦听...";
					if ( statusChangeHandler != null ) statusChangeHandler();
				}
			}
			else if ( btnSocketConnect.Text == "绑定端口" )
			{
				// bind
				if ( exUdp == null )
				{
					// Created only if absent; a UDP send click may already have created one before
					// any bind.
					exUdp = new ExUdp();
				}
				// In both UDP modes numMaxSocket is shown as the port and is the port bound here.
				BindIPEndPoint();
				ExFunctions.GetInstance().ApplicationDelayMs(38);
				if ( exUdp.IsBind )
				{
					btnSocketConnect.Text = "释放端口";
					lblStatusInfo.Text = ">>>>>>UDP就绪...";
				}
			}
			else if ( btnSocketConnect.Text == "释放端口" )
			{
				// unbind
				UnbindIPEndPoint();
				if ( !exUdp.IsBind )
				{
					// Dropping the instance makes the next bind click create a fresh ExUdp.
					exUdp = null;
					btnSocketConnect.Text = "绑定端口";
					lblStatusInfo.Text = ">>>>>>已释放端口...";
				}
			}
			else
			{
				MessageBox.Show( "不支持该通讯方式!" );
			}
			
			// Reached after every branch that did not return early.
			rtfSocketSend.Focus();
		}
		
		/// <summary>
		/// Validates the mode and content, builds SendBuffer, sets the mode's target, then starts
		/// the worker. A click while the worker is busy is ignored, so a running auto-send has to
		/// stop before new text takes effect.
		/// </summary>
		private void btnSocketSend_Click(object sender, EventArgs e)
		{
			// return direct
			if ( bgwSocketComm.IsBusy )
				return;
			
			// check mode
			if ( btnSocketConnect.Text == "开始连接" )
			{
				MessageBox.Show( "请建立TCP连接!" );
				return;
			}
			else if ( btnSocketConnect.Text == "开始侦听" )
			{
				MessageBox.Show( "请进入TCP监听!" );
				return;
			}
			
			// check content
			if ( rtfSocketSend.Text.Length <= 0 )
			{
				MessageBox.Show( "发送内容为空!" );
				return;
			}
			
			// prepare for send
			if ( chkSendHex.Checked )
			{
				// An empty result is taken to mean the text is not hex.
				SendBuffer = ExFunctions.GetInstance().ConvertToHexBytes( rtfSocketSend.Text );
				if ( SendBuffer.Length <= 0 )
				{
					MessageBox.Show( "发送内容不是十六进制码!" );
					return;
				}
			}
			else
			{
				// Plain text mode encodes with the platform default encoding, the same one the
				// receive side uses to decode.
				SendBuffer = Encoding.Default.GetBytes(rtfSocketSend.Text);
			}
			
			
			// continue send
			if ( chkSocketAuto.Checked )
			{
				// DelayMs is read here only, so changing the interval during a run has no effect
				// until the next send click.
				isAutoSend = true;
				DelayMs = (int)numSocketDelay.Value;
			}
			else
			{
				isAutoSend = false;
			}

			// execute
			switch ( toolType )
			{
				// Needs no setup: the worker sends SendBuffer through exTcpClient.
				case ToolType.TCPClient:
				{
					break;
				}
				case ToolType.TCPServer:
				{
					// Items are EndPoint objects whose ToString has the same form as the combo
					// text, so the session whose remote endpoint prints the same is chosen;
					// without a match exSession keeps its previous value.
					if ( cboTarget.Items.Count != 0 )
					{
						foreach ( ExSession session in exTcpServer.htSessionTable.Values )
						{
							if ( session.RemoteSocket.RemoteEndPoint.ToString() == cboTarget.Text )
							{
								exSession = session;
								break;
							}
						}
					}
					else
					{
						MessageBox.Show( "请选择目标机!" );
						return;
					}
					break;
				}
				case ToolType.UDPServer:
				case ToolType.UDPClient:
				{
					if ( ExFunctions.GetInstance().IsIPAddress( ipAddress ) )
					{
						try
						{
							if ( exUdp == null )
							{
								exUdp = new ExUdp();
							}
							if ( toolType == ToolType.UDPClient )
							{
								// The UDP client sends to the configured address and port.
								ipEndPoint = new IPEndPoint( IPAddress.Parse( ipAddress ), port );
							}
							else
							{
								// The UDP server sends to the broadcast address on the configured
								// port, and UdpSetSocketOptions is called before that send.
								ipEndPoint = new IPEndPoint( IPAddress.Broadcast, port );
								exUdp.UdpSetSocketOptions();
							}
						}
						catch ( Exception ex )
						{
							MessageBox.Show( ex.Message );
						}
					}
					else
					{
						MessageBox.Show( "IP地址非法!" );
						return;
					}
					break;
				}
				default:
				{
					MessageBox.Show( "不支持该模式下发送!" );
					return;
				}
			}

			// set datagram
			if ( toolType == ToolType.TCPServer )
			{
				// ExTcpServer.SendBytes sends the session's Datagram, so the buffer is stored on
				// the session before the worker starts.
				exSession.Datagram = SendBuffer;
			}

			// start thread
			bgwSocketComm.RunWorkerAsync();
		}
		
		#endregion

		#region Events Handlers of BGW
		/// <summary>
		/// WorkerReportsProgress lets the loop post counts; in a WinForms app ProgressChanged and
		/// RunWorkerCompleted run on the UI thread, so their handlers may touch controls.
		/// </summary>
		private void BackgroundWorkerInitialize()
		{
			bgwSocketComm = new BackgroundWorker();
			bgwSocketComm.WorkerReportsProgress = true;
			bgwSocketComm.WorkerSupportsCancellation = true;
			bgwSocketComm.DoWork += new DoWorkEventHandler(bgwSocketCommunicationDoWork);
			bgwSocketComm.ProgressChanged += new ProgressChangedEventHandler(bgwSocketCommunicationProgressChanged);
			bgwSocketComm.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwSocketCommunicationRunWorkerCompleted);
		}

		/// <summary>
		/// Writes only when the log box is checked. Sent data is formatted by chkSendHex and
		/// received data by chkIsHexShow, and the entry's category is the mode name, such as
		/// "TCPServer".
		/// </summary>
		private void Log(byte[] data,bool bSendData)
		{			
			if (this.chkRecordLog.Checked)
			{
				bool onDataType = bSendData ? this.chkSendHex.Checked : this.chkIsHexShow.Checked;
				string strFlag = bSendData ? "发送数据:" : "接收数据:";
				if (onDataType)
				{
					strFlag += ExFunctions.GetInstance().ConvertToHexString(data, data.Length);
				}
				else {
					strFlag += Encoding.Default.GetString(data);
				}
				LogHelper.Instance.Log(strFlag, this.toolType.ToString());
			}
		}

		/// <summary>
		/// The do-while sends at least once; with isAutoSend false that is the only pass. The loop
		/// ends when isAutoSend is cleared or cancellation is requested.
		/// </summary>
		private void bgwSocketCommunicationDoWork(object sender, DoWorkEventArgs e)
		{
			do
			{
				switch ( toolType )
				{
					// send datagram
					case ToolType.TCPClient:
					{
						exTcpClient.SendBytes( SendBuffer );
						Log( SendBuffer, true );
						break;
					}
					case ToolType.TCPServer:
					{
						exTcpServer.SendBytes( exSession );
						Log( exSession.Datagram, true );
						break;
					}
					case ToolType.UDPServer:
					case ToolType.UDPClient:
					{
						exUdp.UdpSendBytes( ipEndPoint, SendBuffer );
						Log( SendBuffer, true );
						break;
					}
				}
				// Counted from SendBuffer's length in every mode; in server mode the session's
				// Datagram was set to that same buffer.
				SentDataCount += SendBuffer.Length;
				SentCount++;
				// SentCount goes in the percent argument but the progress handler reads the
				// fields. The sleep that follows turns a DelayMs below 1 into 1 ms, so even a
				// single send waits 1 ms before the worker completes.
				bgwSocketComm.ReportProgress( SentCount, "txtSentCount" );

				// thread delay
				System.Threading.Thread.Sleep( ( DelayMs < 1 ) ? 1 : DelayMs );
			} while ( isAutoSend && !bgwSocketComm.CancellationPending );
		}

		private void bgwSocketCommunicationProgressChanged( object sender, ProgressChangedEventArgs e )
		{
			grpSocketSend.Text = "发送区  总计发送:(" + SentCount + ")次  共" + SentDataCount + "字节";
		}

		/// <summary>
		/// An exception thrown in DoWork shows up here as e.Error and is shown to the user.
		/// </summary>
		private void bgwSocketCommunicationRunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			if ( e.Error != null )
			{
				MessageBox.Show( e.Error.Message );
			}
			rtfSocketSend.Focus();
		}
		#endregion

		#region Functions

		/// <summary>
		/// Sets up the controls for the mode. The TCP client hides the target list but fills it
		/// with one fixed item; the TCP server shows the capacity field, set to 7; both UDP modes
		/// reuse that field, set to 2048, as the local port to bind.
		/// </summary>
		private void cboProtocol()
		{
			switch ( toolType )
			{
				case ToolType.TCPClient:
				{
					cboTarget.Visible = false;
					lblTarget.Visible = false;
					cboTarget.Items.Clear();
					cboTarget.Items.Add( "TCPSERVER" );
					// Selecting raises cboTarget_SelectedIndexChanged; "TCPSERVER" has no colon,
					// so the port label is not touched there.
					cboTarget.SelectedIndex = 0;
					lblSocketCapability.Visible = false;
					numMaxSocket.Visible = false;
					btnSocketConnect.Text = "开始连接";
					lblOtherPort.Text = "对方端口:" + port; 
					break;
				}
				case ToolType.TCPServer:
				{
					cboTarget.Visible = true;
					lblTarget.Visible = true;
					cboTarget.Items.Clear();
					lblSocketCapability.Visible = true;
					numMaxSocket.Visible = true;
					lblSocketCapability.Text = "客户端数量";
					numMaxSocket.Value = 7;
					btnSocketConnect.Text = "开始侦听";
					lblPort.Text = "本地端口:" + port;
					break;
				}
				case ToolType.UDPServer:
				{
					cboTarget.Visible = false;
					lblTarget.Visible = false;
					cboTarget.Items.Clear();
					cboTarget.Items.Add( "UDPCLIENT" );
					cboTarget.SelectedIndex = 0;
					lblSocketCapability.Visible = true;
					numMaxSocket.Visible = true;
					lblSocketCapability.Text = "端口";
					numMaxSocket.Value = 2048;
					btnSocketConnect.Text = "绑定端口";
					lblPort.Text = "本地端口:" + port;
					break;
				}
				case ToolType.UDPClient:
				{
					cboTarget.Visible = false;
					lblTarget.Visible = false;
					cboTarget.Items.Clear();
					cboTarget.Items.Add( "ALLNODES" );
					cboTarget.SelectedIndex = 0;
					lblSocketCapability.Visible = true;
					numMaxSocket.Visible = true;
					lblSocketCapability.Text = "端口";
					numMaxSocket.Value = 2048;
					btnSocketConnect.Text = "绑定端口";
					lblPort.Text = "本地端口:" + port;
					break;
				}
			}
		}
		
		/// <summary>
		/// Sets isAutoSend right away, so unchecking during a run stops the loop after its current
		/// pass; checking while idle starts nothing until the next send click.
		/// </summary>
		private void chkSocketAuto_CheckedChanged(object sender, EventArgs e)
		{
			if ( chkSocketAuto.Checked )
			{
				numSocketDelay.Enabled = true;
				isAutoSend = true;
			}
			else
			{
				numSocketDelay.Enabled = false;
				isAutoSend = false;
			}
		}
		
		private void RightPopMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// get tag
			string tag = e.ClickedItem.Tag.ToString();
			if ( tag != null )
			{
				if ( tag == "ClearAll" )
				{
					// ClickPosition was set by the last right click on either box; any other value
					// clears the send box.
					if ( ClickPosition == 1 )
					{
						rtfSocketReceive.Clear();
					}
					else
						rtfSocketSend.Clear();
				}
				else
				{
					// nothing to do
				}
			}
		}
		
		private void rtfSocketReceive_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if ( e.Button == MouseButtons.Right )
				{
					System.Drawing.Point point = new System.Drawing.Point( e.X, e.Y );
					// The menu opens at the click point relative to the box clicked.
					RightPopMenu.Show( rtfSocketReceive, point );
					ClickPosition = 1;
				}
			}
			catch ( Exception ex )
			{
				MessageBox.Show( ex.Message );
			}
		}
		
		/// <summary>
		/// Once the line at the selection start reaches index 2000 the whole box is emptied, which
		/// bounds its size; scrolling to the caret follows the text as it grows.
		/// </summary>
		private void rtfSocketReceive_TextChanged(object sender, EventArgs e)
		{
			if ( rtfSocketReceive.GetLineFromCharIndex( rtfSocketReceive.SelectionStart ) >= 2000 )
			{
				rtfSocketReceive.Clear();
			}
			rtfSocketReceive.ScrollToCaret();
		}
		
		private void rtfSocketSend_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if ( e.Button == MouseButtons.Right )
				{
					System.Drawing.Point point = new System.Drawing.Point( e.X, e.Y );
					RightPopMenu.Show( rtfSocketSend, point );
					ClickPosition = 2;
				}
			}
			catch ( Exception ex )
			{
				MessageBox.Show( ex.Message );
			}
		}
		#endregion
		
		#region TCP Client Callback Functions

		/// <summary>
		/// Off the UI thread it re-invokes itself on the UI thread; that second call does nothing
		/// further.
		/// </summary>
		void TcpClientOnConnected( object sender, ExNetEventArgs e )
		{
			// dispatch from background thread to main thread
			if ( this.InvokeRequired )
			{
				NetEvent netEvent = new NetEvent( TcpClientOnConnected );
				this.Invoke( netEvent, new object[] { sender, e } );
			}
		}
		
		/// <summary>
		/// Invoke is synchronous, so the library's thread waits until the UI thread has shown,
		/// counted, logged and possibly echoed this datagram.
		/// </summary>
		void TcpClientOnReceived(object sender, ExNetEventArgs e)
		{
			string receivedString = "";
			// dispatch from background thread to main thread when receive data
			if ( this.InvokeRequired )
			{
				NetEvent netEvent = new NetEvent( TcpClientOnReceived );
				this.Invoke( netEvent, new object[] { sender, e } );
			}
			else
			{
				// display
				string TimeStamp = "";
				rtfSocketReceive.AppendText( TimeStamp );

				// statistics
				ReceivedDataCount += e.Client.Datagram.Length;
				ReceivedCount++;
				grpSocketReceive.Text = "接收区  总计接收:(" + ReceivedCount + ")次  共" + ReceivedDataCount + "字节";
				// Logged before the display string is built, using the receive hex setting.
				Log(e.Client.Datagram, false);
				//  convert datagram to string
				if ( chkIsHexShow.Checked )
				{
					receivedString = ExFunctions.GetInstance().ConvertToHexString( e.Client.Datagram, e.Client.Datagram.Length );
				}
				else
				{
					receivedString = Encoding.Default.GetString(e.Client.Datagram);
				}
				// Each entry starts with a time such as "[14:03:07 125] " and is followed by a
				// blank line.
				rtfSocketReceive.AppendText( System.DateTime.Now.ToString("[HH:mm:ss fff] ") + receivedString + "\n\n" );
				
				// return original packet
				if ( chkSocketReturn.Checked )
				{
					// The TCP client echoes the bytes unchanged, unlike the server echo, which
					// passes them through DataConvert first.
					exTcpClient.SendBytes( e.Client.Datagram );
					Log( e.Client.Datagram, true );
					SentDataCount += e.Client.Datagram.Length;
					SentCount++;
					grpSocketSend.Text = "发送区  总计发送:(" + SentCount + ")次  共" + SentDataCount + "字节";
				}
			}
		}
		
		void TcpClientOnServerDisconnect(object sender, ExNetEventArgs e)
		{
			if ( this.InvokeRequired )
			{
				NetEvent netEvent = new NetEvent( TcpClientOnServerDisconnect );
				this.Invoke( netEvent, new object[] { sender, e } );
			}
			else
			{
				try
				{
					string str;
					if ( e.Client.TypeOfExit == ExSession.ExitType.ExceptionExit )
					{
						// In an exception exit the text comes from e.Client.Endpoint, otherwise
						// from the socket's RemoteEndPoint. Time stamp example: "u" text ending
						// "12:30:05Z" becomes "12:30:05:" and the millisecond count is appended
						// without padding, as in "12:30:05:37".
						str = string.Format( "--=== 服务器断开连接 [{0}] ===--\n远程服务器:{1} 异常关闭。\n", ( DateTime.Now.ToString( "u" ).Replace( 'Z', ':' ) + System.DateTime.Now.Millisecond.ToString() ), e.Client.Endpoint.ToString() );
					}
					else
					{
						str = string.Format( "--=== 服务器断开连接 [{0}] ===--\n远程服务器:{1} 正常关闭。\n", ( DateTime.Now.ToString( "u" ).Replace( 'Z', ':' ) + System.DateTime.Now.Millisecond.ToString() ), e.Client.RemoteSocket.RemoteEndPoint.ToString() );
					}
					rtfSocketReceive.AppendText( str + "\n" );
					
					if ( isAutoSend )
					{
						isAutoSend = false;
					}
					// Flag, disconnect, caption and notification together put the form back into
					// the ready-to-connect state.
					isServerDisconnected = true;
					exTcpClient.Disconnect();
					btnSocketConnect.Text = "开始连接";
					if ( statusChangeHandler != null ) statusChangeHandler();
					
					lblStatusInfo.Text = ">>>>>>Ready...";
				}
				catch ( Exception ex )
				{
					MessageBox.Show( ex.Message );
				}
			}
		}
		#endregion
		
		#region Other Functions of TCP Client
		/// <summary>
		/// A new client is built on every connect and its handlers are attached before Connect, so
		/// events raised while connecting reach this form.
		/// </summary>
		void TcpConnect_Active()
		{
			// Cleared before connecting so a disconnect callback during the connect wait can set
			// it again.
			isServerDisconnected = false;
			try
			{
				exTcpClient = new ExTcpClient( new ExCoder( ExCoder.EncodingMothod.Default ), "D:\\" );
				exTcpClient.OnConnected += new NetEvent( TcpClientOnConnected );
				exTcpClient.OnReceived += new NetEvent( TcpClientOnReceived );
				exTcpClient.OnServerDisconnect += new NetEvent( TcpClientOnServerDisconnect );

				exTcpClient.Connect( IPAddress.Parse( ipAddress ), port );
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}
		
		/// <summary>
		/// The server is built with numMaxSocket as its capacity, and its four handlers are
		/// attached before Start.
		/// </summary>
		void TcpConnect_Passive()
		{
			try
			{
				exTcpServer = new ExTcpServer( IPAddress.Parse( ipAddress ), port, (int)numMaxSocket.Value, new ExCoder( ExCoder.EncodingMothod.Default ), "D:\\" );
				exTcpServer.OnServerFull += new NetEvent( TcpServerOnServerFull );
				exTcpServer.OnClientConnect += new NetEvent( TcpServerOnClientConnect );
				exTcpServer.OnClientClose += new NetEvent( TcpServerOnClientClose );
				exTcpServer.OnReceived += new NetEvent( TcpServerOnReceived );
				exTcpServer.Start();
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}
		
		void TcpDisConnect_Active()
		{
			try
			{
				// Removing with new delegates works because delegates with the same target and
				// method compare equal; the handlers go before Disconnect, so none of them runs
				// for that call.
				exTcpClient.OnReceived -= new NetEvent( TcpClientOnReceived );
				exTcpClient.OnConnected -= new NetEvent( TcpClientOnConnected );
				exTcpClient.OnServerDisconnect -= new NetEvent( TcpClientOnServerDisconnect );
				exTcpClient.Disconnect();
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}
		
		void TcpDisconnect_Passive()
		{
			try
			{
				exTcpServer.OnReceived -= new NetEvent( TcpServerOnReceived );
				exTcpServer.OnClientConnect -= new NetEvent( TcpServerOnClientConnect );
				exTcpServer.OnClientClose -= new NetEvent( TcpServerOnClientClose );
				exTcpServer.OnServerFull -= new NetEvent( TcpServerOnServerFull );
				exTcpServer.Stop();
			}
			catch ( Exception e )
			{
				MessageBox.Show( e.Message );
			}
		}
		#endregion
		
		#region TCP Server Callback Functions

		/// <summary>
		/// Removes the closed client from the target list, stops an auto-send aimed at it, and
		/// selects the last remaining client.
		/// </summary>
		void TcpServerOnClientClose(object sender, ExNetEventArgs e)
		{
			if ( this.InvokeRequired )
			{
				NetEvent netEvent = new NetEvent( TcpServerOnClientClose );
				this.Invoke( netEvent, new object[] { sender, e } );
			}
			else
			{
				try
				{
					string str;
					if ( e.Client.TypeOfExit == ExSession.ExitType.ExceptionExit )
					{
						str = string.Format( "--=== 客户端断开连接 [{0}] ===--\n客户端 {1} 异常关闭。\n", ( DateTime.Now.ToString( "u" ).Replace( 'Z', ':' ) + System.DateTime.Now.Millisecond.ToString() ), e.Client.Endpoint.ToString() );
					}
					else
					{
						str = string.Format( "--=== 客户端断开连接 [{0}] ===--\n客户端 {1} 正常关闭。\n", ( DateTime.Now.ToString( "u" ).Replace( 'Z', ':' ) + System.DateTime.Now.Millisecond.ToString() ), e.Client.RemoteSocket.RemoteEndPoint.ToString() );
					}

					// Items were added as EndPoint objects, so IndexOf relies on EndPoint equality
					// with the closing session's peer, kept in Endpoint (a reset socket has no
					// RemoteEndPoint under Mono). Auto-send stops when the session it sends to closes.
					int i = cboTarget.Items.IndexOf( e.Client.Endpoint );
					if ( i >= 0 )
					{
						// Only the session being sent to stops auto-send; closing another client
						// leaves it running.
						if ( e.Client == exSession && isAutoSend )
						{
							isAutoSend = false;
						}
						cboTarget.Items.RemoveAt( i );
					}
					if ( cboTarget.Items.Count > 0 )
					{
						// Reselecting raises cboTarget_SelectedIndexChanged, which updates the
						// remote port label for the new target.
						cboTarget.SelectedIndex = cboTarget.Items.Count - 1;
					}
					else
					{
						cboTarget.Text = "";
					}
					rtfSocketReceive.AppendText( str + "\n" );
				}
				catch ( Exception ex )
				{
					MessageBox.Show( ex.Message );
				}
			}
		}

		void TcpServerOnClientConnect(object sender, ExNetEventArgs e)
		{
			if ( this.InvokeRequired )
			{
				NetEvent NetEvent = new NetEvent( TcpServerOnClientConnect );
				this.Invoke( NetEvent, new object[] { sender, e } );
			}
			else
			{
				try
				{
					string str = string.Format( "--=== 客户端连接 [{0}] ===--\n客户端:{1} Socket:{2} 连接成功.\n", ( DateTime.Now.ToString( "u" ).Replace( 'Z', ':' ) + System.DateTime.Now.Millisecond.ToString() ), e.Client.RemoteSocket.RemoteEndPoint.ToString(), e.Client.RemoteSocket.Handle );
					// check whether the client session is abnormal
					string[] sb_table_keystr = e.Client.RemoteSocket.RemoteEndPoint.ToString().Split( ':' );
					foreach ( ExSession session in exTcpServer.htSessionTable.Values )
					{
						// close the old session
						string[] sb_table_valuestr = session.RemoteSocket.RemoteEndPoint.ToString().Split( ':' );
						if ( sb_table_keystr[0] == sb_table_valuestr[0] )
						{
							if ( e.Client != session )
							{
								exTcpServer.CloseSession( session );
								break;
							}
						}
					}
					
					// The EndPoint object itself is added, not its text, which is what the close
					// handler's IndexOf and the send's ToString comparison rely on.
					cboTarget.Items.AddRange( new Object[] { e.Client.RemoteSocket.RemoteEndPoint } );
					cboTarget.SelectedIndex = cboTarget.Items.Count - 1;

					rtfSocketReceive.AppendText( str + "\n" );
				}
				catch ( Exception ex )
				{
					MessageBox.Show( ex.Message );
				}
			}
		}
		
		void TcpServerOnReceived(object sender, ExNetEventArgs e)
		{
			string receivedString = "";
			// dispatch from background thread to main thread when receive data
			if ( this.InvokeRequired )
			{
				NetEvent NetEvent = new NetEvent( TcpServerOnReceived );
				this.Invoke( NetEvent, new object[] { sender, e } );
			}
			else
			{
				// display
				string TimeStamp = "";
				rtfSocketReceive.AppendText( TimeStamp );
				
				// statistics
				ReceivedDataCount += e.Client.Datagram.Length;
				ReceivedCount++;
				grpSocketReceive.Text = "接收区  总计接收:(" + ReceivedCount + ")次  共" + ReceivedDataCount + "字节";
				Log(e.Client.Datagram, false);
				//  convert datagram to string
				if ( chkIsHexShow.Checked )
				{
					receivedString = ExFunctions.GetInstance().ConvertToHexString( e.Client.Datagram, e.Client.Datagram.Length );
				}
				else
				{
					receivedString = Encoding.Default.GetString( e.Client.Datagram );
				}
				rtfSocketReceive.AppendText( System.DateTime.Now.ToString("[HH:mm:ss fff] ") + receivedString + "\n\n" );
				
				// return original packet
				if ( chkSocketReturn.Checked )
				{
					// Server echo passes the bytes through DataConvert first, which reorders them
					// in place in the session's Datagram, and then sends and counts the result.
					e.Client.Datagram = DataConvert( e.Client.Datagram );
					Log( e.Client.Datagram, true );
					exTcpServer.SendBytes( e.Client );
					SentDataCount += e.Client.Datagram.Length;
					SentCount++;
					grpSocketSend.Text = "发送区  总计发送:(" + SentCount + ")次  共" + SentDataCount + "字节";
				}
			}
		}

		/// <summary>
		/// For arrays longer than 7 bytes, swaps the pair at indexes 3 and 4 with the pair at 5 and
		/// 6 in place and returns the same array: [0,1,2,A,B,C,D,7] becomes [0,1,2,C,D,A,B,7].
		/// Shorter arrays come back unchanged.
		/// </summary>
		private byte[] DataConvert(byte[] p)
		{
			#region change package
			if ( p.Length > 7 )
			{
				byte temp = p[3];
				byte temp1 = p[4];
				p[3] = p[5];
				p[4] = p[6];
				p[5] = temp;
				p[6] = temp1;
			}
			#endregion
			return p;
		}

		void TcpServerOnServerFull(object sender, ExNetEventArgs e)
		{
			if ( this.InvokeRequired )
			{
				NetEvent NetEvent = new NetEvent( TcpServerOnServerFull );
				this.Invoke( NetEvent, new object[] { sender, e } );
			}
			else
			{
				try
				{
					// The rejected client's endpoint is read into the message before its session
					// is closed.
					string str = string.Format( "--=== 服务器已满 [{0}] ===--\n客户端:{1} 被拒绝.\n", ( DateTime.Now.ToString( "u" ).Replace( 'Z', ':' ) + System.DateTime.Now.Millisecond.ToString() ), e.Client.RemoteSocket.RemoteEndPoint.ToString() );
					e.Client.Close();
					rtfSocketReceive.AppendText( str + "\n" );
				}
				catch ( Exception ex )
				{
					MessageBox.Show( ex.Message );
				}
			}
		}
		#endregion
		
		#region UDP Callback Functions
		
		/// <summary>
		/// Follows the TCP receive handler but shows no time stamp, and an echo goes back to the
		/// datagram's source.
		/// </summary>
		void UdpClientOnReceived(object sender, ExNetEventArgs e)
		{
			string receivedString = "";
			// dispatch from background thread to main thread when receive data
			if ( this.InvokeRequired )
			{
				NetEvent nodeReceived = new NetEvent( UdpClientOnReceived );
				this.Invoke( nodeReceived, new object[] { sender, e } );
			}
			else
			{
				// display
				string TimeStamp = "";
				rtfSocketReceive.AppendText( TimeStamp );
				
				// statistics
				ReceivedDataCount += e.Client.Datagram.Length;
				ReceivedCount++;
				Log(e.Client.Datagram, false);
				grpSocketReceive.Text = "接收区  总计接收:(" + ReceivedCount + ")次  共" + ReceivedDataCount + "字节";
				
				//  convert datagram to string
				if ( chkIsHexShow.Checked )
				{
					receivedString = ExFunctions.GetInstance().ConvertToHexString( e.Client.Datagram, e.Client.Datagram.Length );
				}
				else
				{
					receivedString = Encoding.Default.GetString( e.Client.Datagram );
				}
				rtfSocketReceive.AppendText( receivedString + "\n\n" );
				
				// return original packet
				if ( chkSocketReturn.Checked )
				{
					// e.Client.Endpoint is the sender of this datagram, so each reply goes to
					// whoever sent it.
					exUdp.UdpSendBytes( e.Client.Endpoint, e.Client.Datagram );
					Log( e.Client.Datagram, true );
					SentDataCount += e.Client.Datagram.Length;
					SentCount++;
					grpSocketSend.Text = "发送区  总计发送:(" + SentCount + ")次  共" + SentDataCount + "字节";
				}
			}
		}
		
		void BindIPEndPoint()
		{
			// Binds on all local interfaces, with the port taken from the numMaxSocket field.
			exUdp.UdpBindIpEndPoint( IPAddress.Any, (int)numMaxSocket.Value );
			// A failed bind keeps the same ExUdp for the next try, so only a bound one gets the handler.
			if ( exUdp.IsBind )
			{
				exUdp.OnReceived += new NetEvent( UdpClientOnReceived );
			}
		}
		
		void UnbindIPEndPoint()
		{
			// The handler is removed before UdpDispose, so no receive callback reaches the form
			// after release.
			exUdp.OnReceived -= new NetEvent( UdpClientOnReceived );
			exUdp.UdpDispose();
		}
		#endregion

		#region Other Functions

		/// <summary>
		/// Reports a listening server or a connected client; a bound UDP port does not count.
		/// </summary>
		public override bool GetConnect()
		{
			if ( exTcpServer != null && exTcpServer.IsListened )
			{
				return exTcpServer.IsListened;
			}

			if ( exTcpClient != null && exTcpClient.IsConnected )
			{
				return exTcpClient.IsConnected;
			}

			return false;
		}
		#endregion

		private void cboTarget_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only "address:port" items update the port label. Fixed items such as "TCPSERVER"
			// split into one part and are ignored. Mono also raises this event with no selection
			// when the selected client is removed.
			if ( cboTarget.SelectedItem == null )
			{
				return;
			}
			string[] s = cboTarget.SelectedItem.ToString().Split(':');
			if ( s.Length == 2 )
			{
				lblOtherPort.Text = "对方端口:" + s[1];
			}
		}

		private void btnClearRData_Click(object sender, EventArgs e)
		{
			// Only the display is cleared; the receive totals stay until btnClearCount_Click.
			this.rtfSocketReceive.Clear();
		}
    }
}
