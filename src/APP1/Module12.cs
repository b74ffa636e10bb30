/*
 * Builds a panel of buttons that send AT commands over the serial port inherited from ChildView,
 * and reacts to the module's replies. Every click goes through onClickViewListener, which either
 * starts the inherited baud-rate probe or calls setSend. setSend raises RTS with setRts, sends the
 * command, shows it, and may then drop RTS again with resetRts. receptionData watches the replies:
 * a matching baud reply during a probe switches the port rate and restarts the module through
 * restartModule, and a DEFAULT reply also restarts it. An OK reply drops RTS once setRts has
 * raised it, and the isCheckRts box decides whether RTS stays high after these steps.
 */
namespace APP1
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    internal class Module12 : ChildView
    {
        private Button allDataReset;
        /// <summary>
        /// Candidate rates for both the probe and the set-rate combo. receptionData indexes this
        /// array with baudRateCheckPosition, and int.Parse on an entry always succeeds because each
        /// entry is a plain number.
        /// </summary>
        private string[] baudRateArray = new string[] { 
            "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200"
         };
        /// <summary>
        /// Becomes true the first time setRts raises RTS and is never cleared in this class. From
        /// then on, every reply starting with OK makes receptionData call resetRts.
        /// </summary>
        private bool isSetModule = false;
        private Button orderTest;
        private Button seekAllData;
        private Button seekBaudRate;
        private Button setBaudRate;
        private Button setChannel;

        private Button version;
        private TextBox inputChannel;

        public Module12(Frame context, int width) : base(context, width)
        {
            this.initView();
        }

        /// <summary>
        /// Creates the buttons and the channel box, places them in groupVessel and wires every
        /// button to onClickViewListener. That handler tells the buttons apart by Name, so each
        /// Name set here must match a case label there.
        /// </summary>
        private void initView()
        {
            this.setBaudRate = new Button();
            this.allDataReset = new Button();
            this.seekAllData = new Button();
            this.version = new Button();
            this.orderTest = new Button();
            this.seekBaudRate = new Button();
            this.setChannel = new Button();
            this.inputChannel = new TextBox();
            this.setBaudRate.Font = new Font("楷体", 10f);
            this.setBaudRate.Location = new Point(7, 219);
            this.setBaudRate.Name = "setBaudRate";
            this.setBaudRate.Size = new Size(93, 25);
            this.setBaudRate.TabIndex = 6;
            this.setBaudRate.Text = "波特率设置";
            this.setBaudRate.UseVisualStyleBackColor = true;
            this.setBaudRate.Click += new System.EventHandler(this.onClickViewListener);
            this.allDataReset.Font = new Font("楷体", 9f);
            this.allDataReset.Location = new Point(105, 181);
            this.allDataReset.Name = "allDataReset";
            this.allDataReset.Size = new Size(93, 25);
            this.allDataReset.TabIndex = 5;
            this.allDataReset.Text = "恢复出厂设置";
            this.allDataReset.UseVisualStyleBackColor = true;
            this.allDataReset.Click += new System.EventHandler(this.onClickViewListener);
            this.seekAllData.Font = new Font("楷体", 9f);
            this.seekAllData.Location = new Point(7, 181);
            this.seekAllData.Name = "seekAllData";
            this.seekAllData.Size = new Size(93, 25);
            this.seekAllData.TabIndex = 4;
            this.seekAllData.Text = "查看所有参数";
            this.seekAllData.UseVisualStyleBackColor = true;
            this.seekAllData.Click += new System.EventHandler(this.onClickViewListener);
            this.version.Font = new Font("楷体", 10f);
            this.version.Location = new Point(7, 143);
            this.version.Name = "version";
            this.version.Size = new Size(93, 25);
            this.version.TabIndex = 3;
            this.version.Text = "固件版本";
            this.version.UseVisualStyleBackColor = true;
            this.version.Click += new System.EventHandler(this.onClickViewListener);
            this.orderTest.Font = new Font("楷体", 10f);
            this.orderTest.Location = new Point(7, 106);
            this.orderTest.Name = "orderTest";
            this.orderTest.Size = new Size(93, 25);
            this.orderTest.TabIndex = 2;
            this.orderTest.Text = "测试指令";
            this.orderTest.UseVisualStyleBackColor = true;
            this.orderTest.Click += new System.EventHandler(this.onClickViewListener);
            this.seekBaudRate.Font = new Font("楷体", 10f);
            this.seekBaudRate.Location = new Point(7, 68);
            this.seekBaudRate.Name = "seekBaudRate";
            this.seekBaudRate.Size = new Size(93, 25);
            this.seekBaudRate.TabIndex = 1;
            this.seekBaudRate.Text = "波特率查询";
            this.seekBaudRate.UseVisualStyleBackColor = true;
            this.seekBaudRate.Click += new System.EventHandler(this.onClickViewListener);
            this.showOrder.BackColor = Color.Silver;
            this.showOrder.BorderStyle = BorderStyle.FixedSingle;
            this.showOrder.Cursor = Cursors.Arrow;
            this.showOrder.Font = new Font("微软雅黑", 10f);
            this.showOrder.ForeColor = Color.Blue;
            this.showOrder.Location = new Point(7, 14);
            this.showOrder.Multiline = true;
            this.showOrder.Name = "showOrder";
            this.showOrder.Size = new Size(192, 42);
            this.showOrder.TabIndex = 0;
            this.setChannel.Font = new Font("楷体", 9f);
            this.setChannel.Location = new Point(7, 257);
            this.setChannel.Name = "setChannel";
            this.setChannel.Size = new Size(93, 25);
            this.setChannel.TabIndex = 8;
            this.setChannel.Text = "无线通信频道";
            this.setChannel.UseVisualStyleBackColor = true;
            this.setChannel.Click += new System.EventHandler(this.onClickViewListener);
            this.inputChannel.Font = new Font("楷体", 10f);
            this.inputChannel.Location = new Point(106, 257);
            this.inputChannel.Name = "inputChannel";
            this.inputChannel.Size = new Size(93, 23);
            this.inputChannel.TabIndex = 9;
            // The combo starts on 9600, which IndexOf finds at position 3 of baudRateArray.
            this.baudRateSwitch.Items.AddRange(this.baudRateArray);
            this.baudRateSwitch.Location = new Point(105, 222);
            this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");
            this.groupVessel.Controls.Add(this.inputChannel);
            this.groupVessel.Controls.Add(this.setChannel);
            this.groupVessel.Controls.Add(this.baudRateSwitch);
            this.groupVessel.Controls.Add(this.setBaudRate);
            this.groupVessel.Controls.Add(this.allDataReset);
            this.groupVessel.Controls.Add(this.seekAllData);
            this.groupVessel.Controls.Add(this.version);
            this.groupVessel.Controls.Add(this.orderTest);
            this.groupVessel.Controls.Add(this.seekBaudRate);
        }

        private void onClickViewListener(object sender, EventArgs e)
        {
            // Dispatches on the button's Name; a Name with no matching case does nothing.
            switch (((Button) sender).Name)
            {
                case "seekBaudRate":
                    // RTS is raised before the probe starts. The inherited probe receives the rate
                    // list and plain AT as its command, and the replies are matched later in
                    // receptionData.
                    this.setRts();
                    base.seek12ModuleBaudRate(500, this.baudRateArray, "AT");
                    break;

                case "orderTest":
                    this.setSend("AT");
                    break;

                case "version":
                    this.setSend("AT+VERSION");
                    break;

                case "seekAllData":
                    this.setSend("AT+RX");
                    break;

                case "allDataReset":
                    this.setSend("AT+DEFAULT");
                    break;

                case "setBaudRate":
                    // Appends the selected combo text unchanged, so 9600 gives AT+B9600. An OK+B
                    // reply to this only switches the port while a probe is running, because
                    // receptionData checks baudRateCheckPosition first.
                    this.setSend("AT+B" + this.baudRateSwitch.Text);
                    break;

                case "setChannel":
                    // The channel text is sent exactly as typed; for example, 5 gives AT+C5.
                    this.setSend("AT+C" + this.inputChannel.Text);
                    break;
            }
        }

        /// <summary>
        /// Each incoming chunk goes through three independent checks, so one reply can trigger
        /// several of them. For example, OK+B9600 during a probe both switches the rate and, once
        /// isSetModule is set, reaches resetRts.
        /// </summary>
        protected override void receptionData(string data)
        {
            Console.WriteLine("收到数据：" + data);
            // A value other than -1 means a probe is waiting for an answer at that index of
            // baudRateArray.
            if (this.baudRateCheckPosition != -1)
            {
                // The reply must start with the tested rate, with or without its leading O. At
                // index 3, both K+B9600 and OK+B9600 match, but the same text preceded by anything
                // else does not.
                if ((data.IndexOf("K+B" + this.baudRateArray[this.baudRateCheckPosition]) == 0) || (data.IndexOf("OK+B" + this.baudRateArray[this.baudRateCheckPosition]) == 0))
                {
                    this.baudRateBox.SelectedIndex = this.baudRateBox.Items.IndexOf(this.baudRateArray[this.baudRateCheckPosition]);
                    this.serialPort.BaudRate = int.Parse(this.baudRateArray[this.baudRateCheckPosition]);
                    this.restartModule();
                    // Setting -1 ends the probe, so later replies are no longer compared against a
                    // rate.
                    this.baudRateCheckPosition = -1;
                }
            }
            // A DEFAULT reply, with or without its leading O, restarts the module through the RTS
            // line.
            if ((data.IndexOf("K+DEFAULT") == 0) || (data.IndexOf("OK+DEFAULT") == 0))
            {
                this.restartModule();
            }
            // Applies only after setRts has raised RTS once. OK+B and OK+DEFAULT replies also
            // start with OK, so they reach this check after the steps above.
            if (this.isSetModule && (data.IndexOf("OK") == 0))
            {
                this.resetRts();
            }
        }

        /// <summary>
        /// Drops RTS after a 200 ms pause, but only when the isCheckRts box is clear and RTS is
        /// still high; with the box ticked, RTS stays high. The sleep blocks the calling thread.
        /// </summary>
        private void resetRts()
        {
            if (!this.isCheckRts.Checked && this.serialPort.RtsEnable)
            {
                Thread.Sleep(200);
                this.serialPort.RtsEnable = false;
            }
        }

        /// <summary>
        /// With isCheckRts ticked, pulses RTS low for 200 ms and then raises it again. With the box
        /// clear, it simply leaves RTS low.
        /// </summary>
        private void restartModule()
        {
            if (this.isCheckRts.Checked)
            {
                this.serialPort.RtsEnable = false;
                Thread.Sleep(200);
            }
            this.serialPort.RtsEnable = this.isCheckRts.Checked;
        }

        /// <summary>
        /// Raises RTS only if it is low, then waits 300 ms so that the send that follows comes
        /// after the line change. If RTS is already high, nothing happens and isSetModule is left
        /// unchanged.
        /// </summary>
        private void setRts()
        {
            if (!this.serialPort.RtsEnable)
            {
                this.isSetModule = true;
                this.serialPort.RtsEnable = true;
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Order matters here: RTS goes up before the send and may come down only afterwards,
        /// through resetRts, which does nothing while isCheckRts is ticked.
        /// </summary>
        private void setSend(string data)
        {
            this.setRts();
            this.moduleSendData(data, false);
            // The displayed text gains a second line with a hint; only the command itself was
            // sent.
            data = data + "\r\n按住红键+AT指令+松开红键";
            this.showOrder.Text = data;
            this.resetRts();
        }
    }
}
