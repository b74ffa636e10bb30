/*
 * Sends AT commands to a serial-connected module from a panel of buttons covering test, firmware
 * version, baud query and setting, name and PIN. One click handler maps the clicked button's Name
 * to a command and sends it through setSend, which clears the reply buffer first. receptionData
 * gathers replies in that buffer. While the inherited baudRateCheckPosition marks a pending probe,
 * it switches the rate box and the port rate when the reply starts with OK plus the probed rate.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace APP1
{
    class Module07 : ChildView
    {
        private Button version;
        private Button orderTest;
        private Button seekBaudRate;
        private Button setBaudRate;
        private TextBox inputName;
        private Button setName;
        private TextBox inputPassword;
        private Button setPassword;

        /// <summary>
        /// Replies collected since the last send or the last baud match.
        /// </summary>
        private string cache = "";
        /// <summary>
        /// Shared by the rate selector, the probe and getOrder. Its order is what
        /// baudRateCheckPosition indexes.
        /// </summary>
        private string[] baudRateArray = new string[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };

        public Module07(Frame context, int width) : base(context, width)
        {
            initView();
            isRelax = true;
        }

        /// <summary>
        /// Every chunk is appended to cache before any check. Only the baud probe answer is acted
        /// on.
        /// </summary>
        protected override void receptionData(string data)
        {
            cache += data;
            if (baudRateCheckPosition != -1)
            {
                // A match needs either this chunk or the whole buffer to begin with "OK" and the
                // rate. For example, at position 7 the token is "OK115200", and "OK1152" followed
                // by "00" matches through the buffer.
                if (data.IndexOf("OK" + baudRateArray[baudRateCheckPosition]) == 0 || cache.IndexOf("OK" + baudRateArray[baudRateCheckPosition]) == 0)
                {
                    baudRateBox.SelectedIndex = baudRateBox.Items.IndexOf(baudRateArray[baudRateCheckPosition]);
                    // The array holds only digit strings, so int.Parse succeeds for any index.
                    serialPort.BaudRate = int.Parse(baudRateArray[baudRateCheckPosition]);
                    cache = "";
                    // Resetting to -1 stops further checks until the next probe.
                    baudRateCheckPosition = -1;
                }
            }
        }

        /// <summary>
        /// Builds and positions the controls and attaches every button to onClickViewListener. The
        /// buttons' Name values must equal their field names for that handler's switch.
        /// </summary>
        private void initView()
        {
            this.inputPassword = new TextBox();
            this.setPassword = new Button();
            this.inputName = new TextBox();
            this.setName = new Button();
            this.setBaudRate = new Button();
            this.version = new Button();
            this.orderTest = new Button();
            this.seekBaudRate = new Button();

            // 
            // seekBaudRate
            // 
            this.seekBaudRate.Font = new System.Drawing.Font("楷体", 10F);
            this.seekBaudRate.Location = new System.Drawing.Point(6, 56);
            this.seekBaudRate.Name = "seekBaudRate";
            this.seekBaudRate.Size = new System.Drawing.Size(93, 25);
            this.seekBaudRate.TabIndex = 1;
            this.seekBaudRate.Text = "波特率查询";
            this.seekBaudRate.UseVisualStyleBackColor = true;
            this.seekBaudRate.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // orderTest
            // 
            this.orderTest.Font = new System.Drawing.Font("楷体", 10F);
            this.orderTest.Location = new System.Drawing.Point(106, 56);
            this.orderTest.Name = "orderTest";
            this.orderTest.Size = new System.Drawing.Size(93, 25);
            this.orderTest.TabIndex = 2;
            this.orderTest.Text = "测试指令";
            this.orderTest.UseVisualStyleBackColor = true;
            this.orderTest.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // version
            // 
            this.version.Font = new System.Drawing.Font("楷体", 10F);
            this.version.Location = new System.Drawing.Point(7, 94);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(93, 25);
            this.version.TabIndex = 3;
            this.version.Text = "固件版本";
            this.version.UseVisualStyleBackColor = true;
            this.version.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // setBaudRate
            // 
            this.setBaudRate.Font = new System.Drawing.Font("楷体", 10F);
            this.setBaudRate.Location = new System.Drawing.Point(7, 135);
            this.setBaudRate.Name = "setBaudRate";
            this.setBaudRate.Size = new System.Drawing.Size(93, 25);
            this.setBaudRate.TabIndex = 6;
            this.setBaudRate.Text = "波特率设置";
            this.setBaudRate.UseVisualStyleBackColor = true;
            this.setBaudRate.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // baudRateSwitch
            // 
            this.baudRateSwitch.Location = new System.Drawing.Point(109, 138);
            this.baudRateSwitch.TabIndex = 7;
            this.baudRateSwitch.Items.AddRange(baudRateArray);
            // The selector starts on 9600.
            this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");
            // 
            // setName
            // 
            this.setName.Font = new System.Drawing.Font("楷体", 9F);
            this.setName.Location = new System.Drawing.Point(7, 175);
            this.setName.Name = "setName";
            this.setName.Size = new System.Drawing.Size(93, 25);
            this.setName.TabIndex = 8;
            this.setName.Text = "蓝牙名称设置";
            this.setName.UseVisualStyleBackColor = true;
            this.setName.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // inputName
            // 
            this.inputName.Font = new System.Drawing.Font("楷体", 10F);
            this.inputName.Location = new System.Drawing.Point(109, 177);
            this.inputName.Name = "inputName";
            this.inputName.Size = new System.Drawing.Size(93, 23);
            this.inputName.TabIndex = 9;
            // 
            // setPassword
            // 
            this.setPassword.Font = new System.Drawing.Font("楷体", 9F);
            this.setPassword.Location = new System.Drawing.Point(7, 215);
            this.setPassword.Name = "setPassword";
            this.setPassword.Size = new System.Drawing.Size(93, 25);
            this.setPassword.TabIndex = 10;
            this.setPassword.Text = "配对密码设置";
            this.setPassword.UseVisualStyleBackColor = true;
            this.setPassword.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // inputPassword
            // 
            this.inputPassword.Font = new System.Drawing.Font("楷体", 10F);
            this.inputPassword.Location = new System.Drawing.Point(109, 217);
            this.inputPassword.Name = "inputPassword";
            this.inputPassword.Size = new System.Drawing.Size(93, 23);
            this.inputPassword.TabIndex = 11;

            groupVessel.Controls.Add(this.inputPassword);
            groupVessel.Controls.Add(this.setPassword);
            groupVessel.Controls.Add(this.inputName);
            groupVessel.Controls.Add(this.setName);
            groupVessel.Controls.Add(this.baudRateSwitch);
            groupVessel.Controls.Add(this.setBaudRate);
            groupVessel.Controls.Add(this.version);
            groupVessel.Controls.Add(this.orderTest);
            groupVessel.Controls.Add(this.seekBaudRate);
        }

        /// <summary>
        /// The cast assumes only buttons are wired. A Name outside the cases does nothing.
        /// </summary>
        private void onClickViewListener(object sender, EventArgs e)
        {
            switch (((Button)sender).Name)
            {
                // 固件版本
                case nameof(version): setSend("AT+VERSION"); break;
                // 测试指令
                case nameof(orderTest): setSend("AT"); break;
                // 波特率查询
                case nameof(seekBaudRate): seekModuleBaudRate(650, baudRateArray, "AT"); break;
                // 设置波特率
                case nameof(setBaudRate): setSend(getOrder(baudRateSwitch.Text)); break;
                // 设置蓝牙名称
                case nameof(setName):
                    // The text is appended as is, so "abc" sends "AT+NAMEabc" and an empty box
                    // sends "AT+NAME".
                    if (testLength(inputName.Text)) { setSend("AT+NAME" + inputName.Text); }
                    break;
                // 设置配对密码
                case nameof(setPassword):
                    if (testLength(inputPassword.Text)) { setSend("AT+PIN" + inputPassword.Text); }
                    break;
            }
        }

        /// <summary>
        /// Always sends with isInquire false. It clears cache first, so baud matching is not thrown
        /// off by older replies. The command is shown only if moduleSendData returns true.
        /// </summary>
        private void setSend(string data)
        {
            cache = "";
            if (moduleSendData(data, false)) { showOrder.Text = data; }
        }

        /// <summary>
        /// Rates map in array order to BAUD1 through BAUD9, then BAUDA and BAUDB. For example,
        /// "38400" gives "AT+BAUD6".
        /// </summary>
        private string getOrder(string baudRate)
        {
            string order = "AT+";
            switch (baudRate)
            {
                case "1200": order += "BAUD1"; break;
                case "2400": order += "BAUD2"; break;
                case "4800": order += "BAUD3"; break;
                case "9600": order += "BAUD4"; break;
                case "19200": order += "BAUD5"; break;
                case "38400": order += "BAUD6"; break;
                case "57600": order += "BAUD7"; break;
                case "115200": order += "BAUD8"; break;
                case "230400": order += "BAUD9"; break;
                case "460800": order += "BAUDA"; break;
                case "921600": order += "BAUDB"; break;
            }
            return order;
        }

        /// <summary>
        /// Rejects text longer than 20 characters with a message box. Lengths of 0 through 20 pass.
        /// </summary>
        private bool testLength(string data)
        {
            if (data.Length <= 20) { return true; }
            MessageBox.Show("设置字符长度不能大于20", "提示");
            return false;
        }
    }
}
