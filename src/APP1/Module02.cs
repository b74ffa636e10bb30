/*
 * Concrete panel for a module driven by AT commands. It adds buttons and text boxes to the base
 * group box and turns each click into a command string sent through the base class. One handler
 * dispatches on the clicked button's Name and builds the command, using getOrder for rate changes
 * and length checks for the name, PIN and address; setSend then shows the command in showOrder
 * only when the base class accepted it. Replies come back through receptionData, which updates the
 * LED picture and, after a rate change, switches the local port to the rate the module confirms.
 * The rate-query button starts the base class's timed search over baudRateArray.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using APP1.Properties;

namespace APP1
{
    class Module02 :ChildView
    {
        private System.Windows.Forms.Button setBaudRate;
        private System.Windows.Forms.PictureBox moduleLed;
        private System.Windows.Forms.Button seekAllData;
        private System.Windows.Forms.Button closeLed;
        private System.Windows.Forms.Button AllDataReset;
        private System.Windows.Forms.Button startLed;
        private System.Windows.Forms.Button version;
        private System.Windows.Forms.Button orderTest;
        private System.Windows.Forms.Button seekBaudRate;
        private System.Windows.Forms.Button setPassword;
        private System.Windows.Forms.Button setName;
        private System.Windows.Forms.Button setMac;
        private TextBox inputPassword;
        private TextBox inputName;
        private TextBox inputMac;

        /// <summary>
        /// Order matters: index i is the item index in baudRateSwitch, the code BAUD(i+1) in
        /// getOrder, and the value stored in baudRateCheckPosition.
        /// </summary>
        private String[] baudRateArray = new String[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" }; 

        /// <summary>
        /// The base constructor runs first, so groupVessel, baudRateSwitch and myTimer already
        /// exist when initView adds to them.
        /// </summary>
        public Module02(Frame context,int width) :base(context,width)
        {
            initView();
        }

        /// <summary>
        /// IndexOf(...) == 0 is a prefix test, so only replies that begin with the LED text change
        /// the picture.
        /// </summary>
        protected override void receptionData(String data) {
            System.Console.WriteLine("收到的数据: "+data);

            if (data.IndexOf("LED OFF") == 0)
            {
                this.moduleLed.Image = Properties.Resources.newLedGrey;
                return;
            }
            else if (data.IndexOf("LED ON") == 0) {
                this.moduleLed.Image = Properties.Resources.newLedblue;
                return;
            }

            // A rate change counts as pending while baudRateCheckPosition is not -1; any selection
            // in baudRateSwitch sets it, not only pressing the set button.
            if (baudRateCheckPosition != (-1)) {
                // Example: the user picks 115200 (index 7) and presses the set button, which sends
                // AT+BAUD8; a reply starting with "OK115200" then moves the host port to 115200
                // too, so both ends use the same rate.
                if (data.IndexOf("OK" + baudRateArray[baudRateCheckPosition])  == 0) {
                    // This looks the rate up in baudRateBox's items and applies it to serialPort.
                    baudRateBox.SelectedIndex = baudRateBox.Items.IndexOf(baudRateArray[baudRateCheckPosition]);
                    serialPort.BaudRate = Int32.Parse(baudRateArray[baudRateCheckPosition]);
                    // Cleared so that later OK replies do not switch the rate again.
                    baudRateCheckPosition = -1;
                }
            }
        }


        /// <summary>
        /// Creates the controls, lays them out in two columns inside groupVessel, and wires every
        /// button to onClickViewListener.
        /// </summary>
        private void initView(){
            this.setBaudRate = new System.Windows.Forms.Button();
            this.moduleLed = new System.Windows.Forms.PictureBox();
            this.seekAllData = new System.Windows.Forms.Button();
            this.closeLed = new System.Windows.Forms.Button();
            this.AllDataReset = new System.Windows.Forms.Button();
            this.startLed = new System.Windows.Forms.Button();
            this.version = new System.Windows.Forms.Button();
            this.orderTest = new System.Windows.Forms.Button();
            this.seekBaudRate = new System.Windows.Forms.Button();
            this.setName = new System.Windows.Forms.Button();
            this.setPassword = new System.Windows.Forms.Button();
            this.setMac = new System.Windows.Forms.Button();
            this.inputName = new TextBox();
            this.inputPassword = new TextBox();
            this.inputMac = new TextBox();

            // baudRate
            // 
            this.baudRateSwitch.Location = new System.Drawing.Point(107, 175);
            // The items come from baudRateArray, so SelectedIndex maps straight back into that
            // array.
            this.baudRateSwitch.Items.AddRange(baudRateArray);
            // The base class has already attached baudRateSwitchCheck, so this selection records
            // index 3 in baudRateCheckPosition.
            baudRateSwitch.SelectedIndex = baudRateSwitch.Items.IndexOf("9600");

            // 
            // setBaudRate
            // 
            this.setBaudRate.Font = new System.Drawing.Font("楷体", 10F);
            this.setBaudRate.Location = new System.Drawing.Point(7, 173);
            this.setBaudRate.Name = "setBaudRate";
            this.setBaudRate.Size = new System.Drawing.Size(93, 25);
            this.setBaudRate.TabIndex = 10;
            this.setBaudRate.Text = @"波特率设置";
            this.setBaudRate.UseVisualStyleBackColor = true;
            this.setBaudRate.Click += new EventHandler(onClickViewListener);
            // 
            // moduleLed
            // 
            this.moduleLed.Image = global::APP1.Properties.Resources.newLedblue;
            this.moduleLed.Location = new System.Drawing.Point(147, 145);
            this.moduleLed.Name = "moduleLed";
            this.moduleLed.Size = new System.Drawing.Size(16, 16);
            this.moduleLed.TabIndex = 9;
            this.moduleLed.TabStop = false;
            // 
            // seekAllData
            // 
            this.seekAllData.Font = new System.Drawing.Font("楷体", 9F);
            this.seekAllData.Location = new System.Drawing.Point(7, 141);
            this.seekAllData.Name = "seekAllData";
            this.seekAllData.Size = new System.Drawing.Size(93, 25);
            this.seekAllData.TabIndex = 7;
            this.seekAllData.Text = @"查看所有参数";
            this.seekAllData.UseVisualStyleBackColor = true;
            this.seekAllData.Click += new EventHandler(onClickViewListener);
            // 
            // setLed
            // 
            this.closeLed.Font = new System.Drawing.Font("楷体", 9.5F);
            this.closeLed.Location = new System.Drawing.Point(107, 110);
            // This button's Name is "setLed" rather than its field name, and the click switch
            // matches on Name.
            this.closeLed.Name = "setLed";
            this.closeLed.Size = new System.Drawing.Size(93, 25);
            this.closeLed.TabIndex = 6;
            this.closeLed.Text = @"关闭LED";
            this.closeLed.UseVisualStyleBackColor = true;
            this.closeLed.Click += new EventHandler(onClickViewListener);
            // 
            // AllDataReset
            // 
            this.AllDataReset.Font = new System.Drawing.Font("楷体", 9F);
            this.AllDataReset.Location = new System.Drawing.Point(7, 110);
            this.AllDataReset.Name = "AllDataReset";
            this.AllDataReset.Size = new System.Drawing.Size(93, 25);
            this.AllDataReset.TabIndex = 5;
            this.AllDataReset.Text = @"恢复出厂设置";
            this.AllDataReset.UseVisualStyleBackColor = true;
            this.AllDataReset.Click += new EventHandler(onClickViewListener);
            // 
            // startLed
            // 

            this.startLed.Font = new System.Drawing.Font("楷体", 9.5F);
            this.startLed.Location = new System.Drawing.Point(107, 78);
            this.startLed.Name = "startLed";
            this.startLed.Size = new System.Drawing.Size(93, 25);
            this.startLed.TabIndex = 4;
            this.startLed.Text = @"打开LED";
            this.startLed.UseVisualStyleBackColor = true;
            this.startLed.Click += new EventHandler(onClickViewListener);
            // 
            // version
            // 
            this.version.Font = new System.Drawing.Font("楷体", 10F);
            this.version.Location = new System.Drawing.Point(7, 78);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(93, 25);
            this.version.TabIndex = 3;
            this.version.Text = @"固件版本";
            this.version.UseVisualStyleBackColor = true;
            this.version.Click += new EventHandler(onClickViewListener);
            // 
            // orderTest
            // 
            this.orderTest.Font = new System.Drawing.Font("楷体", 10F);
            this.orderTest.Location = new System.Drawing.Point(107, 46);
            this.orderTest.Name = "orderTest";
            this.orderTest.Size = new System.Drawing.Size(93, 25);
            this.orderTest.TabIndex = 2;
            this.orderTest.Text = @"测试指令";
            this.orderTest.UseVisualStyleBackColor = true;
            this.orderTest.Click += new EventHandler(onClickViewListener);
            // 
            // seekBaudRate
            // 
            this.seekBaudRate.Font = new System.Drawing.Font("楷体", 10F);
            this.seekBaudRate.Location = new System.Drawing.Point(7, 46);
            this.seekBaudRate.Name = "seekBaudRate";
            this.seekBaudRate.Size = new System.Drawing.Size(93, 25);
            this.seekBaudRate.TabIndex = 1;
            this.seekBaudRate.Text = @"波特率查询";
            this.seekBaudRate.UseVisualStyleBackColor = true;
            this.seekBaudRate.Click += new EventHandler(onClickViewListener);

            //set name
            this.setName.Font = new System.Drawing.Font("楷体", 9F);
            this.setName.Location = new System.Drawing.Point(7, 205);
            this.setName.Name = "setName";
            this.setName.Size = new System.Drawing.Size(93, 25);
            this.setName.TabIndex = 11;
            this.setName.Text = @"蓝牙名称设置";
            this.setName.UseVisualStyleBackColor = true;
            this.setName.Click += new EventHandler(onClickViewListener);

            //set password
            this.setPassword.Font = new System.Drawing.Font("楷体", 9F);
            this.setPassword.Location = new System.Drawing.Point(7, 237);
            this.setPassword.Name = "setPassword";
            this.setPassword.Size = new System.Drawing.Size(93, 25);
            this.setPassword.TabIndex = 12;
            this.setPassword.Text = @"配对密码设置";
            this.setPassword.UseVisualStyleBackColor = true;
            this.setPassword.Click += new EventHandler(onClickViewListener);

            //set mac
            this.setMac.Font = new System.Drawing.Font("楷体", 9F);
            this.setMac.Location = new System.Drawing.Point(7, 269);
            this.setMac.Name = "setMac";
            this.setMac.Size = new System.Drawing.Size(93, 25);
            this.setMac.TabIndex = 12;
            this.setMac.Text = @"修改蓝牙地址";
            this.setMac.UseVisualStyleBackColor = true;
            this.setMac.Click += new EventHandler(onClickViewListener);

            //inputName
            this.inputName.Font = new System.Drawing.Font("楷体", 10F);
            this.inputName.Location = new System.Drawing.Point(106,207);
            this.inputName.Name = "inputName";
            this.inputName.Size = new System.Drawing.Size(93,23);
            this.inputName.TabIndex = 13;

            //inputPassword
            this.inputPassword.Font = new System.Drawing.Font("楷体", 10F);
            this.inputPassword.Location = new System.Drawing.Point(106, 239);
            this.inputPassword.Name = "inputPassword";
            this.inputPassword.Size = new System.Drawing.Size(93, 23);
            this.inputPassword.TabIndex = 14;

            //inputMac
            this.inputMac.Font = new System.Drawing.Font("楷体", 10F);
            this.inputMac.Location = new System.Drawing.Point(106, 271);
            this.inputMac.Name = "inputMac";
            this.inputMac.Size = new System.Drawing.Size(93, 23);
            this.inputMac.TabIndex = 14;

            groupVessel.Controls.Add(inputPassword);
            groupVessel.Controls.Add(inputName);
            groupVessel.Controls.Add(setPassword);
            groupVessel.Controls.Add(setName);
            groupVessel.Controls.Add(baudRateSwitch);
            groupVessel.Controls.Add(setBaudRate);
            groupVessel.Controls.Add(moduleLed);
            groupVessel.Controls.Add(seekAllData);
            groupVessel.Controls.Add(closeLed);
            groupVessel.Controls.Add(AllDataReset);
            groupVessel.Controls.Add(startLed);
            groupVessel.Controls.Add(version);
            groupVessel.Controls.Add(orderTest);
            groupVessel.Controls.Add(seekBaudRate);
            groupVessel.Controls.Add(setMac);
            groupVessel.Controls.Add(inputMac);

            // Turns on the base class's caching of each delivery, so a split "O" / "K" reply still
            // ends a rate search.
            isRelax = true;
        }

        /// <summary>
        /// Dispatch depends only on Button.Name, so changing a button's Name unlinks it from its
        /// command.
        /// </summary>
        private void onClickViewListener(object sender, EventArgs e) {
            Button bn = (Button)sender;
            System.Console.WriteLine("点击名称: "+bn.Name);
            switch (bn.Name) {    
                    case "setBaudRate":
                     // getOrder maps the chosen text to the module's BAUD code; the DropDownList
                     // style limits Text to the listed rates.
                     setSend(getOrder(baudRateSwitch.Text),false);
                    break;
                    case "seekAllData":
                        setAtInquire();
                        setSend("AT+RX", false);
                    break;
                    case "setLed":
                    setSend("AT+LED0",false);
                    break;
                    case "AllDataReset":
                    setSend("AT+DEFAULT",false);
                    break;
                    case "startLed":
                    setSend("AT+LED1",false);
                    break;
                    case "version":
                    setSend("AT+VERSION",false);
                    break;
                    case "orderTest":
                    setSend("AT",false);
                    break;
                    case "seekBaudRate":
                    // 300 ms per rate over eight rates means a full run takes about 2.4 s, probing
                    // with plain AT.
                    seekModuleBaudRate(300,baudRateArray,"AT");
                    break;
                    case "setPassword":
                    // testLength limits the name and PIN to 16 characters; their content is not
                    // checked.
                    if (testLength(inputPassword.Text)) {
                        setSend("AT+PIN" + this.inputPassword.Text,false);
                    }
                    break;
                    case "setName":
                    if(testLength(inputName.Text)){
                        // Only the name command is sent with isInquire true, so only it is written
                        // as UTF-8 instead of GB2312.
                        setSend("AT+NAME"+inputName.Text,true);
                    }
                    break;
                    case "setMac":
                    // The address must be exactly 12 characters and separators are not stripped,
                    // so a colon-separated address of 17 characters is rejected.
                    if(testMacLength(inputMac.Text)){
                        setSend("AT+ADDR" + inputMac.Text,false);
                    }
                    break;
                    default:
                    break;
            }
        }
               
        /// <summary>
        /// The command is echoed in showOrder only when it was sent; on a refused or failed send
        /// the status text stays as the base class left it.
        /// </summary>
        private void setSend(String data,bool isInquire) {
            if (moduleSendData(data,isInquire))
            {
                this.showOrder.Text = data;
            }
        }

        /// <summary>
        /// Builds "AT+BAUDn", with n running from 1 for 1200 to 8 for 115200; any other value gives
        /// just "AT+".
        /// </summary>
        private String getOrder(String baudRate){
            String order = "AT+";

            switch (baudRate) {
                case "1200":
                    order += "BAUD1";
                    break;
                case "2400":
                    order += "BAUD2";
                    break;
                case "4800":
                    order += "BAUD3";
                    break;
                case "9600":

                    order += "BAUD4";
                    break;
                case "19200":
                    order += "BAUD5";
                    break;
                case "38400":
                    order += "BAUD6";
                    break;
                case "57600":
                    order += "BAUD7";
                    break;
                case "115200":
                    order += "BAUD8";
                    break;

            }

            return order;
        }

        /// <summary>
        /// Counts UTF-16 characters, not encoded bytes, so a 16-character Chinese name passes even
        /// though it takes more bytes on the wire.
        /// </summary>
        private bool testLength(String data) { 
            if (data.Length <= 16) {
                return true;
            }
            MessageBox.Show("设置字符长度不能大于16","提示");
            return false;
        }

        /// <summary>
        /// Returns false after showing a message unless the text is exactly 12 characters long.
        /// </summary>
        private bool testMacLength(String data) {
            if (data.Length == 12)
            {
                return true;
            }
            MessageBox.Show("地址长度为12", "提示");
            return false;
        }
    }


}
