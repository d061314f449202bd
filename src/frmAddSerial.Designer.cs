namespace VelreNex
{
    partial class frmAddSerial
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cboFlowCtrl = new System.Windows.Forms.ComboBox();
            this.cboParity = new System.Windows.Forms.ComboBox();
            this.cboStopBit = new System.Windows.Forms.ComboBox();
            this.cboDataBit = new System.Windows.Forms.ComboBox();
            this.cboBaudRate = new System.Windows.Forms.ComboBox();
            this.cboCOM = new System.Windows.Forms.ComboBox();
            this.lblFlowCtrl = new System.Windows.Forms.Label();
            this.lblParity = new System.Windows.Forms.Label();
            this.lblStopBit = new System.Windows.Forms.Label();
            this.lblDataBit = new System.Windows.Forms.Label();
            this.lblBaudRate = new System.Windows.Forms.Label();
            this.lblCOM = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(39, 189);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 30);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(174, 189);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 30);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // cboFlowCtrl
            // 
            this.cboFlowCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFlowCtrl.ForeColor = System.Drawing.Color.Maroon;
            this.cboFlowCtrl.FormattingEnabled = true;
            this.cboFlowCtrl.Items.AddRange(new object[] {
            "None",
            "RTS",
            "RtsXOnOff",
            "XOnXOff"});
            this.cboFlowCtrl.Location = new System.Drawing.Point(80, 152);
            this.cboFlowCtrl.Name = "cboFlowCtrl";
            this.cboFlowCtrl.Size = new System.Drawing.Size(170, 20);
            this.cboFlowCtrl.TabIndex = 25;
            // 
            // cboParity
            // 
            this.cboParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboParity.ForeColor = System.Drawing.Color.Maroon;
            this.cboParity.FormattingEnabled = true;
            this.cboParity.Items.AddRange(new object[] {
            "None",
            "Odd",
            "Even",
            "Mark",
            "Space"});
            this.cboParity.Location = new System.Drawing.Point(80, 68);
            this.cboParity.Name = "cboParity";
            this.cboParity.Size = new System.Drawing.Size(170, 20);
            this.cboParity.TabIndex = 24;
            // 
            // cboStopBit
            // 
            this.cboStopBit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboStopBit.ForeColor = System.Drawing.Color.Maroon;
            this.cboStopBit.FormattingEnabled = true;
            this.cboStopBit.Items.AddRange(new object[] {
            "1",
            "1.5",
            "2"});
            this.cboStopBit.Location = new System.Drawing.Point(80, 124);
            this.cboStopBit.Name = "cboStopBit";
            this.cboStopBit.Size = new System.Drawing.Size(170, 20);
            this.cboStopBit.TabIndex = 23;
            // 
            // cboDataBit
            // 
            this.cboDataBit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDataBit.ForeColor = System.Drawing.Color.Maroon;
            this.cboDataBit.FormattingEnabled = true;
            this.cboDataBit.Items.AddRange(new object[] {
            "5",
            "6",
            "7",
            "8"});
            this.cboDataBit.Location = new System.Drawing.Point(80, 96);
            this.cboDataBit.Name = "cboDataBit";
            this.cboDataBit.Size = new System.Drawing.Size(170, 20);
            this.cboDataBit.TabIndex = 22;
            // 
            // cboBaudRate
            // 
            this.cboBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBaudRate.ForeColor = System.Drawing.Color.Maroon;
            this.cboBaudRate.FormattingEnabled = true;
            this.cboBaudRate.Items.AddRange(new object[] {
            "50",
            "75",
            "110",
            "150",
            "300",
            "600",
            "1200",
            "2400",
            "4800",
            "9600",
            "14400",
            "19200",
            "28800",
            "38400",
            "57600",
            "115200",
            "128000",
            "230400",
            "256000",
            "460800",
            "921600"});
            this.cboBaudRate.Location = new System.Drawing.Point(80, 40);
            this.cboBaudRate.Name = "cboBaudRate";
            this.cboBaudRate.Size = new System.Drawing.Size(170, 20);
            this.cboBaudRate.TabIndex = 21;
            // 
            // cboCOM
            // 
            this.cboCOM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCOM.ForeColor = System.Drawing.Color.Maroon;
            this.cboCOM.FormattingEnabled = true;
            this.cboCOM.Location = new System.Drawing.Point(80, 12);
            this.cboCOM.Name = "cboCOM";
            this.cboCOM.Size = new System.Drawing.Size(170, 20);
            this.cboCOM.TabIndex = 20;
            // 
            // lblFlowCtrl
            // 
            this.lblFlowCtrl.AutoSize = true;
            this.lblFlowCtrl.Location = new System.Drawing.Point(37, 156);
            this.lblFlowCtrl.Name = "lblFlowCtrl";
            this.lblFlowCtrl.Size = new System.Drawing.Size(41, 12);
            this.lblFlowCtrl.TabIndex = 19;
            this.lblFlowCtrl.Text = "流  控";
            // 
            // lblParity
            // 
            this.lblParity.AutoSize = true;
            this.lblParity.Location = new System.Drawing.Point(37, 72);
            this.lblParity.Name = "lblParity";
            this.lblParity.Size = new System.Drawing.Size(41, 12);
            this.lblParity.TabIndex = 18;
            this.lblParity.Text = "校验位";
            // 
            // lblStopBit
            // 
            this.lblStopBit.AutoSize = true;
            this.lblStopBit.Location = new System.Drawing.Point(37, 128);
            this.lblStopBit.Name = "lblStopBit";
            this.lblStopBit.Size = new System.Drawing.Size(41, 12);
            this.lblStopBit.TabIndex = 17;
            this.lblStopBit.Text = "停止位";
            // 
            // lblDataBit
            // 
            this.lblDataBit.AutoSize = true;
            this.lblDataBit.Location = new System.Drawing.Point(37, 100);
            this.lblDataBit.Name = "lblDataBit";
            this.lblDataBit.Size = new System.Drawing.Size(41, 12);
            this.lblDataBit.TabIndex = 16;
            this.lblDataBit.Text = "数据位";
            // 
            // lblBaudRate
            // 
            this.lblBaudRate.AutoSize = true;
            this.lblBaudRate.Location = new System.Drawing.Point(37, 44);
            this.lblBaudRate.Name = "lblBaudRate";
            this.lblBaudRate.Size = new System.Drawing.Size(41, 12);
            this.lblBaudRate.TabIndex = 15;
            this.lblBaudRate.Text = "波特率";
            // 
            // lblCOM
            // 
            this.lblCOM.AutoSize = true;
            this.lblCOM.Location = new System.Drawing.Point(37, 16);
            this.lblCOM.Name = "lblCOM";
            this.lblCOM.Size = new System.Drawing.Size(41, 12);
            this.lblCOM.TabIndex = 14;
            this.lblCOM.Text = "串  口";
            // 
            // frmAddSerial
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(291, 239);
            this.Controls.Add(this.cboFlowCtrl);
            this.Controls.Add(this.cboParity);
            this.Controls.Add(this.cboStopBit);
            this.Controls.Add(this.cboDataBit);
            this.Controls.Add(this.cboBaudRate);
            this.Controls.Add(this.cboCOM);
            this.Controls.Add(this.lblFlowCtrl);
            this.Controls.Add(this.lblParity);
            this.Controls.Add(this.lblStopBit);
            this.Controls.Add(this.lblDataBit);
            this.Controls.Add(this.lblBaudRate);
            this.Controls.Add(this.lblCOM);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAddSerial";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "添加串口调试工具";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cboFlowCtrl;
        private System.Windows.Forms.ComboBox cboParity;
        private System.Windows.Forms.ComboBox cboStopBit;
        private System.Windows.Forms.ComboBox cboDataBit;
        private System.Windows.Forms.ComboBox cboBaudRate;
        private System.Windows.Forms.ComboBox cboCOM;
        private System.Windows.Forms.Label lblFlowCtrl;
        private System.Windows.Forms.Label lblParity;
        private System.Windows.Forms.Label lblStopBit;
        private System.Windows.Forms.Label lblDataBit;
        private System.Windows.Forms.Label lblBaudRate;
        private System.Windows.Forms.Label lblCOM;
    }
}
