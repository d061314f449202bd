/*
 * A dialog that lists the machine's serial ports and offers fixed choices for baud rate, data
 * bits, stop bits, parity and flow control. Each selection is exposed as the text of its combo
 * box. The combo boxes are created by InitializeComponent, so the constructor must call it before
 * filling them.
 */
using System.IO.Ports;
using System.Windows.Forms;

namespace VelreNex
{
    public partial class frmAddSerial : Form
    {
        private ToolType toolType;
        /// <summary>
        /// 构造函数
        /// </summary>
        public frmAddSerial()
        {
            InitializeComponent();

            SerialPortInitialize();

        }
        /// <summary>
        /// 初始化串口
        /// </summary>
        private void SerialPortInitialize()
        {
            //根据当前系统可用端口字符串初始化 端口选择列表
            string[] seriaPorts = SerialPort.GetPortNames();
            for (int i = 0; i < seriaPorts.Length; i++)
            {
                // Ports are added in the order the system returns them, without sorting.
                cboCOM.Items.Add(seriaPorts[i]);
            }
            if (seriaPorts.Length >= 1)
            {
                cboCOM.SelectedIndex = 0;
            }
            else
            {
                // With no ports the list stays empty and PortName returns an empty string, but
                // construction still completes.
                MessageBox.Show("本机无串口!");
            }
            // These indexes pick the designer's items: 115200 baud, 8 data bits, 1 stop bit, no
            // parity and no flow control.
            cboBaudRate.SelectedIndex = 15;
            cboDataBit.SelectedIndex = 3;
            cboStopBit.SelectedIndex = 0;
            cboParity.SelectedIndex = 0;
            cboFlowCtrl.SelectedIndex = 0;

        }

        //公共属性
        public ToolType ToolType
        {
            get => toolType;
            set => toolType = value;
        }
        public string PortName
        {
            get
            {
                // Values come back as text; turning them into port settings is left to the caller.
                return (this.cboCOM.Text);
            }
            set
            {
                this.cboCOM.Text = value;
            }
        }
        public string BaudRate
        {
            get
            {
                return (this.cboBaudRate.Text);
            }
            set
            {
                this.cboBaudRate.Text = value;
            }
        }
        public string Parity
        {
            get
            {
                return (this.cboParity.Text);
            }
            set
            {
                this.cboParity.Text = value;
            }
        }
        public string DataBit
        {
            get
            {
                return (this.cboDataBit.Text);
            }
            set
            {
                this.cboDataBit.Text = value;
            }
        }
        public string StopBit
        {
            get
            {
                return (this.cboStopBit.Text);
            }
            set
            {
                this.cboStopBit.Text = value;
            }
        }
        public string FlowCtrl
        {
            get
            {
                return (this.cboFlowCtrl.Text);
            }
            set
            {
                this.cboFlowCtrl.Text = value;
            }
        }
    }
}
