/*
 * Drives a serial-connected module from a panel of buttons, each of which sends a fixed or
 * composed AT command, and reacts to the module's replies. Every button click goes to one handler,
 * which picks the command by the clicked button's Name and passes it to setSend; setSend clears
 * the reply buffer before sending. Incoming text arrives in receptionData, which appends it to
 * that same buffer. It swaps the LED picture on LED replies. While a baud-rate probe is pending,
 * it moves the port to the probed rate once the module answers with OK followed by that rate.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace APP1
{
    class Module06 : ChildView
    {
        private Button setModuleMain;
        private Button version;
        private Button orderTest;
        private Button seekBaudRate;
        private Button setBaudRate;
        private Button setModuleSlave;
        private TextBox inputName;
        private Button setName;
        private TextBox inputPassword;
        private Button setPassword;

        private PictureBox moduleLed;
        private Button closeLed;
        private Button openLed;

        /// <summary>
        /// Reply text gathered since the last send or the last matched baud answer. It lets an
        /// answer split across several receptions still be matched as a whole.
        /// </summary>
        private string cache = "";
        /// <summary>
        /// Rate strings shared by the selector items, by the probe and by getOrder. The inherited
        /// baudRateCheckPosition indexes into this array, and each entry must parse as an int and
        /// match a getOrder case.
        /// </summary>
        private string[] baudRateArray = new string[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };

        public Module06(Frame context, int width) : base(context, width)
        {
            // Controls are built and wired before isRelax is set.
            initView();
            isRelax = true;
        }

        /// <summary>
        /// Handles one chunk of incoming text. LED replies are handled first and end the call, so
        /// they never reach the baud check, though they are still appended to cache.
        /// </summary>
        protected override void receptionData(string data)
        {
            cache += data;
            // IndexOf(...) == 0 means the chunk starts with the text. For example, "LED ON\r\n"
            // turns the picture blue, while "xLED ON" changes nothing.
            if (data.IndexOf("LED OFF") == 0) { moduleLed.Image = global::APP1.Properties.Resources.newLedGrey; return; }
            else if (data.IndexOf("LED ON") == 0) { moduleLed.Image = global::APP1.Properties.Resources.newLedblue; return; }

            // A value of -1 means no probe answer is awaited. Any other value selects the rate
            // being tried in baudRateArray.
            if (baudRateCheckPosition != -1)
            {
                // The chunk alone, or the whole buffer, must start with the token. For example, at
                // position 3 the token is "OK9600": chunks "OK96" and "00" fail one by one, but
                // the buffer "OK9600" matches. Text left in cache ahead of the token keeps the
                // buffer test from matching.
                if (data.IndexOf("OK" + baudRateArray[baudRateCheckPosition]) == 0 || cache.IndexOf("OK" + baudRateArray[baudRateCheckPosition]) == 0)
                {
                    // Selects the found rate in the rate box, then reopens nothing. Only the
                    // BaudRate of the open port is changed.
                    baudRateBox.SelectedIndex = baudRateBox.Items.IndexOf(baudRateArray[baudRateCheckPosition]);
                    serialPort.BaudRate = int.Parse(baudRateArray[baudRateCheckPosition]);
                    // Clearing the buffer and the position ends the probe, so later replies skip
                    // this check until another probe sets the position.
                    cache = "";
                    baudRateCheckPosition = -1;
                }
            }
        }

        /// <summary>
        /// Creates the controls, sets their layout, and attaches every button to
        /// onClickViewListener. Each button's Name is what that handler switches on.
        /// </summary>
        private void initView()
        {
            this.inputPassword = new TextBox();
            this.setPassword = new Button();
            this.inputName = new TextBox();
            this.setName = new Button();
            this.setBaudRate = new Button();
            this.setModuleSlave = new Button();
            this.setModuleMain = new Button();
            this.version = new Button();
            this.orderTest = new Button();
            this.seekBaudRate = new Button();

            this.openLed = new Button();
            this.closeLed = new Button();
            this.moduleLed = new PictureBox();

            // 
            // inputPassword
            // 
            this.inputPassword.Font = new System.Drawing.Font("楷体", 10F);
            this.inputPassword.Location = new System.Drawing.Point(109, 302);
            this.inputPassword.Name = "inputPassword";
            this.inputPassword.Size = new System.Drawing.Size(93, 23);
            this.inputPassword.TabIndex = 11;
            // 
            // setPassword
            // 
            this.setPassword.Font = new System.Drawing.Font("楷体", 9F);
            this.setPassword.Location = new System.Drawing.Point(7, 300);
            this.setPassword.Name = "setPassword";
            this.setPassword.Size = new System.Drawing.Size(93, 25);
            this.setPassword.TabIndex = 10;
            this.setPassword.Text = "配对密码设置";
            this.setPassword.UseVisualStyleBackColor = true;
            this.setPassword.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // inputName
            // 
            this.inputName.Font = new System.Drawing.Font("楷体", 10F);
            this.inputName.Location = new System.Drawing.Point(109, 262);
            this.inputName.Name = "inputName";
            this.inputName.Size = new System.Drawing.Size(93, 23);
            this.inputName.TabIndex = 9;
            // 
            // setName
            // 
            this.setName.Font = new System.Drawing.Font("楷体", 9F);
            this.setName.Location = new System.Drawing.Point(7, 260);
            this.setName.Name = "setName";
            this.setName.Size = new System.Drawing.Size(93, 25);
            this.setName.TabIndex = 8;
            this.setName.Text = "蓝牙名称设置";
            this.setName.UseVisualStyleBackColor = true;
            this.setName.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // baudRateSwitch
            // 
            this.baudRateSwitch.Location = new System.Drawing.Point(109, 223);
            this.baudRateSwitch.TabIndex = 7;
            this.baudRateSwitch.Items.AddRange(baudRateArray);
            // Preselects 9600, which is index 3 of baudRateArray.
            this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");
            // 
            // setBaudRate
            // 
            this.setBaudRate.Font = new System.Drawing.Font("楷体", 10F);
            this.setBaudRate.Location = new System.Drawing.Point(7, 220);
            this.setBaudRate.Name = "setBaudRate";
            this.setBaudRate.Size = new System.Drawing.Size(93, 25);
            this.setBaudRate.TabIndex = 6;
            this.setBaudRate.Text = "波特率设置";
            this.setBaudRate.UseVisualStyleBackColor = true;
            this.setBaudRate.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // setModuleSlave
            // 
            this.setModuleSlave.Font = new System.Drawing.Font("楷体", 9F);
            this.setModuleSlave.Location = new System.Drawing.Point(7, 176);
            this.setModuleSlave.Name = "setModuleSlave";
            this.setModuleSlave.Size = new System.Drawing.Size(93, 25);
            this.setModuleSlave.TabIndex = 5;
            this.setModuleSlave.Text = "设置模块从机";
            this.setModuleSlave.UseVisualStyleBackColor = true;
            this.setModuleSlave.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // setModuleMain
            // 
            this.setModuleMain.Font = new System.Drawing.Font("楷体", 9F);
            this.setModuleMain.Location = new System.Drawing.Point(7, 135);
            this.setModuleMain.Name = "setModuleMain";
            this.setModuleMain.Size = new System.Drawing.Size(93, 25);
            this.setModuleMain.TabIndex = 4;
            this.setModuleMain.Text = "设置模块主机";
            this.setModuleMain.UseVisualStyleBackColor = true;
            this.setModuleMain.Click += new System.EventHandler(this.onClickViewListener);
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
            // openLed
            // 
            this.openLed.Font = new System.Drawing.Font("楷体", 9.5F);
            this.openLed.Location = new System.Drawing.Point(106, 94);
            this.openLed.Name = "openLed";
            this.openLed.Size = new System.Drawing.Size(93, 25);
            this.openLed.TabIndex = 12;
            this.openLed.Text = "打开LED";
            this.openLed.UseVisualStyleBackColor = true;
            this.openLed.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // closeLed
            // 
            this.closeLed.Font = new System.Drawing.Font("楷体", 9.5F);
            this.closeLed.Location = new System.Drawing.Point(106, 135);
            this.closeLed.Name = "closeLed";
            this.closeLed.Size = new System.Drawing.Size(93, 25);
            this.closeLed.TabIndex = 13;
            this.closeLed.Text = "关闭LED";
            this.closeLed.UseVisualStyleBackColor = true;
            this.closeLed.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // moduleLed
            // 
            this.moduleLed.Image = global::APP1.Properties.Resources.newLedblue;
            this.moduleLed.Location = new System.Drawing.Point(145, 180);
            this.moduleLed.Name = "moduleLed";
            this.moduleLed.Size = new System.Drawing.Size(16, 16);
            this.moduleLed.TabIndex = 14;
            this.moduleLed.TabStop = false;

            // All controls go into the inherited groupVessel container.
            groupVessel.Controls.Add(this.moduleLed);
            groupVessel.Controls.Add(this.closeLed);
            groupVessel.Controls.Add(this.openLed);
            groupVessel.Controls.Add(this.inputPassword);
            groupVessel.Controls.Add(this.setPassword);
            groupVessel.Controls.Add(this.inputName);
            groupVessel.Controls.Add(this.setName);
            groupVessel.Controls.Add(this.baudRateSwitch);
            groupVessel.Controls.Add(this.setBaudRate);
            groupVessel.Controls.Add(this.setModuleSlave);
            groupVessel.Controls.Add(this.setModuleMain);
            groupVessel.Controls.Add(this.version);
            groupVessel.Controls.Add(this.orderTest);
            groupVessel.Controls.Add(this.seekBaudRate);
        }

        /// <summary>
        /// Only buttons are wired here, so the cast holds. A button whose Name differs from its
        /// field name falls through the switch and sends nothing.
        /// </summary>
        private void onClickViewListener(object sender, EventArgs e)
        {
            switch (((Button)sender).Name)
            {
                // 设置模块主机
                case nameof(setModuleMain): setSend("AT+ROLE=M",false); break;
                // 固件版本
                case nameof(version): setSend("AT+VERSION", false); break;
                // 测试指令
                case nameof(orderTest): setSend("AT", false); break;
                // 波特率查询
                case nameof(seekBaudRate): seekModuleBaudRate(650, baudRateArray, "AT"); break;
                // 设置波特率
                case nameof(setBaudRate): setSend(getOrder(baudRateSwitch.Text), false); break;
                // 设置模块从机
                case nameof(setModuleSlave): setSend("AT+ROLE=S", false); break;
                // 设置蓝牙名称
                case nameof(setName):
                    // The name is appended directly after the prefix. For example, "abc" sends
                    // "AT+NAMEabc", and an empty box sends "AT+NAME". This is the only command
                    // sent with isInquire true.
                    if (testLength(inputName.Text)) { setSend("AT+NAME" + inputName.Text, true); }
                    break;
                // 设置配对密码
                case nameof(setPassword):
                    // The PIN text is appended without a separator, after the same 20-character
                    // limit that applies to names.
                    if (testLength(inputPassword.Text)) { setSend("AT+PIN" + inputPassword.Text, false); }
                    break;
                // LED
                case nameof(closeLed): setSend("AT+LED0", false); break;
                case nameof(openLed): setSend("AT+LED1", false); break;
            }
        }

        /// <summary>
        /// Clears cache so that reply matching starts fresh for this command. The command is shown
        /// in showOrder only when moduleSendData reports success.
        /// </summary>
        private void setSend(string data, bool isInquire)
        {
            cache = "";
            if (moduleSendData(data, isInquire)) { showOrder.Text = data; }
        }

        /// <summary>
        /// Maps a rate string to a numbered BAUD command. For example, "115200" becomes "AT+BAUD8"
        /// and "921600" becomes "AT+BAUDB". An unknown string leaves just "AT+".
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
        /// Allows up to 20 characters, so 20 passes and 21 shows a message box and returns false.
        /// An empty string passes.
        /// </summary>
        private bool testLength(string data)
        {
            if (data.Length <= 20) { return true; }
            MessageBox.Show("设置字符长度不能大于20", "提示");
            return false;
        }
    }
}
