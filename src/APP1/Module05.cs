/*
 * Sends AT commands ending in CR LF to a serial-connected module with the port's RTS line raised,
 * and restarts the module after it acknowledges a setting. Clicks reach onClickViewListener, which
 * drops further clicks until a pool thread clears isRunning. Most commands go through setSend,
 * which raises RTS, records in isSetModule whether the command changes a setting, and shows it
 * with operating steps. A reply starting with "OK" while isSetModule is set makes receptionData
 * call restartModule and, for a baud change, later switch the host port; other chunks queue an RTS
 * resync with the isCheckRts checkbox.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using APP1.Properties;

namespace APP1
{
    class Module05 : ChildView
    {
        /// <summary>
        /// Set only by the baud-rate button. It is cleared when an "OK" reply arrives while
        /// baudRateCheckPosition is not -1, which is also what starts the host port switch.
        /// </summary>
        private Boolean isSetBaudRate;
        /// <summary>
        /// setSend overwrites this on every command, so a query sent in between clears a pending
        /// restart. The first chunk starting with "OK" while it is true triggers restartModule.
        /// </summary>
        private Boolean isSetModule;
        /// <summary>
        /// Set on the UI thread by a click and cleared from a pool thread after that click's delay;
        /// clicks are ignored while it is true.
        /// </summary>
        private Boolean isRunning = false;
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
        private Button setReset;
        /// <summary>
        /// This list starts at 2400, so a given baudRateCheckPosition names a different rate here
        /// than in Module04's list; for example, position 6 is 115200 here.
        /// </summary>
        private string[] baudRateArray = new string[] { "2400", "4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };

        public Module05(Frame context, int width) : base(context, width)
        {
            initView();
        }

        /** 接收模块返回数据 **/
        protected override void receptionData(string data)
        {
            //  模块是否回应设置成功
            if (this.isSetModule && data.IndexOf("OK") == 0)
            {
                // Clearing the flag before anything else means only the first "OK" after a setting
                // command restarts the module.
                isSetModule = false;
                Console.WriteLine("设置模块回应...");
                //  重启模块
                this.restartModule();

                //  是否更改波特率且波特率已改变
                if (this.isSetBaudRate && this.baudRateCheckPosition != -1)
                {
                    isSetBaudRate = false;

                    // The switch waits 500 ms on a pool thread, then runs through
                    // isCheckRts.BeginInvoke on the thread that owns the controls, as WinForms
                    // needs for changing baudRateBox.
                    ThreadPool.QueueUserWorkItem((state) =>
                    {
                        Thread.Sleep(500);

                        //  切换到模块的波特率
                        isCheckRts.BeginInvoke(new Action(() =>
                        {
                            // baudRateCheckPosition is read when the delegate runs, not when it
                            // was queued; for example, position 2 selects "9600" and sets the port
                            // to 9600 baud.
                            this.baudRateBox.SelectedIndex = this.baudRateBox.Items.IndexOf(baudRateArray[baudRateCheckPosition]);
                            this.serialPort.BaudRate = int.Parse(baudRateArray[baudRateCheckPosition]);
                            // Back to -1 so that a later OK does not switch the rate again.
                            this.baudRateCheckPosition = -1;
                        }));
                    });
                }
            }
            else
            {
                // Every chunk that is not a pending setting's OK, including each reply when
                // nothing is pending, queues a one-second wait. After it, RTS is made to match the
                // checkbox, undoing a change left by setRts or restartModule.
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    Thread.Sleep(1000);
                    isCheckRts.BeginInvoke(new Action(() =>
                    {
                        // RtsEnable is written only when it differs, so a burst of chunks queues
                        // just repeated comparisons.
                        if (this.isCheckRts.Checked != this.serialPort.RtsEnable)
                        {
                            this.serialPort.RtsEnable = this.isCheckRts.Checked;
                        }
                    }));
                });
            }
        }

        /** 初始化界面 **/
        private void initView()
        {
            this.inputName = new TextBox();
            this.setName = new Button();
            this.setBaudRate = new Button();
            this.setModuleSlave = new Button();
            this.setModuleMain = new Button();
            this.version = new Button();
            this.orderTest = new Button();
            this.seekBaudRate = new Button();
            this.setPassword = new Button();
            this.inputPassword = new TextBox();
            this.setReset = new Button();

            // 设置蓝牙名称输入框
            this.inputName.Font = new Font("楷体", 10F);
            this.inputName.Location = new Point(109, 262);
            this.inputName.Name = "inputName";
            this.inputName.Size = new Size(93, 23);
            this.inputName.TabIndex = 9;

            //  设置蓝牙名称输入按钮
            this.setName.Font = new Font("楷体", 9F);
            this.setName.Location = new Point(7, 260);
            this.setName.Name = "setName";
            this.setName.Size = new Size(93, 25);
            this.setName.TabIndex = 8;
            this.setName.Text = "蓝牙名称设置";
            this.setName.UseVisualStyleBackColor = true;
            // All buttons share onClickViewListener, which dispatches on Name, so each Name must
            // equal its case label.
            this.setName.Click += new EventHandler(this.onClickViewListener);

            // 设置模块波特率选择器
            this.baudRateSwitch.Location = new Point(109, 223);
            this.baudRateSwitch.Size = new Size(93, 21);
            this.baudRateSwitch.TabIndex = 7;
            // The chosen entry's Text becomes the AT+UART rate; 9600 is preselected, which is
            // index 2 in this list.
            this.baudRateSwitch.Items.AddRange(baudRateArray);
            this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");

            // 设置模块波特率
            this.setBaudRate.Font = new Font("楷体", 10F);
            this.setBaudRate.Location = new Point(7, 221);
            this.setBaudRate.Name = "setBaudRate";
            this.setBaudRate.Size = new Size(93, 25);
            this.setBaudRate.TabIndex = 6;
            this.setBaudRate.Text = "波特率设置";
            this.setBaudRate.UseVisualStyleBackColor = true;
            this.setBaudRate.Click += new EventHandler(this.onClickViewListener);

            //  设置模块从机
            this.setModuleSlave.Font = new Font("楷体", 9F);
            this.setModuleSlave.Location = new Point(109, 181);
            this.setModuleSlave.Name = "setModuleSlave";
            this.setModuleSlave.Size = new Size(93, 25);
            this.setModuleSlave.TabIndex = 5;
            this.setModuleSlave.Text = "设置模块从机";
            this.setModuleSlave.UseVisualStyleBackColor = true;
            this.setModuleSlave.Click += new EventHandler(this.onClickViewListener);

            //  设置模块主机
            this.setModuleMain.Font = new Font("楷体", 9F);
            this.setModuleMain.Location = new Point(7, 181);
            this.setModuleMain.Name = "setModuleMain";
            this.setModuleMain.Size = new Size(93, 25);
            this.setModuleMain.TabIndex = 4;
            this.setModuleMain.Text = "设置模块主机";
            this.setModuleMain.UseVisualStyleBackColor = true;
            this.setModuleMain.Click += new EventHandler(this.onClickViewListener);

            // 固件版本
            this.version.Font = new Font("楷体", 10F);
            this.version.Location = new Point(7, 143);
            this.version.Name = "version";
            this.version.Size = new Size(93, 25);
            this.version.TabIndex = 3;
            this.version.Text = "固件版本";
            this.version.UseVisualStyleBackColor = true;
            this.version.Click += new EventHandler(this.onClickViewListener);

            // 模块复位
            this.setReset.Font = new Font("楷体", 10F);
            this.setReset.Location = new Point(109, 143);
            this.setReset.Name = "setReset";
            this.setReset.Size = new Size(93, 25);
            this.setReset.TabIndex = 3;
            this.setReset.Text = "模块复位";
            this.setReset.UseVisualStyleBackColor = true;
            this.setReset.Click += new EventHandler(this.onClickViewListener);

            // 测试指令
            this.orderTest.Font = new Font("楷体", 10F);
            this.orderTest.Location = new Point(109, 103);
            this.orderTest.Name = "orderTest";
            this.orderTest.Size = new Size(93, 25);
            this.orderTest.TabIndex = 2;
            this.orderTest.Text = "测试指令";
            this.orderTest.UseVisualStyleBackColor = true;
            this.orderTest.Click += new EventHandler(this.onClickViewListener);

            // 波特率查询
            this.seekBaudRate.Font = new Font("楷体", 10F);
            this.seekBaudRate.Location = new Point(7, 103);
            this.seekBaudRate.Name = "seekBaudRate";
            this.seekBaudRate.Size = new Size(93, 25);
            this.seekBaudRate.TabIndex = 1;
            this.seekBaudRate.Text = "波特率查询";
            this.seekBaudRate.UseVisualStyleBackColor = true;
            this.seekBaudRate.Click += new EventHandler(this.onClickViewListener);

            // 参数展示
            this.showOrder.BackColor = Color.Silver;
            this.showOrder.BorderStyle = BorderStyle.FixedSingle;
            this.showOrder.Cursor = Cursors.Arrow;
            this.showOrder.Font = new Font("微软雅黑", 10F);
            this.showOrder.ForeColor = Color.Blue;
            this.showOrder.Location = new Point(7, 14);
            this.showOrder.Multiline = true;
            this.showOrder.Name = "showOrder";
            this.showOrder.Size = new Size(192, 61);
            this.showOrder.TabIndex = 0;

            // 设置模块配对密码
            this.setPassword.Font = new Font("楷体", 9F);
            this.setPassword.Location = new Point(7, 300);
            this.setPassword.Name = "setPassword";
            this.setPassword.Size = new Size(93, 25);
            this.setPassword.TabIndex = 10;
            this.setPassword.Text = "配对密码设置";
            this.setPassword.UseVisualStyleBackColor = true;
            this.setPassword.Click += new EventHandler(this.onClickViewListener);

            // 展示配对密码输入框
            this.inputPassword.Font = new Font("楷体", 10F);
            this.inputPassword.Location = new Point(109, 302);
            this.inputPassword.Name = "inputPassword";
            this.inputPassword.Size = new Size(93, 23);
            this.inputPassword.TabIndex = 11;

            // 将控件添加到groupVessel
            this.groupVessel.Controls.Add(this.inputPassword);
            this.groupVessel.Controls.Add(this.setPassword);
            this.groupVessel.Controls.Add(this.inputName);
            this.groupVessel.Controls.Add(this.setName);
            this.groupVessel.Controls.Add(this.baudRateSwitch);
            this.groupVessel.Controls.Add(this.setBaudRate);
            this.groupVessel.Controls.Add(this.setModuleSlave);
            this.groupVessel.Controls.Add(this.setModuleMain);
            this.groupVessel.Controls.Add(this.version);
            this.groupVessel.Controls.Add(this.orderTest);
            this.groupVessel.Controls.Add(this.seekBaudRate);
            this.groupVessel.Controls.Add(this.setReset);
        }

        /** 点击监听 - 设置模块 **/
        private void onClickViewListener(object sender, EventArgs e)
        {
            // A click during the previous click's delay is dropped and only logged. The delay is
            // 1500 ms by default and 300 ms for version and orderTest.
            if (this.isRunning)
            {
                Console.WriteLine("中止一次操作...");
                return;
            }

            Button button = sender as Button;
            this.isRunning = true;
            int sleepTime = 1500;

            switch (button.Name)
            {
                case "setModuleMain":
                    // The true argument marks a command that changes a setting; the module's OK
                    // reply to it then triggers restartModule.
                    this.setSend("AT+ROLE=1", true);
                    break;

                case "version":
                    sleepTime = 300;
                    this.setSend("AT+VERSION?", false);
                    break;

                case "orderTest":
                    sleepTime = 300;
                    this.setSend("AT", false);
                    break;

                case "seekBaudRate":
                    // The probe bypasses setSend, so RTS is raised here and isSetModule keeps its
                    // previous value.
                    this.setRts();
                    this.seek12ModuleBaudRate(500, this.baudRateArray, "AT\r\n");
                    break;

                case "setBaudRate":
                    this.isSetBaudRate = true;
                    // For 115200 this sends "AT+UART=115200,0,0" plus CR LF. isSetBaudRate is set
                    // first so that the OK reply can also switch the host rate.
                    this.setSend("AT+UART=" + baudRateSwitch.Text + ",0,0", true);
                    break;

                case "setModuleSlave":
                    this.setSend("AT+ROLE=0", true);
                    break;

                case "setName":
                    // Name and password text are sent as typed, with no length check, and empty
                    // text is still sent.
                    this.setSend("AT+NAME=" + this.inputName.Text, true);
                    break;

                case "setPassword":
                    this.setSend("AT+PSWD=" + this.inputPassword.Text, true);
                    break;

                case "setReset":
                        // Reset bypasses setSend, so showOrder is not updated and isSetModule is
                        // left as it was.
                        this.restartModule();
                    break;
            }

            // isRunning is cleared after sleepTime whether or not the command was sent or
            // answered.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                Thread.Sleep(sleepTime);
                this.isRunning = false;
            });
        }

        /** 设置发送数据 **/
        private void setSend(String data, Boolean isSetModule)
        {
            this.setRts();
            // isSetModule marks a command that changes a setting, which makes the next "OK" restart
            // the module.
            this.isSetModule = isSetModule;
            // CR LF is added only to the copy that is sent; the displayed copy gets CR LF followed
            // by the operating steps.
            bool isSent = this.moduleSendData(data + "\r\n", false);
            data += "\r\n操作:按住红键+AT指令\r\n+换行+松开红键";
            if (isSetModule)
            {
                data += "+断电(已完成)";
            }
       
            // showOrder keeps its previous text when moduleSendData reports failure.
            if (isSent)
            {
                this.showOrder.Text = data;
            }
        }

        /** 复位 - 断电 **/
        private void restartModule()
        {
            // 记录复位前rts状态
            Boolean isRtsEnable = this.serialPort.RtsEnable;
            // Records whether RTS was high; only in that case does the pool thread wait 250 ms
            // before queuing AT+RESET.
            if (this.serialPort.RtsEnable)
            {
                this.serialPort.RtsEnable = false;
            }

            // With RTS and the checkbox both on, the steps are: 250 ms wait, AT+RESET queued, 300
            // ms, RTS lowered, 700 ms, then checkbox and RTS set back on, about 1.25 s in all.
            // With both off, only the 300 ms step remains. The delays count from queuing, not from
            // the UI thread running each delegate.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                if (isRtsEnable)
                {
                    Thread.Sleep(250);
                }

                // 重启模块
                this.isCheckRts.BeginInvoke(new Action(() =>
                {
                    //  发送指令
                    this.moduleSendData("AT+RESET\r\n", false);
                    Console.WriteLine("重启模块");
                }));

                // 记录是否使用rts
                Boolean wasCheckRts = this.isCheckRts.Checked;

                // The checkbox state is read once, after the reset is queued, and decides both the
                // extra 700 ms and whether RTS is restored.
                Thread.Sleep(300);
                this.isCheckRts.BeginInvoke(new Action(() =>
                {
                    // RTS is forced low 300 ms after the reset is queued, whatever its state is
                    // then.
                    this.serialPort.RtsEnable = false;
                }));

                if (wasCheckRts)
                {
                    Thread.Sleep(700);
                }

                // 恢复选中状态
                this.isCheckRts.BeginInvoke(new Action(() =>
                {
                    if (wasCheckRts)
                    {
                        // When the checkbox was not checked, RTS stays low, which matches the
                        // unchecked box so the resync in receptionData has nothing to change.
                        this.isCheckRts.Checked = true;
                        this.serialPort.RtsEnable = true;
                    }
                    Console.WriteLine("复位完成");
                }));
            });
        }


        /** 开启rts **/
        private void setRts()
        {
            // Raises RTS and then blocks the calling thread for 200 ms, which is the UI thread
            // when called from a click. When RTS is already high there is no wait.
            if (this.serialPort.RtsEnable == false)
            {
                this.serialPort.RtsEnable = true;
                Thread.Sleep(200);
            }
        }
    }
}
