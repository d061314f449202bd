/*
 * A Windows Forms tool window that sends and receives raw serial data through an ExSerialPort and
 * shows the traffic in a coloured, time-stamped log. Port settings arrive as strings in the
 * constructor and are parsed when the open button is pressed, which also hooks SerialFormReceived
 * to the port. Outgoing data is built on the UI thread into SendBuffer and written by a
 * BackgroundWorker loop that repeats while isAutoSend stays set. Incoming data arrives on the
 * port's own thread and can be echoed back; in the mode set up by the async button it is written
 * back only after a connect reply. Both directions update shared counters and redraw group-box
 * captions on the UI thread, and opening or closing the port raises StatusChange.
 */
using System.Windows.Forms;
using System.IO.Ports;
using System.Text;
using System.Drawing;
using System.Threading;
using System;

namespace VelreNex
{
    /// <summary>
    /// 串口工具
    /// </summary>
    public class frmSerialTool : frmTool
    {
        /// <summary>
        /// Backing delegate for StatusChange; btnOpenPort_Click invokes it with no arguments after
        /// the port has actually opened or closed.
        /// </summary>
        private StatusChangeHandler statusChangeHandler;
        /// <summary>
        /// Custom accessors take a lock on the form instance so that adding and removing
        /// subscribers from different threads cannot lose a handler during the delegate combine.
        /// </summary>
        public override event StatusChangeHandler StatusChange
        {
            add
            {
                lock (this)
                {
                    this.statusChangeHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.statusChangeHandler -= value;
                }
            }
        }

        #region [ Private Declaration ]
        /// <summary>
        /// The single port object for this window; it is configured and opened by btnOpenPort_Click
        /// and written to by the send loop, the echo path and btnAsyn_Click.
        /// </summary>
        private ExSerialPort exSerialPort = new ExSerialPort();

        private int SentCount;        // 记录发送字符数
        private int ReceivedCount;    // 记录接收字符数
        private long SentDataCount;   // 记录发送数据字节计数
        private long ReceivedDataCount;  // 记录接收数据字节计数
        /// <summary>
        /// Filled on the UI thread by btnSerialSend_Click or btnAsyn_Click and read by the worker
        /// loop on its own thread, so it must not be reassigned while a send is running; both
        /// writers return early when the worker is busy.
        /// </summary>
        private byte[] SendBuffer;    // 通信发送缓冲区

        /// <summary>
        /// Written from the UI thread (checkbox, close, form closing) and read by the worker's loop
        /// condition, so clearing it stops continuous sending after the current pass and its delay.
        /// </summary>
        private bool isAutoSend;    // 记录是否要连续发送状态

        /// <summary>
        /// Captured from numSerialDelay only when a continuous send starts; changing the box during
        /// a run has no effect until the next send.
        /// </summary>
        private int DelayMs;          // 连续发送延时值
        /// <summary>
        /// Set to 1 by a right click on the receive box and 2 on the send box;
        /// RightPopMenu_ItemClicked clears the receive box on 1 and the send box on any other
        /// value.
        /// </summary>
        private int ClickPosition;    // 记录MouseDown按键位置

        private System.ComponentModel.BackgroundWorker bgwSerialCommunication;

        private System.Windows.Forms.Button btnOpenPort;
        private System.Windows.Forms.Button btnSerialSend;
        private System.Windows.Forms.CheckBox chkAsyModem;
        private System.Windows.Forms.CheckBox chkReturn;
        private System.Windows.Forms.CheckBox chkSerialAuto;

        private System.Windows.Forms.ToolStripMenuItem ClearAll;

        private System.Windows.Forms.GroupBox grpSerialReceive;
        private System.Windows.Forms.GroupBox grpSerialSend;
        private System.Windows.Forms.Label lblMS;
        private System.Windows.Forms.Label lblSerialDelay;


        private System.Windows.Forms.Panel pnlSerialSendR;
        private System.Windows.Forms.ContextMenuStrip RightPopMenu;
        public System.Windows.Forms.RichTextBox rtfSerialReceive;
        private System.Windows.Forms.RichTextBox rtfSerialSend;
        private System.Windows.Forms.SplitContainer SerialCommSplit;
        private System.Windows.Forms.CheckBox chkIsHexShow;

        private System.Windows.Forms.CheckBox chkSendHex;
        private System.Windows.Forms.Button btnClearCount;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblStatusInfo;
        private System.Windows.Forms.NumericUpDown numSerialDelay;
        private System.Windows.Forms.NumericUpDown numTimeout;
        private System.Windows.Forms.Label lblTimeout;
        private System.Windows.Forms.CheckBox chkRecordLog;
        private System.Windows.Forms.Button btnClearRData;
        private System.Windows.Forms.Button btnAsyn;
        /// <summary>
        /// Set by btnAsyn_Click after the modem commands are written and reset when the port is
        /// closed; it selects the connect-gated echo path in SerialFormReceived.
        /// </summary>
        private bool asyn = false;//异步连接
        /// <summary>
        /// Becomes true once a packet containing the connect reply is seen in async mode, after
        /// which received packets are written back.
        /// </summary>
        private bool isConnectModem = false;
        private string rData = "";
        #endregion

        #region[property]
        /// <summary>
        /// Port settings are kept as raw strings and are only converted when the port is opened, so
        /// an invalid baud rate or data-bit string surfaces then as a Convert exception.
        /// </summary>
        private string portName;
        private string baudRate;
        private string parity;
        private string dataBit;
        private string stopBit;
        private string flowCtrl;

        public string PortName
        {
            get { return this.portName; }
            set { this.portName = value; }
        }
        public string BaudRate
        {
            get { return this.baudRate; }
            set { this.baudRate = value; }
        }
        public string Parity
        {
            get { return this.parity; }
            set { this.parity = value; }
        }
        public string DataBit
        {
            get { return this.dataBit; }
            set { this.dataBit = value; }
        }
        public string StopBit
        {
            get { return this.stopBit; }
            set { this.stopBit = value; }
        }
        public string FlowCtrl
        {
            get { return this.flowCtrl; }
            set { this.flowCtrl = value; }
        }
        #endregion

        #region[method]
        /// <summary>
        /// Stores the connection settings without touching the port; nothing is opened until the
        /// open button is clicked.
        /// </summary>
        public frmSerialTool(string port, string baudRate, string parity, string dataBit, string stopBit, string flowCtrl)
        {
            //禁止.NET检查线程是否合法性，解决Invoke方法
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;

            // InitializeComponent must run before BackgroundWorkerInitialize and before any
            // setting is used, because the handlers wired there read these controls.
            InitializeComponent();

            //初始化默认数据
           PortName = port;
            BaudRate = baudRate;
            Parity = parity;
            DataBit = dataBit;
            StopBit = stopBit;
            FlowCtrl = flowCtrl;

            //初始化BackgroundWorker控件
            BackgroundWorkerInitialize();
        }

        /// <summary>
        /// Teardown order: the worker is disposed first, then the port is closed if it is open, and
        /// finally the form itself is closed.
        /// </summary>
        public override void DisposeTool()
        {
            //释放BackgroundWorker控件
            bgwSerialCommunication.Dispose();
            if (exSerialPort != null && exSerialPort.IsOpen)
            { exSerialPort.ClosePort(); }
            Close();
        }
        /// <summary>
        /// Reports the port's open state, treating a missing port object as disconnected.
        /// </summary>
        public override bool GetConnect()
        {
            return exSerialPort != null ? exSerialPort.IsOpen : false;
        }

        #region[serial Method]

        /// <summary>
        /// Creates the worker that performs sends; progress reporting is enabled because the loop
        /// raises ReportProgress after each write so captions redraw on the UI thread.
        /// </summary>
        private void BackgroundWorkerInitialize()
        {
            this.bgwSerialCommunication = new System.ComponentModel.BackgroundWorker();
            bgwSerialCommunication.WorkerReportsProgress = true;
            bgwSerialCommunication.WorkerSupportsCancellation = true;
            bgwSerialCommunication.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwSerialCommunicationDoWork);
            bgwSerialCommunication.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwSerialCommunicationProgressChanged);
            bgwSerialCommunication.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwSerialCommunicationRunWorkerCompleted);
        }

        #region 后台数据发送线程
        /// <summary>
        /// Runs on a worker thread. Each pass formats SendBuffer for display (hex or Default text,
        /// following chkSendHex), optionally logs it, shows it in gray, writes it to the port,
        /// updates the sent counters and reports progress. It then sleeps. The do-while always
        /// sends at least once, so an unchecked continuous box gives exactly one write.
        /// </summary>
        private void bgwSerialCommunicationDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string strData = "";

            do
            {//判断是否是16进制发送
                strData = "";
                if (chkSendHex.Checked == true)
                {
                    // Hex mode formats the whole buffer for display; the bytes written are the
                    // same either way, only the echo text differs.
                    strData = ExFunctions.GetInstance().ConvertToHexString(SendBuffer, SendBuffer.Length);
                }
                else
                {
                    strData = Encoding.Default.GetString(SendBuffer);
                }

                if (chkRecordLog.Checked == true)
                {
                    //记录发送数据日志
                    LogHelper.Instance.Log("发送数据:" + strData, this.exSerialPort.PortName);
                }
                //读取SendBuffer中的数据并发送
                AppendText((strData), Color.Gray);
                // The write happens after the gray echo is appended, so the log shows the data
                // even if the write then throws and ends the worker.
                this.exSerialPort.WritePort(SendBuffer, 0, SendBuffer.Length);

                //记录发送数据字节数
                this.SentDataCount += SendBuffer.Length;
                this.SentCount++;

                // The tag string tells bgwSerialCommunicationProgressChanged which caption to
                // rebuild; the percent argument carries SentCount but is not read there.
                bgwSerialCommunication.ReportProgress(this.SentCount, "txtSentCount");

                //延时DelayMs发送
                System.Threading.Thread.Sleep((DelayMs < 1) ? 1 : DelayMs);
            }
            //通过连续发送判断是否跳出循环，退出线程
            while (this.isAutoSend && !bgwSerialCommunication.CancellationPending);
        }
        #endregion

        #region 后台Report线程
        /// <summary>
        /// Raised on the UI thread both by the worker's ReportProgress and by ReportCount's Invoke.
        /// It rebuilds one caption from the shared counters; for example, SentCount 3 and
        /// SentDataCount 12 give "发送区  总计发送:(3)次  共12字节". Unknown tags change nothing.
        /// </summary>
        private void bgwSerialCommunicationProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            string strReportInfo = e.UserState.ToString();

            if (strReportInfo != null)
            {
                if (strReportInfo == "txtSentCount")
                {
                    grpSerialSend.Text = "发送区  " + "总计发送:(" + this.SentCount + ")次" + "  共" + this.SentDataCount + "字节";
                }
                else if (strReportInfo == "txtReceiveCount")
                {
                    grpSerialReceive.Text = "接收区  " + "总计接收:(" + this.ReceivedCount + ")次" + "  共" + this.ReceivedDataCount + "字节";
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns keyboard focus to the send box when a single or continuous send finishes.
        /// </summary>
        private void bgwSerialCommunicationRunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            rtfSerialSend.Focus();
        }
        #region 串口打开按钮
        /// <summary>
        /// Toggles the port. When opening, it maps each setting string onto the port: unknown
        /// parity and flow-control names fall back to None, and unknown stop bits fall back to One.
        /// The receive handler is attached before OpenPort so no early data is missed. When
        /// closing, continuous sending is stopped and the handler detached first. In both branches
        /// the button caption and StatusChange only change if the port state really changed.
        /// </summary>
        private void btnOpenPort_Click(object sender, System.EventArgs e)
        {
            if (exSerialPort.IsOpen == false)
            {

                //定义选择COM口变量
                exSerialPort.PortName = PortName;

                //定义选择波特率变量
                exSerialPort.BaudRate = Convert.ToInt32(BaudRate);

                //定义选择数据位变量
                exSerialPort.DataBits = Convert.ToInt32(DataBit);

                //定义选择校验位变量
                switch (Parity)
                {
                    case "None": exSerialPort.Parity = System.IO.Ports.Parity.None; break;
                    case "Odd": exSerialPort.Parity = System.IO.Ports.Parity.Odd; break;
                    case "Even": exSerialPort.Parity = System.IO.Ports.Parity.Even; break;
                    case "Mark": exSerialPort.Parity = System.IO.Ports.Parity.Mark; break;
                    case "Space": exSerialPort.Parity = System.IO.Ports.Parity.Space; break;
                    default: exSerialPort.Parity = System.IO.Ports.Parity.None; break;
                }

                //定义选择停止位变量  
                switch (StopBit)
                {
                    case "1": exSerialPort.StopBits = StopBits.One; break;
                    // "1.5" is matched as text, so the stop-bit setting must use exactly this
                    // spelling to select OnePointFive.
                    case "1.5": exSerialPort.StopBits = StopBits.OnePointFive; break;
                    case "2": exSerialPort.StopBits = StopBits.Two; break;
                    default: exSerialPort.StopBits = StopBits.One; break;
                }


                //定义选择握手协议变量
                switch (FlowCtrl)
                {
                    case "None": exSerialPort.Handshake = Handshake.None; break;
                    case "RTS": exSerialPort.Handshake = Handshake.RequestToSend; break;
                    case "RtsXOnOff": exSerialPort.Handshake = Handshake.RequestToSendXOnXOff; break;
                    case "XOnXOff": exSerialPort.Handshake = Handshake.XOnXOff; break;
                    default: exSerialPort.Handshake = Handshake.None; break;
                }

                //Received事件
                exSerialPort.SerialPortReceived += SerialFormReceived;
                // OpenPort's outcome is judged by IsOpen afterwards rather than by an exception,
                // so a failed open leaves the form in its closed state.
                exSerialPort.OpenPort();
                if (exSerialPort.IsOpen == true)
                {
                    if (statusChangeHandler != null) statusChangeHandler();
                    btnOpenPort.Text = "关闭串口";
                }
                else
                {
                    // The handler goes again, so the next open adds it only once.
                    exSerialPort.SerialPortReceived -= SerialFormReceived;
                }
            }
            else
            {                //如果BackgroundWorker正忙，则取消发送
                // Clearing the flag lets the worker leave its loop after its current sleep instead
                // of writing to a closed port on the next pass.
                if (bgwSerialCommunication.IsBusy == true)
                {
                    this.isAutoSend = false;
                }

                //移除Received事件
                exSerialPort.SerialPortReceived -= new ExSerialPort.SerialPortReceivedEventHandler(SerialFormReceived);
                exSerialPort.ClosePort();
                if (exSerialPort.IsOpen == false)
                {
                    if (statusChangeHandler != null) statusChangeHandler();
                    btnOpenPort.Text = "打开串口";
                    // Async modem mode is dropped on close, so btnAsyn must be pressed again after
                    // reopening.
                    asyn = false;
                }
            }
            rtfSerialSend.Focus();
        }


        #endregion

        #region 串口发送按钮

        /// <summary>
        /// Ignored while a send is already running. It converts the send box into SendBuffer: hex
        /// text is parsed when HEX send is on, otherwise the text is encoded with Encoding.Default.
        /// In Modem mode a carriage return is appended, as "0D" in hex or "\r" in text. An empty
        /// buffer sends nothing. Otherwise it decides between a single and a continuous send and
        /// starts the worker.
        /// </summary>
        private void btnSerialSend_Click(object sender, System.EventArgs e)
        {
            if (bgwSerialCommunication.IsBusy == true)
            {
                return;
            }

            //判断是否已经打开串口
            if (exSerialPort.IsOpen == false)
            {
                MessageBox.Show("请先打开串口!");
            }
            else
            {
                //将发送数据转换为字节
                if (this.chkSendHex.Checked == true)
                {
                    if (chkAsyModem.Checked == true)
                    {
                        SendBuffer = ExFunctions.GetInstance().ConvertToHexBytes(rtfSerialSend.Text + "0D");//异步时增加回车
                    }
                    else { SendBuffer = ExFunctions.GetInstance().ConvertToHexBytes(rtfSerialSend.Text); }
                }
                else
                {
                    if (chkAsyModem.Checked == true)
                    {
                        SendBuffer = System.Text.Encoding.Default.GetBytes(rtfSerialSend.Text + "\r");
                    }
                    else { SendBuffer = System.Text.Encoding.Default.GetBytes(rtfSerialSend.Text); }
                }

                if (SendBuffer.Length <= 0)
                {
                    return;
                }

                //定义是否要连续发送
                if (this.chkSerialAuto.Checked == true)
                {
                    this.isAutoSend = true;
                    // The delay is taken from the spin box only here; its range is 1 to 65536 ms,
                    // and the loop also enforces a floor of 1 ms.
                    this.DelayMs = (int)numSerialDelay.Value;
                }
                else
                {
                    this.isAutoSend = false;
                }

                bgwSerialCommunication.RunWorkerAsync();
            }
        }

        #endregion

        /// <summary>
        /// Only acts on an open port. A running continuous send is stopped, the new BaudRate string
        /// is applied and OpenPort is called again. If a send had been running, it is restarted
        /// after a 1000 ms application delay by re-entering btnSerialSend_Click, which will still
        /// return early if the worker has not yet finished.
        /// </summary>
        private void cboBaudRate_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bool isRestartPort = false;
            //选择波特率后，重新打开串口
            if (exSerialPort.IsOpen == true)
            {
                //如果BackgroundWorker正忙，则取消发送
                if (bgwSerialCommunication.IsBusy == true)
                {
                    this.isAutoSend = false;
                    isRestartPort = true;
                }

                exSerialPort.BaudRate = Convert.ToInt32(BaudRate);
                exSerialPort.OpenPort();
                if (isRestartPort == true)
                {
                    ExFunctions.GetInstance().ApplicationDelayMs(1000);
                    btnSerialSend_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Modem mode raises DTR and RTS together, and clearing it drops both; SerialFormReceived
        /// briefly pulses the same two lines.
        /// </summary>
        private void chkAsyModem_CheckedChanged_1(object sender, System.EventArgs e)
        {
            if (chkAsyModem.Checked == true)
            {
                exSerialPort.DtrEnable = true;
                exSerialPort.RtsEnable = true;
            }
            else
            {
                exSerialPort.DtrEnable = false;
                exSerialPort.RtsEnable = false;
            }
        }

        /// <summary>
        /// Also enables the delay box. Setting isAutoSend here affects a send that is already
        /// running: checking keeps the loop going, and unchecking ends it after the current pass.
        /// </summary>
        private void chkSerialAuto_CheckedChanged(object sender, System.EventArgs e)
        {
            if (chkSerialAuto.Checked == true)
            {
                numSerialDelay.Enabled = true;
                isAutoSend = true;
            }
            else
            {
                numSerialDelay.Enabled = false;
                isAutoSend = false;
            }
        }

        #endregion

        #region[serial Event]
        /// <summary>
        /// If a send is in progress, it clears the flag and gives the worker loop 280 ms of
        /// application delay to notice before the form closes.
        /// </summary>
        private void FormSerialComm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bgwSerialCommunication.IsBusy == true)
            {
                isAutoSend = false;
                ExFunctions.GetInstance().ApplicationDelayMs(280);
            }
        }


        #region 右键弹出菜单
        /// <summary>
        /// Handles the shared context menu for both text boxes; the item is identified by its Tag,
        /// and ClickPosition decides which box is cleared.
        /// </summary>
        private void RightPopMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string menuItemString;
            menuItemString = e.ClickedItem.Tag.ToString();

            if (menuItemString != null)
            {
                //清除接收区或发送区
                if (menuItemString == "ClearAll")
                {
                    if (ClickPosition == 1)
                    {
                        rtfSerialReceive.Clear();
                    }
                    else
                    {
                        rtfSerialSend.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Records which box opened the menu so the single "ClearAll" item knows its target.
        /// </summary>
        private void rtfSerialReceive_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                Point MouseLocation = new Point(e.X, e.Y);
                RightPopMenu.Show(rtfSerialReceive, MouseLocation);
                ClickPosition = 1;
            }
        }

        //实现自动滚屏功能
        private void rtfSerialReceive_TextChanged(object sender, EventArgs e)
        {
            if (rtfSerialReceive.GetLineFromCharIndex(rtfSerialReceive.SelectionStart) >= 2000) //当行数大于2000行时自动清空
            {
                rtfSerialReceive.Clear();
            }

            //滚动到控件光标处
            rtfSerialReceive.ScrollToCaret();
        }

        /// <summary>
        /// Same as the receive-box handler, but marks position 2 so the send box is cleared.
        /// </summary>
        private void rtfSerialSend_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                Point MouseLocation = new Point(e.X, e.Y);
                RightPopMenu.Show(rtfSerialSend, MouseLocation);
                ClickPosition = 2;
            }
        }
        #endregion

        #region 串口接收功能

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-invokes itself synchronously
        /// through Invoke; on the UI thread it appends one line. Setting SelectionColor before
        /// SelectedText colours only the new text, so sent data shows gray, received blue and
        /// echoes gray. Any exception, for example from an already closed form, is swallowed.
        /// </summary>
        public void AppendText(string msg, Color color)
        {
            try
            {
                if (rtfSerialReceive.InvokeRequired) // 等待异步
                {
                    ShowMsgCallBack showmsg = new ShowMsgCallBack(AppendText);
                    this.Invoke(showmsg, new object[] { msg, color });
                }// 直接访问控件,同步
                else
                {
                    //判断控件行数是否超过上限，如超过则清除原来的记录
                    if (rtfSerialReceive.Lines.Length > 1000)
                        rtfSerialReceive.Clear();
                    //光标移到文本尾
                    rtfSerialReceive.SelectionStart = rtfSerialReceive.Text.Length;
                    //追加日志颜色
                    string time = DateTime.Now.ToString("[HH:mm:ss fff] ");
                    // Each entry becomes a timestamp, a tab, the text and a newline, e.g.
                    // "[14:03:05 027] \t01 02\n".
                    msg = time + "\t" + msg + "\n";
                    rtfSerialReceive.SelectionColor = color;
                    rtfSerialReceive.SelectedText = msg;
                    rtfSerialReceive.SelectionStart = rtfSerialReceive.Text.Length;
                    rtfSerialReceive.SelectionLength = 0;
                    rtfSerialReceive.ScrollToCaret();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// SerialFormReceived runs on ExSerialPort's receive thread. It redraws a caption through
        /// the progress handler on the UI thread; once the tool has closed there is none to redraw.
        /// </summary>
        private void ReportCount(string tag)
        {
            try
            {
                // Calls the progress handler directly on the UI thread with a zero percent and the
                // tag as UserState, reusing the same caption logic as the worker.
                this.Invoke(new System.ComponentModel.ProgressChangedEventHandler(bgwSerialCommunicationProgressChanged), new object[] { this, new System.ComponentModel.ProgressChangedEventArgs(0, tag) });
            }
            catch (InvalidOperationException)
            { }
        }

        /// <summary>
        /// Called with a byte count and buffer for each chunk the port delivers. It counts and
        /// reports the chunk, handles the modem "+++" line pulse, and formats the data as hex
        /// (using receivedBytes) or as Default text (using the whole buffer). Blank-after-trim data
        /// is not shown, logged or echoed. Otherwise it is shown in blue, optionally logged, and
        /// then possibly written back unchanged, which also counts as a send.
        /// </summary>
        public void SerialFormReceived(int receivedBytes, byte[] receivedBuffer)
        {
            string strData = "";

            //记录接收数据统计
            this.ReceivedDataCount += receivedBytes;
            this.ReceivedCount++;

            ReportCount("txtReceiveCount");

            strData = System.Text.Encoding.Default.GetString(receivedBuffer);
            if (chkAsyModem.Checked == true)
            {
                // In Modem mode an exact "+++" chunk drops DTR and RTS for 200 ms on the receive
                // thread and then raises them again.
                if (strData.Equals("+++"))
                {
                    exSerialPort.DtrEnable = false;
                    exSerialPort.RtsEnable = false;
                    Thread.Sleep(200);
                    exSerialPort.DtrEnable = true;
                    exSerialPort.RtsEnable = true;
                }
            }
            //判断是否是16进制显示
            if (chkIsHexShow.Checked == true)
            {
                strData = ExFunctions.GetInstance().ConvertToHexString(receivedBuffer, receivedBytes);
            }
            if (strData.Trim().Length == 0)
            { }
            else
            {
                AppendText((strData), Color.Blue);

                if (chkRecordLog.Checked == true)
                {
                    //记录接收数据日志
                    LogHelper.Instance.Log("接收数据:" + strData, this.exSerialPort.PortName);
                }

                if (asyn == true)
                {
                    // In async mode the echo needs the return box checked and either no Modem
                    // mode, or Modem mode with both the CD and CTS lines held.
                    if (chkReturn.Checked == true && (chkAsyModem.Checked == false || (chkAsyModem.Checked == true && exSerialPort.CDHolding == true && exSerialPort.CtsHolding == true)))
                    {//异步，并且为原包返回
                        if (chkIsHexShow.Checked == true)
                        {
                            strData = ExFunctions.GetInstance().ConvertToHexString(receivedBuffer, receivedBytes);
                        }
                        else
                        {
                            strData = System.Text.Encoding.Default.GetString(receivedBuffer);
                        }
                        if (strData.Trim().Length == 0)
                        { return; }

                        // A chunk containing the connect text, or in hex display the fixed hex
                        // sequence, only sets isConnectModem and is not echoed itself.
                        if (strData.IndexOf("CONNECT ") >= 0 || (chkIsHexShow.Checked == true && strData.IndexOf("0D 0A 43 4F 4E 4E 45 43 54 20 31 31 35 32 30 30 0D 0A") >= 0))
                        {
                            isConnectModem = true;
                        }
                        else
                        {
                            AppendText((strData), Color.Gray);
                            // Before the connect reply the packet is shown in gray but not written
                            // back; after it, each packet is returned byte for byte and counted as
                            // sent.
                            if (isConnectModem == true)
                            {
                                this.exSerialPort.WritePort(receivedBuffer, 0, receivedBytes);
                                this.SentDataCount += receivedBytes;
                                this.SentCount++;
                                ReportCount("txtSentCount");
                            }
                        }
                    }
                }
                else
                {
                    // Outside async mode, every non-blank chunk is echoed whenever the return box
                    // is checked, with no connect gating.
                    if (chkReturn.Checked == true)
                    {
                        if (chkIsHexShow.Checked == true)
                        {
                            strData = ExFunctions.GetInstance().ConvertToHexString(receivedBuffer, receivedBytes);
                        }
                        else
                        {
                            strData = System.Text.Encoding.Default.GetString(receivedBuffer);
                        }
                        if (strData.Trim().Length == 0)
                        { return; }
                        AppendText((strData), Color.Gray);
                        this.exSerialPort.WritePort(receivedBuffer, 0, receivedBytes);
                        this.SentDataCount += receivedBytes;
                        this.SentCount++;
                        ReportCount("txtSentCount");
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Works in place on the given array: for more than 8 bytes with a first byte of 0x02, it
        /// swaps the byte pair at indices 4-5 with the pair at 6-7. For example, 02 .. .. .. 11 22
        /// 33 44 .. becomes 02 .. .. .. 33 44 11 22. Any other input is returned untouched.
        /// </summary>
        private byte[] DataConvert(byte[] data)
        {
            if (data.Length > 8)
            {
                if (data[0] == 0x02)
                {
                    byte D_HIGH, D_LOW;
                    D_HIGH = data[4]; D_LOW = data[5];
                    data[4] = data[6]; data[5] = data[7];
                    data[6] = D_HIGH; data[7] = D_LOW;

                }
            }
            return data;
        }
        #endregion

        #region[serilal功能按钮]
        /// <summary>
        /// Resets both count pairs and restores the plain captions; the next report rebuilds the
        /// captions from zero.
        /// </summary>
        private void btnClearCount_Click(object sender, EventArgs e)
        {
            ReceivedCount = 0; SentCount = 0; SentDataCount = 0; ReceivedDataCount = 0;
            grpSerialReceive.Text = "接收区";
            grpSerialSend.Text = "发送区";
        }

        /// <summary>
        /// Passes the spin-box value, 0 to 10000 per the designer, to the port's Timeout whenever
        /// it changes.
        /// </summary>
        private void numTimeout_ValueChanged(object sender, EventArgs e)
        {
            if (this.exSerialPort != null)
            {
                this.exSerialPort.Timeout = (int)this.numTimeout.Value;
            }
        }

        private void btnClearRData_Click(object sender, EventArgs e)
        {
            this.rtfSerialReceive.Clear();
        }

        /// <summary>
        /// Same preconditions as a send: the worker must be idle and the port open. It writes three
        /// AT command lines, each ended with a carriage return, with 200 ms pauses on the UI thread
        /// between them, then switches SerialFormReceived to async mode and waits for a fresh
        /// connect reply.
        /// </summary>
        private void btnAsyn_Click(object sender, System.EventArgs e)
        {
            if (bgwSerialCommunication.IsBusy == true)
            {
                return;
            }
            //判断是否已经打开串口
            if (exSerialPort.IsOpen == false)
            {
                MessageBox.Show("请先打开串口!");
            }
            else
            {
                // SendBuffer is reused for these commands, which is safe only because the worker
                // was checked as idle above.
                SendBuffer = Encoding.Default.GetBytes("atz\r");
                this.exSerialPort.WritePort(SendBuffer, 0, SendBuffer.Length);
                Thread.Sleep(200);

                SendBuffer = Encoding.Default.GetBytes("atM=0\r");
                this.exSerialPort.WritePort(SendBuffer, 0, SendBuffer.Length);

                Thread.Sleep(200);
                SendBuffer = Encoding.Default.GetBytes("atS0=1\r");
                this.exSerialPort.WritePort(SendBuffer, 0, SendBuffer.Length);

                asyn = true;
                isConnectModem = false;
            }
        }


        #endregion

        #endregion

        #region[Component Designer]        
        /// <summary>
        /// Designer disposal; components owns the context menu, so it is released here along with
        /// the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Lays out a 106-pixel status group docked to the top, with port, mode and count controls,
        /// above a split container with the receive box on top and the send area below; the send
        /// area keeps its size when the window is resized. HEX show and HEX send start checked, the
        /// delay starts at 1000 ms, and the event handlers used by this form are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SerialCommSplit = new System.Windows.Forms.SplitContainer();
            this.grpSerialReceive = new System.Windows.Forms.GroupBox();
            this.rtfSerialReceive = new System.Windows.Forms.RichTextBox();
            this.RightPopMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ClearAll = new System.Windows.Forms.ToolStripMenuItem();
            this.chkIsHexShow = new System.Windows.Forms.CheckBox();
            this.grpSerialSend = new System.Windows.Forms.GroupBox();
            this.chkSendHex = new System.Windows.Forms.CheckBox();
            this.rtfSerialSend = new System.Windows.Forms.RichTextBox();
            this.pnlSerialSendR = new System.Windows.Forms.Panel();
            this.numSerialDelay = new System.Windows.Forms.NumericUpDown();
            this.lblMS = new System.Windows.Forms.Label();
            this.chkSerialAuto = new System.Windows.Forms.CheckBox();
            this.btnSerialSend = new System.Windows.Forms.Button();
            this.lblSerialDelay = new System.Windows.Forms.Label();
            this.chkAsyModem = new System.Windows.Forms.CheckBox();
            this.btnOpenPort = new System.Windows.Forms.Button();
            this.chkReturn = new System.Windows.Forms.CheckBox();
            this.btnClearCount = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnClearRData = new System.Windows.Forms.Button();
            this.chkRecordLog = new System.Windows.Forms.CheckBox();
            this.numTimeout = new System.Windows.Forms.NumericUpDown();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.lblStatusInfo = new System.Windows.Forms.Label();
            this.btnAsyn = new System.Windows.Forms.Button();
            this.SerialCommSplit.Panel1.SuspendLayout();
            this.SerialCommSplit.Panel2.SuspendLayout();
            this.SerialCommSplit.SuspendLayout();
            this.grpSerialReceive.SuspendLayout();
            this.RightPopMenu.SuspendLayout();
            this.grpSerialSend.SuspendLayout();
            this.pnlSerialSendR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSerialDelay)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // SerialCommSplit
            // 
            this.SerialCommSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SerialCommSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.SerialCommSplit.Location = new System.Drawing.Point(0, 106);
            this.SerialCommSplit.Name = "SerialCommSplit";
            this.SerialCommSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // SerialCommSplit.Panel1
            // 
            this.SerialCommSplit.Panel1.Controls.Add(this.grpSerialReceive);
            // 
            // SerialCommSplit.Panel2
            // 
            this.SerialCommSplit.Panel2.Controls.Add(this.grpSerialSend);
            this.SerialCommSplit.Size = new System.Drawing.Size(616, 361);
            this.SerialCommSplit.SplitterDistance = 209;
            this.SerialCommSplit.TabIndex = 0;
            // 
            // grpSerialReceive
            // 
            this.grpSerialReceive.BackColor = System.Drawing.Color.White;
            this.grpSerialReceive.Controls.Add(this.rtfSerialReceive);
            this.grpSerialReceive.Controls.Add(this.chkIsHexShow);
            this.grpSerialReceive.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpSerialReceive.Location = new System.Drawing.Point(0, 0);
            this.grpSerialReceive.Name = "grpSerialReceive";
            this.grpSerialReceive.Size = new System.Drawing.Size(616, 209);
            this.grpSerialReceive.TabIndex = 0;
            this.grpSerialReceive.TabStop = false;
            this.grpSerialReceive.Text = "接收区";
            // 
            // rtfSerialReceive
            // 
            this.rtfSerialReceive.BackColor = System.Drawing.Color.White;
            this.rtfSerialReceive.ContextMenuStrip = this.RightPopMenu;
            this.rtfSerialReceive.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtfSerialReceive.ForeColor = System.Drawing.Color.Black;
            this.rtfSerialReceive.Location = new System.Drawing.Point(3, 17);
            this.rtfSerialReceive.Name = "rtfSerialReceive";
            this.rtfSerialReceive.ReadOnly = true;
            this.rtfSerialReceive.Size = new System.Drawing.Size(610, 189);
            this.rtfSerialReceive.TabIndex = 1;
            this.rtfSerialReceive.Text = "";
            this.rtfSerialReceive.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rtfSerialReceive_MouseDown);
            this.rtfSerialReceive.TextChanged += new System.EventHandler(this.rtfSerialReceive_TextChanged);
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
            // chkIsHexShow
            // 
            this.chkIsHexShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkIsHexShow.AutoSize = true;
            this.chkIsHexShow.Checked = true;
            this.chkIsHexShow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsHexShow.Location = new System.Drawing.Point(546, 3);
            this.chkIsHexShow.Name = "chkIsHexShow";
            this.chkIsHexShow.Size = new System.Drawing.Size(66, 16);
            this.chkIsHexShow.TabIndex = 23;
            this.chkIsHexShow.Text = "HEX显示";
            this.chkIsHexShow.UseVisualStyleBackColor = true;
            // 
            // grpSerialSend
            // 
            this.grpSerialSend.BackColor = System.Drawing.Color.White;
            this.grpSerialSend.Controls.Add(this.chkSendHex);
            this.grpSerialSend.Controls.Add(this.rtfSerialSend);
            this.grpSerialSend.Controls.Add(this.pnlSerialSendR);
            this.grpSerialSend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpSerialSend.Location = new System.Drawing.Point(0, 0);
            this.grpSerialSend.Name = "grpSerialSend";
            this.grpSerialSend.Size = new System.Drawing.Size(616, 148);
            this.grpSerialSend.TabIndex = 0;
            this.grpSerialSend.TabStop = false;
            this.grpSerialSend.Text = "发送区";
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
            this.chkSendHex.TabIndex = 24;
            this.chkSendHex.Text = "HEX发送";
            this.chkSendHex.UseVisualStyleBackColor = true;
            // 
            // rtfSerialSend
            // 
            this.rtfSerialSend.BackColor = System.Drawing.Color.White;
            this.rtfSerialSend.ContextMenuStrip = this.RightPopMenu;
            this.rtfSerialSend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtfSerialSend.ForeColor = System.Drawing.Color.Black;
            this.rtfSerialSend.Location = new System.Drawing.Point(3, 17);
            this.rtfSerialSend.Name = "rtfSerialSend";
            this.rtfSerialSend.Size = new System.Drawing.Size(479, 128);
            this.rtfSerialSend.TabIndex = 1;
            this.rtfSerialSend.Text = "";
            this.rtfSerialSend.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rtfSerialSend_MouseDown);
            // 
            // pnlSerialSendR
            // 
            this.pnlSerialSendR.Controls.Add(this.numSerialDelay);
            this.pnlSerialSendR.Controls.Add(this.lblMS);
            this.pnlSerialSendR.Controls.Add(this.chkSerialAuto);
            this.pnlSerialSendR.Controls.Add(this.btnSerialSend);
            this.pnlSerialSendR.Controls.Add(this.lblSerialDelay);
            this.pnlSerialSendR.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlSerialSendR.Location = new System.Drawing.Point(482, 17);
            this.pnlSerialSendR.Name = "pnlSerialSendR";
            this.pnlSerialSendR.Size = new System.Drawing.Size(131, 128);
            this.pnlSerialSendR.TabIndex = 0;
            // 
            // numSerialDelay
            // 
            this.numSerialDelay.Location = new System.Drawing.Point(36, 32);
            this.numSerialDelay.Maximum = new decimal(new int[] {
            65536,
            0,
            0,
            0});
            this.numSerialDelay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSerialDelay.Name = "numSerialDelay";
            this.numSerialDelay.Size = new System.Drawing.Size(50, 21);
            this.numSerialDelay.TabIndex = 15;
            this.numSerialDelay.Value = new decimal(new int[] {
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
            this.lblMS.TabIndex = 14;
            this.lblMS.Text = "MS";
            // 
            // chkSerialAuto
            // 
            this.chkSerialAuto.AutoSize = true;
            this.chkSerialAuto.Location = new System.Drawing.Point(7, 12);
            this.chkSerialAuto.Name = "chkSerialAuto";
            this.chkSerialAuto.Size = new System.Drawing.Size(72, 16);
            this.chkSerialAuto.TabIndex = 8;
            this.chkSerialAuto.Text = "连续发送";
            this.chkSerialAuto.UseVisualStyleBackColor = true;
            this.chkSerialAuto.CheckedChanged += new System.EventHandler(this.chkSerialAuto_CheckedChanged);
            // 
            // btnSerialSend
            // 
            this.btnSerialSend.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSerialSend.Location = new System.Drawing.Point(8, 59);
            this.btnSerialSend.Name = "btnSerialSend";
            this.btnSerialSend.Size = new System.Drawing.Size(118, 60);
            this.btnSerialSend.TabIndex = 7;
            this.btnSerialSend.Text = "发送数据";
            this.btnSerialSend.UseVisualStyleBackColor = true;
            this.btnSerialSend.Click += new System.EventHandler(this.btnSerialSend_Click);
            // 
            // lblSerialDelay
            // 
            this.lblSerialDelay.AutoSize = true;
            this.lblSerialDelay.Location = new System.Drawing.Point(6, 36);
            this.lblSerialDelay.Name = "lblSerialDelay";
            this.lblSerialDelay.Size = new System.Drawing.Size(29, 12);
            this.lblSerialDelay.TabIndex = 1;
            this.lblSerialDelay.Text = "间隔";
            // 
            // chkAsyModem
            // 
            this.chkAsyModem.AutoSize = true;
            this.chkAsyModem.Location = new System.Drawing.Point(202, 48);
            this.chkAsyModem.Name = "chkAsyModem";
            this.chkAsyModem.Size = new System.Drawing.Size(54, 16);
            this.chkAsyModem.TabIndex = 19;
            this.chkAsyModem.Text = "Modem";
            this.chkAsyModem.UseVisualStyleBackColor = true;
            this.chkAsyModem.CheckedChanged += new System.EventHandler(this.chkAsyModem_CheckedChanged_1);
            // 
            // btnOpenPort
            // 
            this.btnOpenPort.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOpenPort.Location = new System.Drawing.Point(7, 45);
            this.btnOpenPort.Name = "btnOpenPort";
            this.btnOpenPort.Size = new System.Drawing.Size(173, 47);
            this.btnOpenPort.TabIndex = 17;
            this.btnOpenPort.Text = "打开串口";
            this.btnOpenPort.UseVisualStyleBackColor = true;
            this.btnOpenPort.Click += new System.EventHandler(this.btnOpenPort_Click);
            // 
            // chkReturn
            // 
            this.chkReturn.AutoSize = true;
            this.chkReturn.Location = new System.Drawing.Point(202, 72);
            this.chkReturn.Name = "chkReturn";
            this.chkReturn.Size = new System.Drawing.Size(72, 16);
            this.chkReturn.TabIndex = 15;
            this.chkReturn.Text = "原包返回";
            this.chkReturn.UseVisualStyleBackColor = true;
            // 
            // btnClearCount
            // 
            this.btnClearCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearCount.Location = new System.Drawing.Point(513, 14);
            this.btnClearCount.Name = "btnClearCount";
            this.btnClearCount.Size = new System.Drawing.Size(90, 23);
            this.btnClearCount.TabIndex = 25;
            this.btnClearCount.Text = "清空统计信息";
            this.btnClearCount.UseVisualStyleBackColor = true;
            this.btnClearCount.Click += new System.EventHandler(this.btnClearCount_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.White;
            this.groupBox1.Controls.Add(this.btnAsyn);
            this.groupBox1.Controls.Add(this.btnClearRData);
            this.groupBox1.Controls.Add(this.chkRecordLog);
            this.groupBox1.Controls.Add(this.numTimeout);
            this.groupBox1.Controls.Add(this.lblTimeout);
            this.groupBox1.Controls.Add(this.btnOpenPort);
            this.groupBox1.Controls.Add(this.lblStatusInfo);
            this.groupBox1.Controls.Add(this.chkAsyModem);
            this.groupBox1.Controls.Add(this.btnClearCount);
            this.groupBox1.Controls.Add(this.chkReturn);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(616, 106);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "串口状态";
            // 
            // btnClearRData
            // 
            this.btnClearRData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearRData.Location = new System.Drawing.Point(513, 45);
            this.btnClearRData.Name = "btnClearRData";
            this.btnClearRData.Size = new System.Drawing.Size(90, 23);
            this.btnClearRData.TabIndex = 29;
            this.btnClearRData.Text = "清空接收区";
            this.btnClearRData.UseVisualStyleBackColor = true;
            this.btnClearRData.Click += new System.EventHandler(this.btnClearRData_Click);
            // 
            // chkRecordLog
            // 
            this.chkRecordLog.AutoSize = true;
            this.chkRecordLog.Location = new System.Drawing.Point(299, 72);
            this.chkRecordLog.Name = "chkRecordLog";
            this.chkRecordLog.Size = new System.Drawing.Size(72, 16);
            this.chkRecordLog.TabIndex = 28;
            this.chkRecordLog.Text = "记录日志";
            this.chkRecordLog.UseVisualStyleBackColor = true;
            // 
            // numTimeout
            // 
            this.numTimeout.Location = new System.Drawing.Point(262, 14);
            this.numTimeout.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numTimeout.Name = "numTimeout";
            this.numTimeout.Size = new System.Drawing.Size(54, 21);
            this.numTimeout.TabIndex = 27;
            this.numTimeout.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numTimeout.ValueChanged += new System.EventHandler(this.numTimeout_ValueChanged);
            // 
            // lblTimeout
            // 
            this.lblTimeout.Location = new System.Drawing.Point(200, 18);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Size = new System.Drawing.Size(171, 16);
            this.lblTimeout.TabIndex = 26;
            this.lblTimeout.Text = "超时时限:           毫秒";
            // 
            // lblStatusInfo
            // 
            this.lblStatusInfo.Location = new System.Drawing.Point(12, 20);
            this.lblStatusInfo.Name = "lblStatusInfo";
            this.lblStatusInfo.Size = new System.Drawing.Size(168, 20);
            this.lblStatusInfo.TabIndex = 18;
            this.lblStatusInfo.Text = "初始化状态...";
            // 
            // btnAsyn
            // 
            this.btnAsyn.Location = new System.Drawing.Point(259, 46);
            this.btnAsyn.Name = "btnAsyn";
            this.btnAsyn.Size = new System.Drawing.Size(62, 20);
            this.btnAsyn.TabIndex = 31;
            this.btnAsyn.Text = "异步";
            this.btnAsyn.UseVisualStyleBackColor = true;
            this.btnAsyn.Click += new System.EventHandler(this.btnAsyn_Click);
            // 
            // frmSerialTool
            // 
            this.ClientSize = new System.Drawing.Size(616, 467);
            this.Controls.Add(this.SerialCommSplit);
            this.Controls.Add(this.groupBox1);
            this.Name = "frmSerialTool";
            this.ShowInTaskbar = false;
            this.Text = "串口通讯";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSerialComm_FormClosing);
            this.SerialCommSplit.Panel1.ResumeLayout(false);
            this.SerialCommSplit.Panel2.ResumeLayout(false);
            this.SerialCommSplit.ResumeLayout(false);
            this.grpSerialReceive.ResumeLayout(false);
            this.grpSerialReceive.PerformLayout();
            this.RightPopMenu.ResumeLayout(false);
            this.grpSerialSend.ResumeLayout(false);
            this.grpSerialSend.PerformLayout();
            this.pnlSerialSendR.ResumeLayout(false);
            this.pnlSerialSendR.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSerialDelay)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTimeout)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
