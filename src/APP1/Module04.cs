/*
 * Builds a panel of buttons and text boxes that send AT command strings to a serial-connected
 * module, and reads the module's replies to keep the LED indicator and the host port's baud rate
 * in step. Each button's Click goes to onClickViewListener, which picks the command by the
 * button's Name and passes it to setSendData. setSendData empties the reply cache, calls the
 * inherited moduleSendData, and shows the command in showOrder only when that call returns true.
 * receptionData appends each incoming chunk to the same cache, so a reply split across several
 * reads can still be matched until the next command clears it.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using APP1.Properties;

namespace APP1
{
    /** 模块4界面处理 **/
    class Module04 : ChildView
    {
        private Button seekBaudRate;
        private Button setBaudRate;
        private Button setLed;
        private Button seekLed;
        private Button allDataReset;
        private Button versions;
        private Button orderTest;
        private Button name2;
        private Button setModuleSlave;
        private Button setModuleSppMain;
        private Button setModuleBleMain;
        private Button seekModuleState;
        private TextBox inputPassword;
        private Button password;
        private TextBox inputNameBle;
        private Button nameBle;
        private TextBox inputName2;
        private PictureBox moduleLed;
        /// <summary>
        /// Holds the LED state the module last reported. It starts true to match the blue image and
        /// the "关闭LED" caption set in initView, and only receptionData changes it, so the toggle
        /// follows the module's reply rather than the click.
        /// </summary>
        private bool isLedBright = true;
        /// <summary>
        /// Collects reply fragments received since the last command. setSendData resets it to empty
        /// before each send, and receptionData matches against it from index 3 onward.
        /// </summary>
        private String cache = "";
        /// <summary>
        /// Fills the baud-rate selector and is handed to seek12ModuleBaudRate. receptionData reads
        /// baudRateCheckPosition as an index into this array, so both uses depend on the same
        /// order; for example, position 7 is "115200".
        /// </summary>
        private String[] baudRateArray = new string[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };

        public Module04(Frame context, int width) : base(context, width)
        {
            // initView uses the inherited groupVessel, baudRateSwitch and showOrder without
            // creating them, so the base constructor must already have created them.
            initView();
        }

        /** 初始化界面 **/
        private void initView()
        {
            // 初始化
            this.inputPassword = new TextBox();
            this.password = new Button();
            this.inputNameBle = new TextBox();
            this.nameBle = new Button();
            this.inputName2 = new TextBox();
            this.name2 = new Button();
            this.setBaudRate = new Button();
            this.setLed = new Button();
            this.seekLed = new Button();
            this.allDataReset = new Button();
            this.versions = new Button();
            this.orderTest = new Button();
            this.seekBaudRate = new Button();
            this.moduleLed = new PictureBox();
            this.setModuleSlave = new Button();
            this.setModuleSppMain = new Button();
            this.setModuleBleMain = new Button();
            this.seekModuleState = new Button();

            // 添加控件
            this.groupVessel.Controls.Add(this.moduleLed);
            this.groupVessel.Controls.Add(this.inputPassword);
            this.groupVessel.Controls.Add(this.password);
            this.groupVessel.Controls.Add(this.inputNameBle);
            this.groupVessel.Controls.Add(this.nameBle);
            this.groupVessel.Controls.Add(this.inputName2);
            this.groupVessel.Controls.Add(this.name2);
            // baudRateSwitch and showOrder come from ChildView; this class only adds, positions
            // and fills them.
            this.groupVessel.Controls.Add(this.baudRateSwitch);
            this.groupVessel.Controls.Add(this.setBaudRate);
            this.groupVessel.Controls.Add(this.setLed);
            this.groupVessel.Controls.Add(this.seekLed);
            this.groupVessel.Controls.Add(this.allDataReset);
            this.groupVessel.Controls.Add(this.versions);
            this.groupVessel.Controls.Add(this.seekBaudRate);
            this.groupVessel.Controls.Add(this.showOrder);
            this.groupVessel.Controls.Add(this.orderTest);
            this.groupVessel.Controls.Add(this.setModuleSlave);
            this.groupVessel.Controls.Add(this.setModuleBleMain);
            this.groupVessel.Controls.Add(this.setModuleSppMain);
            this.groupVessel.Controls.Add(this.seekModuleState);

            // 恢复出厂设置
            this.allDataReset.Font = new Font("楷体", 9F);
            // Buttons are 93×25 in two columns at x=7 and x≈106, with rows about 32 pixels apart
            // below the status field.
            this.allDataReset.Location = new Point(107, 78);
            this.allDataReset.Name = "allDataReset";
            this.allDataReset.Size = new Size(93, 25);
            this.allDataReset.TabIndex = 4;
            this.allDataReset.Text = "恢复出厂设置";
            this.allDataReset.UseVisualStyleBackColor = true;
            // Every button shares onClickViewListener, which tells them apart only by Name. A Name
            // that no longer matches its case label makes that button do nothing.
            this.allDataReset.Click += onClickViewListener;

            // 固件版本
            this.versions.Font = new Font("楷体", 10F);
            this.versions.Location = new Point(7, 78);
            this.versions.Name = "versions";
            this.versions.Size = new Size(93, 25);
            this.versions.TabIndex = 3;
            this.versions.Text = "固件版本";
            this.versions.UseVisualStyleBackColor = true;
            this.versions.Click += onClickViewListener;

            // 测试指令
            this.orderTest.Font = new Font("楷体", 10F);
            this.orderTest.Location = new Point(107, 46);
            this.orderTest.Name = "orderTest";
            this.orderTest.Size = new Size(93, 25);
            this.orderTest.TabIndex = 2;
            this.orderTest.Text = "测试指令";
            this.orderTest.UseVisualStyleBackColor = true;
            this.orderTest.Click += onClickViewListener;

            // 波特率查询
            this.seekBaudRate.Font = new Font("楷体", 10F);
            this.seekBaudRate.Location = new Point(7, 46);
            this.seekBaudRate.Name = "seekBaudRate";
            this.seekBaudRate.Size = new Size(93, 25);
            this.seekBaudRate.TabIndex = 1;
            this.seekBaudRate.Text = "波特率查询";
            this.seekBaudRate.UseVisualStyleBackColor = true;
            this.seekBaudRate.Click += onClickViewListener;

            // 展示指令
            this.showOrder.BackColor = Color.Silver;
            this.showOrder.Font = new Font("微软雅黑", 10F);
            this.showOrder.ForeColor = Color.Blue;
            this.showOrder.Location = new Point(7, 14);
            this.showOrder.Name = "showOrder";
            this.showOrder.Size = new Size(192, 25);
            this.showOrder.TabIndex = 0;

            // 查询led
            this.seekLed.Font = new Font("楷体", 9.5F);
            this.seekLed.Location = new Point(7, 110);
            this.seekLed.Name = "seekLed";
            this.seekLed.Size = new Size(93, 25);
            this.seekLed.TabIndex = 5;
            this.seekLed.Text = "查询LED";
            this.seekLed.UseVisualStyleBackColor = true;
            this.seekLed.Click += onClickViewListener;

            // 模块状态
            this.moduleLed.Image = Resources.newLedblue;
            this.moduleLed.Location = new Point(141, 114);
            this.moduleLed.Name = "moduleLed";
            this.moduleLed.Size = new Size(16, 16);
            this.moduleLed.TabIndex = 15;
            this.moduleLed.TabStop = false;

            // 设置led
            this.setLed.Font = new Font("楷体", 9.5F);
            this.setLed.Location = new Point(7, 141);
            this.setLed.Name = "setLed";
            this.setLed.Size = new Size(93, 25);
            this.setLed.TabIndex = 6;
            // The caption offers the opposite of the current state, and receptionData flips it
            // together with isLedBright.
            this.setLed.Text = "关闭LED";
            this.setLed.UseVisualStyleBackColor = true;
            this.setLed.Click += onClickViewListener;

            // 设置模块主spp
            this.setModuleSppMain.Font = new Font("楷体", 9.5F);
            this.setModuleSppMain.Location = new Point(7, 172);
            this.setModuleSppMain.Name = "setModuleSppMain";
            this.setModuleSppMain.Size = new Size(93, 25);
            this.setModuleSppMain.TabIndex = 13;
            this.setModuleSppMain.Text = "设置Spp主机";
            this.setModuleSppMain.UseVisualStyleBackColor = true;
            this.setModuleSppMain.Click += onClickViewListener;

            // 设置模块主ble
            this.setModuleBleMain.Font = new Font("楷体", 9.5F);
            this.setModuleBleMain.Location = new Point(106, 172);
            this.setModuleBleMain.Name = "setModuleBleMain";
            this.setModuleBleMain.Size = new Size(93, 25);
            this.setModuleBleMain.TabIndex = 12;
            this.setModuleBleMain.Text = "设置Ble主机";
            this.setModuleBleMain.UseVisualStyleBackColor = true;
            this.setModuleBleMain.Click += onClickViewListener;

            // 设置模块从机
            this.setModuleSlave.Font = new Font("楷体", 10F);
            this.setModuleSlave.Location = new Point(7, 205);
            this.setModuleSlave.Name = "setModuleSlave";
            this.setModuleSlave.Size = new Size(93, 25);
            this.setModuleSlave.TabIndex = 14;
            this.setModuleSlave.Text = "设置从机";
            this.setModuleSlave.UseVisualStyleBackColor = true;
            this.setModuleSlave.Click += onClickViewListener;

            // 查询模块主从模式
            this.seekModuleState.Font = new Font("楷体", 9F);
            this.seekModuleState.Location = new Point(106, 205);
            this.seekModuleState.Name = "seekModuleState";
            this.seekModuleState.Size = new Size(93, 25);
            this.seekModuleState.TabIndex = 15;
            this.seekModuleState.Text = "查询主从模式";
            this.seekModuleState.UseVisualStyleBackColor = true;
            this.seekModuleState.Click += onClickViewListener;

            // 设置波特率
            this.setBaudRate.Font = new Font("楷体", 10F);
            this.setBaudRate.Location = new Point(7, 237);
            this.setBaudRate.Name = "setBaudRate";
            this.setBaudRate.Size = new Size(93, 25);
            this.setBaudRate.TabIndex = 7;
            this.setBaudRate.Text = "波特率设置";
            this.setBaudRate.UseVisualStyleBackColor = true;
            this.setBaudRate.Click += onClickViewListener;

            // 设置波特率选择器
            this.baudRateSwitch.Items.AddRange(baudRateArray);
            this.baudRateSwitch.Location = new Point(106, 239);
            // Preselects 9600, which is index 3 in this list; without that entry, IndexOf would
            // give -1 and leave nothing selected.
            this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");

            // 设置蓝牙名称2.0
            this.name2.Font = new Font("楷体", 9.5F);
            this.name2.Location = new Point(7, 269);
            this.name2.Name = "name2";
            this.name2.Size = new Size(93, 25);
            this.name2.TabIndex = 9;
            this.name2.Text = "2.0蓝牙名称";
            this.name2.UseVisualStyleBackColor = true;
            this.name2.Click += onClickViewListener;

            // 设置蓝牙名称2.0输入框
            this.inputName2.Font = new Font("楷体", 10F);
            this.inputName2.Location = new Point(105, 271);
            this.inputName2.Name = "inputName2";
            this.inputName2.Size = new Size(93, 23);
            this.inputName2.TabIndex = 10;

            // 设置蓝牙名称Ble
            this.nameBle.Font = new Font("楷体", 9.5F);
            this.nameBle.Location = new Point(7, 301);
            this.nameBle.Name = "nameBle";
            this.nameBle.Size = new Size(93, 25);
            this.nameBle.TabIndex = 11;
            this.nameBle.Text = "BLE蓝牙名称";
            this.nameBle.UseVisualStyleBackColor = true;
            this.nameBle.Click += onClickViewListener;

            // 设置蓝牙名称BLE输入框
            this.inputNameBle.Font = new Font("楷体", 10F);
            this.inputNameBle.Location = new Point(105, 303);
            this.inputNameBle.Name = "inputNameBle";
            this.inputNameBle.Size = new Size(93, 23);
            this.inputNameBle.TabIndex = 12;

            // 设置配对密码
            this.password.Font = new Font("楷体", 9.5F);
            this.password.Location = new Point(7, 333);
            this.password.Name = "password";
            this.password.Size = new Size(93, 25);
            this.password.TabIndex = 13;
            this.password.Text = "2.0配对密码";
            this.password.UseVisualStyleBackColor = true;
            this.password.Click += onClickViewListener;

            // 设置配对密码输入框
            this.inputPassword.Font = new Font("楷体", 10F);
            this.inputPassword.Location = new Point(105, 335);
            this.inputPassword.Name = "inputPassword";
            this.inputPassword.Size = new Size(93, 23);
            this.inputPassword.TabIndex = 14;
        }


        /** 按键监听事件 **/
        private void onClickViewListener(object sender, EventArgs e)
        {
            //  判断按键
            switch ((sender as Button).Name)
            {
                // 波特率查询
                case "seekBaudRate": seek12ModuleBaudRate(500, this.baudRateArray, "AT"); break;

                // 设置波特率
                case "setBaudRate": setSendData("AT+BAUD=" + this.baudRateSwitch.Text, false); break;

                // 设置led
                case "setLed": setLedState(); break;

                // 查询led
                case "seekLed": setSendData("AT+LED=?", false); break;

                // 恢复出厂设置, 第二次发送无反应, 但可使用
                case "allDataReset": setSendData("AT+DEFAULT", false); break;

                // 固件版本
                case "versions": setSendData("AT+VERSION", false); break;

                // 测试指令
                case "orderTest": setSendData("AT", false); break;

                // 蓝牙名称2.0, 最长16字节
                case "name2":
                    // All three text commands are skipped when testLength rejects the text, which
                    // leaves both showOrder and the cache untouched. The two name commands send
                    // with isInquire true and the PIN with false.
                    if (testLength(this.inputName2.Text))
                    {
                        // An empty box passes testLength, so "AT+NAME=" can be sent with no name.
                        setSendData("AT+NAME=" + this.inputName2.Text, true);
                    }
                    break;

                // 设置配对密码
                case "password":
                    if (testLength(this.inputPassword.Text))
                    {
                        // The PIN is sent exactly as typed; the 16-character limit is its only
                        // check.
                        setSendData("AT+PIN=" + this.inputPassword.Text, false);
                    }
                    break;

                // 蓝牙名称BLE
                case "nameBle":
                    if (testLength(this.inputNameBle.Text))
                    {
                        setSendData("AT+BNAME=" + this.inputNameBle.Text, true);
                    }
                    break;

                // 设置模块从机
                case "setModuleSlave": setSendData("AT+ROLE=S", false); break;

                // 设置模块主机spp
                case "setModuleSppMain": setSendData("AT+ROLE=M", false); break;

                // 设置模块主机ble
                case "setModuleBleMain": setSendData("AT+ROLE=BM", false); break;

                // 查询模块主从模式
                case "seekModuleState":
                    // receptionData in this class only appends the role reply to the cache and
                    // does not parse it.
                    setSendData("AT+ROLE=?", false);
                    break;
            }
        }

        /** 设置发送指令 **/
        private void setSendData(string data, bool isInquire)
        {
            // Clearing first keeps fragments of an earlier reply from combining with the new one;
            // the cache is cleared even if the send then fails.
            this.cache = "";
            // When moduleSendData returns false, showOrder keeps the previous command.
            if (this.moduleSendData(data, isInquire))
            {
                this.showOrder.Text = data;
            }
        }

        /** 设置led **/
        private void setLedState()
        {
            // Sends the opposite of the last reported state. Two clicks before a reply send the
            // same command twice, because isLedBright has not changed yet.
            if (this.isLedBright)
            {
                setSendData("AT+LED=0", false);
            }
            else
            {
                setSendData("AT+LED=1", false);
            }
        }

        /** 接收模块返回数据 **/
        protected override void receptionData(string data)
        {
            //  拼接分段返回的数据
            this.cache += data;

            // 关闭led
            if (data.IndexOf("OK+LED=0") == 0 || (this.cache.Length > 5 && this.cache.Substring(3).IndexOf("LED=0") == 0))
            {
                // Matches either a chunk that starts with "OK+LED=0" or a cache whose text from
                // index 3 starts with "LED=0". For example, the chunks "OK+" then "LED=0" build
                // "OK+LED=0", whose Substring(3) is "LED=0". The Length test keeps Substring(3) in
                // range, and returning skips the baud check for this chunk.
                this.isLedBright = false;
                this.moduleLed.Image = Resources.newLedGrey;
                this.setLed.Text = "打开LED";
                return;
            }

            // 打开led
            if (data.IndexOf("OK+LED=1") == 0 || (this.cache.Length > 5 && this.cache.Substring(3).IndexOf("LED=1") == 0))
            {
                // Matched the same way as the off case, but for LED=1; it restores the blue image
                // and the off caption.
                this.isLedBright = true;
                this.moduleLed.Image = Resources.newLedblue;
                this.setLed.Text = "关闭LED";
                return;
            }

            // 波特率未改变
            if (this.baudRateCheckPosition != -1)
            {
                // baudRateCheckPosition is an inherited index into baudRateArray, with -1 meaning
                // none. For position 7, the chunk must start with "OK+BAUD=115200", or the cache
                // from index 3 must start with "BAUD=115200".
                if (data.IndexOf("OK+BAUD=" + baudRateArray[baudRateCheckPosition]) == 0
                    || (this.cache.Length > 10 && this.cache.Substring(3).IndexOf("BAUD=" + baudRateArray[baudRateCheckPosition]) == 0))
                {
                    // Pauses the calling thread for 100 ms before the host port's rate is changed.
                    Thread.Sleep(100);
                    // The host selector and port follow the module's confirmed rate; for example,
                    // "115200" parses to 115200 and becomes serialPort.BaudRate.
                    baudRateBox.SelectedIndex = baudRateBox.Items.IndexOf(baudRateArray[baudRateCheckPosition]);
                    this.serialPort.BaudRate = int.Parse(baudRateArray[baudRateCheckPosition]);
                    // The cache is not cleared here, so resetting to -1 is what stops later chunks
                    // from matching the same text and switching again.
                    baudRateCheckPosition = -1;
                }
            }
        }

        /** 字符串长度测试 **/
        private bool testLength(string data)
        {
            // The limit is on string Length, in UTF-16 characters: 16 characters pass, 17 are
            // refused with a message box, and empty text passes.
            if (data.Length > 16)
            {
                MessageBox.Show("设置字符长度不能大于16", "提示");
                return false;
            }

            return true;
        }
    }
}
