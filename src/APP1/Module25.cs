/*
 * Builds the control panel for a WiFi serial module. Its buttons send AT commands for mode, reset
 * and router settings, and a group box collects the network name and password. onClickViewListener
 * routes each click either to the inherited baud-rate probe, which uses +++ as its command, or to
 * setSendData, which shows a command only when the send succeeds. The router button first runs
 * testConnect, which checks the name with testLength and the password with testPassword.
 * receptionData collects replies in cache and, when the command-mode banner appears during a
 * probe, switches the port to the rate being tested.
 */
namespace APP1
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    internal class Module25 : ChildView
    {
        private Button allDataReset;
        /// <summary>
        /// Collects reply text across chunks, so the command-mode banner is still detected when it
        /// arrives split. It is cleared when a baud probe starts and once the banner is found.
        /// </summary>
        private string cache = "";
        private Button connectRoute;
        /// <summary>
        /// Rates offered to the probe, eleven entries from 1200 to 921600. receptionData indexes
        /// this array with baudRateCheckPosition and parses the chosen entry as the new port rate.
        /// </summary>
        private string[] baudRateArray = new string[] { 
            "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", 
            "921600"
         };
        private GroupBox groupBox7;
        private Button moduleAP;
        private Button moduleAPDELAY;
        private Button moduleApSta;
        private Button moduleReset;
        private Button moduleSTA;
        private Button openOrder;
        private Button orderList;
        private Button orderTest;
        private TextBox wifiPassword;
        private Label label11;
        private TextBox wifiName;
        private Label label10;
        private Button seekBaudRate;
        private Button exitOrder;

        public Module25(Frame context, int width) : base(context, width)
        {
            this.initView();
        }

        /// <summary>
        /// Creates and lays out the controls, then adds them to groupVessel. Every button's Click
        /// goes to onClickViewListener, which matches on Name, so each Name set here must equal a
        /// case label there.
        /// </summary>
        private void initView()
        {
            this.seekBaudRate = new Button();
            this.openOrder = new Button();
            this.orderList = new Button();
            this.orderTest = new Button();
            this.exitOrder = new Button();
            this.moduleReset = new Button();
            this.allDataReset = new Button();
            this.moduleAP = new Button();
            this.moduleSTA = new Button();
            this.moduleApSta = new Button();
            this.moduleAPDELAY = new Button();
            this.groupBox7 = new GroupBox();
            this.label10 = new Label();
            this.wifiName = new TextBox();
            this.label11 = new Label();
            this.wifiPassword = new TextBox();
            this.connectRoute = new Button();
            this.seekBaudRate.Font = new Font("楷体", 10f);
            this.seekBaudRate.Location = new Point(7, 43);
            this.seekBaudRate.Name = "seekBaudRate";
            this.seekBaudRate.Size = new Size(93, 25);
            this.seekBaudRate.Text = "波特率查询";
            this.seekBaudRate.UseVisualStyleBackColor = true;
            this.seekBaudRate.Click += new System.EventHandler(this.onClickViewListener);
            this.openOrder.Font = new Font("楷体", 9.5f);
            this.openOrder.Location = new Point(7, 73);
            this.openOrder.Name = "openOrder";
            this.openOrder.Size = new Size(93, 25);
            this.openOrder.TabIndex = 1;
            this.openOrder.Text = "进入AT指令";
            this.openOrder.UseVisualStyleBackColor = true;
            this.openOrder.Click += new System.EventHandler(this.onClickViewListener);
            this.orderList.Font = new Font("楷体", 9.5f);
            this.orderList.Location = new Point(106, 43);
            this.orderList.Name = "orderList";
            this.orderList.Size = new Size(93, 25);
            this.orderList.TabIndex = 2;
            this.orderList.Text = "AT指令表";
            this.orderList.UseVisualStyleBackColor = true;
            this.orderList.Click += new System.EventHandler(this.onClickViewListener);
            this.orderTest.Font = new Font("楷体", 10f);
            this.orderTest.Location = new Point(7, 105);
            this.orderTest.Name = "orderTest";
            this.orderTest.Size = new Size(93, 25);
            this.orderTest.TabIndex = 3;
            this.orderTest.Text = "测试指令";
            this.orderTest.UseVisualStyleBackColor = true;
            this.orderTest.Click += new System.EventHandler(this.onClickViewListener);
            this.exitOrder.Font = new Font("楷体", 9.5f);
            this.exitOrder.Location = new Point(106, 75);
            this.exitOrder.Name = "exitOrder";
            this.exitOrder.Size = new Size(93, 25);
            this.exitOrder.TabIndex = 4;
            this.exitOrder.Text = "退出AT指令";
            this.exitOrder.UseVisualStyleBackColor = true;
            this.exitOrder.Click += new System.EventHandler(this.onClickViewListener);
            this.moduleReset.Font = new Font("楷体", 10f);
            this.moduleReset.Location = new Point(7, 135);
            this.moduleReset.Name = "moduleReset";
            this.moduleReset.Size = new Size(93, 25);
            this.moduleReset.TabIndex = 5;
            this.moduleReset.Text = "模块重启";
            this.moduleReset.UseVisualStyleBackColor = true;
            this.moduleReset.Click += new System.EventHandler(this.onClickViewListener);
            this.allDataReset.Font = new Font("楷体", 9f);
            this.allDataReset.Location = new Point(106, 106);
            this.allDataReset.Name = "allDataReset";
            this.allDataReset.Size = new Size(93, 25);
            this.allDataReset.TabIndex = 6;
            this.allDataReset.Text = "恢复出厂设置";
            this.allDataReset.UseVisualStyleBackColor = true;
            this.allDataReset.Click += new System.EventHandler(this.onClickViewListener);
            this.moduleAP.Font = new Font("楷体", 9.5f);
            this.moduleAP.Location = new Point(58, 165);
            this.moduleAP.Name = "moduleAP";
            this.moduleAP.Size = new Size(93, 25);
            this.moduleAP.TabIndex = 1;
            this.moduleAP.Text = "AP模式";
            this.moduleAP.UseVisualStyleBackColor = true;
            this.moduleAP.Click += new System.EventHandler(this.onClickViewListener);
            this.moduleSTA.Font = new Font("楷体", 9.5f);
            this.moduleSTA.Location = new Point(106, 135);
            this.moduleSTA.Name = "moduleSTA";
            this.moduleSTA.Size = new Size(93, 25);
            this.moduleSTA.TabIndex = 2;
            this.moduleSTA.Text = "STA模式";
            this.moduleSTA.UseVisualStyleBackColor = true;
            this.moduleSTA.Click += new System.EventHandler(this.onClickViewListener);
            this.moduleApSta.Font = new Font("楷体", 9.5f);
            this.moduleApSta.Location = new Point(45, 195);
            this.moduleApSta.Name = "moduleApSta";
            this.moduleApSta.Size = new Size(120, 25);
            this.moduleApSta.TabIndex = 3;
            this.moduleApSta.Text = "AP+STA模式";
            this.moduleApSta.UseVisualStyleBackColor = true;
            this.moduleApSta.Click += new System.EventHandler(this.onClickViewListener);
            this.moduleAPDELAY.Font = new Font("楷体", 9.5f);
            this.moduleAPDELAY.Location = new Point(32, 225);
            this.moduleAPDELAY.Name = "moduleAPDELAY";
            this.moduleAPDELAY.Size = new Size(142, 25);
            this.moduleAPDELAY.TabIndex = 4;
            this.moduleAPDELAY.Text = "APDELAY+STA模式";
            this.moduleAPDELAY.UseVisualStyleBackColor = true;
            this.moduleAPDELAY.Click += new System.EventHandler(this.onClickViewListener);
            // The name field, password field and router button sit inside groupBox7, so their
            // Location values are relative to that box rather than to groupVessel.
            this.groupBox7.Controls.Add(this.connectRoute);
            this.groupBox7.Controls.Add(this.wifiPassword);
            this.groupBox7.Controls.Add(this.label11);
            this.groupBox7.Controls.Add(this.wifiName);
            this.groupBox7.Controls.Add(this.label10);
            this.groupBox7.Font = new Font("楷体", 10f);
            this.groupBox7.Location = new Point(7, 249);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new Size(192, 127);
            this.groupBox7.TabIndex = 8;
            this.groupBox7.TabStop = false;
            this.label10.AutoSize = true;
            this.label10.Location = new Point(7, 23);
            this.label10.Name = "label10";
            this.label10.Size = new Size(35, 14);
            this.label10.TabIndex = 0;
            this.label10.Text = "名称";
            this.wifiName.Location = new Point(48, 20);
            this.wifiName.Name = "wifiName";
            this.wifiName.Size = new Size(138, 23);
            this.wifiName.TabIndex = 1;
            this.label11.AutoSize = true;
            this.label11.Location = new Point(10, 62);
            this.label11.Name = "label11";
            this.label11.Size = new Size(35, 14);
            this.label11.TabIndex = 2;
            this.label11.Text = "密码";
            this.wifiPassword.Location = new Point(48, 59);
            this.wifiPassword.Name = "wifiPassword";
            this.wifiPassword.Size = new Size(138, 23);
            this.wifiPassword.TabIndex = 3;
            this.connectRoute.Location = new Point(23, 95);
            this.connectRoute.Name = "connectRoute";
            this.connectRoute.Size = new Size(153, 25);
            this.connectRoute.TabIndex = 4;
            this.connectRoute.Text = "模块连接路由器设置";
            this.connectRoute.UseVisualStyleBackColor = true;
            this.connectRoute.Click += new System.EventHandler(this.onClickViewListener);
            // The mode and command buttons are added to groupVessel directly, while the WiFi
            // fields arrive through groupBox7 as a single child.
            this.groupVessel.Controls.Add(this.groupBox7);
            this.groupVessel.Controls.Add(this.allDataReset);
            this.groupVessel.Controls.Add(this.moduleReset);
            this.groupVessel.Controls.Add(this.moduleAP);
            this.groupVessel.Controls.Add(this.moduleSTA);
            this.groupVessel.Controls.Add(this.moduleApSta);
            this.groupVessel.Controls.Add(this.moduleAPDELAY);
            this.groupVessel.Controls.Add(this.exitOrder);
            this.groupVessel.Controls.Add(this.orderTest);
            this.groupVessel.Controls.Add(this.orderList);
            this.groupVessel.Controls.Add(this.openOrder);
            this.groupVessel.Controls.Add(this.seekBaudRate);
            // Layout is resumed without an immediate pass and then performed once, after all
            // controls have been added.
            this.groupVessel.ResumeLayout(false);
            this.groupVessel.PerformLayout();
        }

        private void onClickViewListener(object sender, EventArgs e)
        {
            // Every case returns at once; a Name with no matching case does nothing.
            switch (((Button) sender).Name)
            {
                case "seekBaudRate":
                    // Clearing cache first keeps text received before the probe from being joined
                    // with the probe's replies when searching for the banner.
                    this.cache = "";
                    // The probe gets the full rate list and +++ as its command. Its success is
                    // judged in receptionData by the command-mode banner, not by an OK reply.
                    base.seek12ModuleBaudRate(500, this.baudRateArray, "+++");
                    return;

                case "openOrder":
                    // Sent through setSendData like the other commands, so it appears in showOrder
                    // only if moduleSendData reports success.
                    this.setSendData("+++", false);
                    return;

                case "orderList":
                    this.setSendData("AT+HELP", false);
                    return;

                case "orderTest":
                    this.setSendData("AT", false);
                    return;

                case "exitOrder":
                    this.setSendData("AT+ENTM", false);
                    return;

                case "moduleReset":
                    this.setSendData("AT+RESET", false);
                    return;

                case "allDataReset":
                    this.setSendData("AT+DEFAULT", false);
                    return;

                case "moduleAP":
                    this.setSendData("AT+WMODE=AP", false);
                    return;

                case "moduleSTA":
                    this.setSendData("AT+WMODE=STA", false);
                    return;

                case "moduleApSta":
                    this.setSendData("AT+WMODE=AP+STA", false);
                    return;

                case "moduleAPDELAY":
                    this.setSendData("AT+WMODE=APDELAY+STA", false);
                    return;

                case "connectRoute":
                    // The command is built only after both fields pass testConnect; for example,
                    // name home and password NONE give AT+WSTA=home,NONE. This is the only send in
                    // this class that passes true for isInquire.
                    if (this.testConnect(this.wifiName.Text, this.wifiPassword.Text))
                    {
                        this.setSendData("AT+WSTA=" + this.wifiName.Text + "," + this.wifiPassword.Text, true);
                    }
                    return;
            }
        }

        /// <summary>
        /// The banner may stand anywhere in the cache, which already holds the new chunk, so a
        /// banner split across chunks after other text still matches.
        /// </summary>
        protected override void receptionData(string data)
        {
            // Every chunk is appended. cache is emptied only here and when a probe starts, so
            // replies without the banner keep accumulating.
            this.cache = this.cache + data;
            if (this.cache.IndexOf("ENTERED LOCAL CONTROL MODE") != -1)
            {
                // Cleared before acting, so the same banner cannot match again on the next chunk.
                this.cache = "";
                // Waits 100 ms before switching the port rate, blocking the thread that runs
                // receptionData.
                Thread.Sleep(100);
                // Acts only during a probe; outside one, the banner just empties cache.
                if (this.baudRateCheckPosition != -1)
                {
                    // Selects the rate that produced the banner in baudRateBox and applies it to
                    // the port; at index 7, for example, the port is set to 115200. Setting -1
                    // afterwards ends the probe.
                    this.baudRateBox.SelectedIndex = this.baudRateBox.Items.IndexOf(this.baudRateArray[this.baudRateCheckPosition]);
                    this.serialPort.BaudRate = int.Parse(this.baudRateArray[this.baudRateCheckPosition]);
                    this.baudRateCheckPosition = -1;
                }
            }
        }

        /// <summary>
        /// moduleSendData reports whether the send went through. On false, showOrder keeps its
        /// previous text.
        /// </summary>
        private void setSendData(string data, bool isInquire)
        {
            if (this.moduleSendData(data, isInquire))
            {
                this.showOrder.Text = data;
            }
        }

        /// <summary>
        /// Tests wifiName.Text directly rather than the name argument; at its only call site both
        /// hold the same text. Because &amp;&amp; stops at the first failing check, the user sees
        /// at most one message box.
        /// </summary>
        private bool testConnect(string name, string password)
        {
            if (this.wifiName.Text.Equals(""))
            {
                MessageBox.Show("请输入WiFi的名称", "提示");
                return false;
            }
            // testLength is applied only to the name; the password is judged by testPassword
            // alone, so a password of up to 64 characters can pass.
            return (this.testLength(name) && this.testPassword(password));
        }

        private bool testLength(string data)
        {
            // Accepts at most 16 characters, e.g. a 17-character name is refused.
            if (data.Length <= 16)
            {
                return true;
            }
            MessageBox.Show("设置字符长度不能大于16", "提示");
            return false;
        }

        /// <summary>
        /// Accepts exactly NONE as a password, case-sensitive; any other password must be 8 to 64
        /// characters long, inclusive. A 7-character password is refused, 8 and 64 pass, and 65 is
        /// refused. Lowercase none has only 4 characters, so it is refused with the message.
        /// </summary>
        private bool testPassword(string password)
        {
            if (password.Equals("NONE"))
            {
                return true;
            }
            if ((password.Length < 8) || (password.Length > 64))
            {
                MessageBox.Show("密码限制在 8-64 个字符，不加密则设置为 NONE", "提示");
                return false;
            }
            return true;
        }
    }
}
