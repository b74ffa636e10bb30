/*
 * Builds a Windows Forms panel of buttons that send AT commands to a serial module and reacts to
 * the module's text replies. initView creates the controls and routes every button click to
 * onClickViewListener. That handler picks a command by the button's Name and sends it through
 * setSend, setLedState or the inherited baud-rate search. Replies arrive in receptionData, which
 * appends them to cache. On a matching prefix it updates the LED picture, the LED button caption
 * and ledState, or applies a confirmed baud rate to the port. Sending clears cache, so each reply
 * is matched from the start of the text received after the latest command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace APP1
{
    /// <summary>
    /// Relies on members inherited from ChildView: serialPort, baudRateBox, baudRateSwitch,
    /// showOrder, groupVessel, baudRateCheckPosition, moduleSendData, seekModuleBaudRate and
    /// setAtInquire.
    /// </summary>
    class Module42 : ChildView
    {
        private Button setModuleMain;
        private Button version;
        private Button orderTest;
        private Button seekBaudRate;
        private Button setBaudRate;
        private Button setModuleSlave;
        private TextBox inputName;
        private Button setName;
        private Button allDataReset;
        private PictureBox moduleLed;
        private Button setLed;
        private Button seekLed;
        private Button setReset;
        /// <summary>
        /// Holds the next value setLedState will send, not the state on screen. receptionData sets
        /// it one step ahead: reply 2 gives 1, reply 1 gives 3, reply 3 gives 2. It starts at 3 to
        /// match the grey image set in initView, so the first press sends AT+LED2M=3.
        /// </summary>
        private int ledState = 3;
        /// <summary>
        /// Holds all reply text received since the last send and is cleared only by setSend and
        /// setLedState, so a reply split over several receptionData calls can still match its
        /// prefix.
        /// </summary>
        private string cache = "";
        /// <summary>
        /// Supplies the items of baudRateSwitch and the entries that baudRateCheckPosition indexes,
        /// so its order is what both depend on.
        /// </summary>
        private String[] baudRateArray = {"1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200", "230400"};
        /// <summary>
        /// initView sets properties on baudRateSwitch and adds controls to groupVessel without
        /// creating either, so it must run after the base constructor.
        /// </summary>
        public Module42(Frame context, int width)
            : base(context, width)
        {
            initView();

        }
        /// <summary>
        /// The branches are exclusive and checked in order, so an LED reply is handled ahead of any
        /// pending baud check. Each prefix must sit at index 0 of either this chunk or the whole
        /// cache; any text in front of it defeats the match.
        /// </summary>
        protected override void receptionData(String data)
        {

            // An empty chunk changes nothing, not even cache.
            if (data.Equals(""))
            {
                return;
            }
            cache += data;
            Console.WriteLine("data is " + data);
            // Because cache is cleared only on send, once it starts with an LED reply every later
            // chunk re-applies this branch until the next command is sent.
            if (data.IndexOf("OK+LED2M=2") == 0 || cache.IndexOf("OK+LED2M=2") == 0)
            {
                // Reply 2 shows green and stages ledState as 1, so the next setLed press sends
                // AT+LED2M=1.
                ledState = 1;
                moduleLed.Image = Properties.Resources.newLedGreen;
                setLed.Text = "关闭LED";
            }
            else if (data.IndexOf("OK+LED2M=1") == 0 || cache.IndexOf("OK+LED2M=1") == 0)
            {
                ledState = 3;
                moduleLed.Image = Properties.Resources.newLedGrey;
                setLed.Text = "打开LED";
            }
            else if (data.IndexOf("OK+LED2M=3") == 0 || cache.IndexOf("OK+LED2M=3") == 0)
            {
                ledState = 2;
                moduleLed.Image = Properties.Resources.newLedblue;
                setLed.Text = "打开低功耗";
            }
            else if (baudRateCheckPosition != -1)
            {
                // Example: with position 3 this looks for a reply starting with OK+UART=9600.
                if (data.IndexOf("OK+UART=" + baudRateArray[baudRateCheckPosition]) == 0 ||
                    cache.IndexOf("OK+UART=" + baudRateArray[baudRateCheckPosition]) == 0)
                {
                    // Selects the same rate in baudRateBox and switches the port, so later traffic
                    // uses the confirmed rate; int.Parse succeeds on every entry of baudRateArray.
                    baudRateBox.SelectedIndex = baudRateBox.Items.IndexOf(baudRateArray[baudRateCheckPosition]);
                    serialPort.BaudRate = int.Parse(baudRateArray[baudRateCheckPosition]);
                    baudRateCheckPosition = -1; 
                }
            }
        }

        /// <summary>
        /// Every button gets the same handler, and its Name is the key onClickViewListener switches
        /// on, so renaming a control without renaming its case drops its clicks.
        /// </summary>
        private void initView()
        {
            this.allDataReset = new System.Windows.Forms.Button();
            this.inputName = new System.Windows.Forms.TextBox();
            this.setName = new System.Windows.Forms.Button();
            this.setBaudRate = new System.Windows.Forms.Button();
            this.setModuleSlave = new System.Windows.Forms.Button();
            this.setModuleMain = new System.Windows.Forms.Button();
            this.version = new System.Windows.Forms.Button();
            this.orderTest = new System.Windows.Forms.Button();
            this.seekBaudRate = new System.Windows.Forms.Button();
            this.seekLed = new System.Windows.Forms.Button();
            this.setLed = new System.Windows.Forms.Button();
            this.moduleLed = new System.Windows.Forms.PictureBox();
            this.setReset = new System.Windows.Forms.Button();
            this.allDataReset.Font = new System.Drawing.Font("楷体", 9F);
            this.allDataReset.Location = new System.Drawing.Point(7, 118);
            this.allDataReset.Name = "allDataReset";
            this.allDataReset.Size = new System.Drawing.Size(93, 25);
            this.allDataReset.TabIndex = 10;
            this.allDataReset.Text = "恢复出厂设置";
            this.allDataReset.UseVisualStyleBackColor = true;
            this.allDataReset.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // inputName
            // 
            this.inputName.Font = new System.Drawing.Font("楷体", 10F);
            this.inputName.Location = new System.Drawing.Point(106, 273);
            this.inputName.Name = "inputName";
            this.inputName.Size = new System.Drawing.Size(93, 23);
            this.inputName.TabIndex = 9;
            // 
            // setName
            // 
            this.setName.Font = new System.Drawing.Font("楷体", 9F);
            this.setName.Location = new System.Drawing.Point(7, 271);
            this.setName.Name = "setName";
            this.setName.Size = new System.Drawing.Size(93, 25);
            this.setName.TabIndex = 8;
            this.setName.Text = "蓝牙名称设置";
            this.setName.UseVisualStyleBackColor = true;
            this.setName.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // baudRateSwitch
            // 
            this.baudRateSwitch.Location = new System.Drawing.Point(106, 240);
            this.baudRateSwitch.TabIndex = 7;
            // Fills the inherited rate picker from baudRateArray and preselects 9600; setBaudRate
            // later sends whatever text the picker shows.
            this.baudRateSwitch.Items.AddRange(baudRateArray);
            this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");
            // 
            // setBaudRate
            // 
            this.setBaudRate.Font = new System.Drawing.Font("楷体", 10F);
            this.setBaudRate.Location = new System.Drawing.Point(7, 240);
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
            this.setModuleSlave.Location = new System.Drawing.Point(6, 209);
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
            this.setModuleMain.Location = new System.Drawing.Point(6, 178);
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
            this.version.Location = new System.Drawing.Point(6, 87);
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
            // seekLed
            // 
            this.seekLed.Font = new System.Drawing.Font("楷体", 9.5F);
            this.seekLed.Location = new System.Drawing.Point(106, 87);
            this.seekLed.Name = "seekLed";
            this.seekLed.Size = new System.Drawing.Size(93, 25);
            this.seekLed.TabIndex = 12;
            this.seekLed.Text = "查询LED";
            this.seekLed.UseVisualStyleBackColor = true;
            this.seekLed.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // setLed
            // 
            this.setLed.Font = new System.Drawing.Font("楷体", 9.5F);
            this.setLed.Location = new System.Drawing.Point(106, 118);
            this.setLed.Name = "setLed";
            this.setLed.Size = new System.Drawing.Size(93, 25);
            this.setLed.TabIndex = 13;
            this.setLed.Text = "打开LED";
            this.setLed.UseVisualStyleBackColor = true;
            this.setLed.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // moduleLed
            // 
            this.moduleLed.Image = global::APP1.Properties.Resources.newLedGrey;
            this.moduleLed.Location = new System.Drawing.Point(140, 154);
            this.moduleLed.Name = "moduleLed";
            this.moduleLed.Size = new System.Drawing.Size(16, 16);
            this.moduleLed.TabIndex = 14;
            this.moduleLed.TabStop = false;
            // 
            // setReset
            // 
            this.setReset.Font = new System.Drawing.Font("楷体", 10F);
            this.setReset.Location = new System.Drawing.Point(7, 149);
            this.setReset.Name = "setReset";
            this.setReset.Size = new System.Drawing.Size(93, 23);
            this.setReset.TabIndex = 15;
            this.setReset.Text = "模块复位";
            this.setReset.UseVisualStyleBackColor = true;
            this.setReset.Click += new System.EventHandler(this.onClickViewListener);
            // 
            // Module42
            // 
            this.groupVessel.Controls.Add(this.setReset);
            this.groupVessel.Controls.Add(this.moduleLed);
            this.groupVessel.Controls.Add(this.setLed);
            this.groupVessel.Controls.Add(this.seekLed);
            this.groupVessel.Controls.Add(this.allDataReset);
            this.groupVessel.Controls.Add(this.inputName);
            this.groupVessel.Controls.Add(this.setName);
            this.groupVessel.Controls.Add(this.setBaudRate);
            this.groupVessel.Controls.Add(this.setModuleSlave);
            this.groupVessel.Controls.Add(this.setModuleMain);
            this.groupVessel.Controls.Add(this.version);
            this.groupVessel.Controls.Add(this.orderTest);
            this.groupVessel.Controls.Add(this.seekBaudRate);
            this.groupVessel.Controls.Add(this.showOrder);
            this.groupVessel.Controls.Add(this.baudRateSwitch);
        }

        /// <summary>
        /// Only the Names set in initView have cases; a click whose Name matches none of them does
        /// nothing.
        /// </summary>
        private void onClickViewListener(object sender, EventArgs e)
        {
            switch (((Button) sender).Name)
            {
                case "setModuleMain":
                    setSend("AT+ROLE=M", false);
                    break;
                case "version":
                    setSend("AT+VERSION", false);
                    break;
                case "orderTest":
                    setSend("AT", false);
                    break;
                case "seekBaudRate":
                    // Rate confirmation happens later in receptionData, which matches OK+UART=
                    // replies against baudRateArray[baudRateCheckPosition].
                    seekModuleBaudRate(500, baudRateArray,"AT");
                    break;
                case "setBaudRate":
                    // Sends the picker's text, for example AT+UART=115200; the local port rate is
                    // not changed here.
                    setSend("AT+UART=" + baudRateSwitch.Text, false);
                    break;
                case "setModuleSlave":
                    setSend("AT+ROLE=S", false);
                    break;
                case "setName":
                    // setAtInquire runs before the length check, so it still happens when the name
                    // is then rejected.
                    setAtInquire();
                    if (!testLength(inputName.Text))
                    {
                        break;
                    }
                    // This is the only command sent with isInquire set to true.
                    setSend("AT+NAME=" + inputName.Text, true);
                    break;
                case "allDataReset":
                    setSend("AT+DEFAULT", false);
                    break;
                case "setLed":
                    // Sends the staged ledState; the picture and caption change only when the
                    // module's reply arrives.
                    setLedState();
                    break;
                case "seekLed":
                    setSend("AT+LED2M", false);
                    break;
                case "setReset":
                    setSend("AT+RESET", false);
                    break;
            }

        }
        /// <summary>
        /// Clears cache first so the reply to this command is matched from its start. showOrder
        /// displays the command only when moduleSendData reports success.
        /// </summary>
        private void setSend(String data, bool isInquire)
        {
            cache = "";
            if (moduleSendData(data, isInquire))
            {
                showOrder.Text = data;
            }
        }

        /// <summary>
        /// Unlike setSend, shows the command in showOrder whether or not the send succeeds.
        /// Example: with ledState 3 it sends AT+LED2M=3, and a reply of OK+LED2M=3 then sets
        /// ledState to 2.
        /// </summary>
        private void setLedState()
        {
            cache = "";
            showOrder.Text = "AT+LED2M=" + ledState;
            moduleSendData("AT+LED2M=" + ledState, false);
        }
        /// <summary>
        /// Accepts up to 12 characters: 12 passes, 13 shows a message box and returns false, and an
        /// empty name passes.
        /// </summary>
        private Boolean testLength(String data)
        {
            if (data.Length <= 12)
            {
                return true;
            }
            MessageBox.Show("设置字符长度不能大于12", "提示");

            return false;
        }
    }
}
