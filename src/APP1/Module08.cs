/*
 * Builds a panel of buttons that send AT commands to a serial module, and reads the module's
 * replies to keep the panel in step. initView creates the controls, puts them in the inherited
 * groupVessel and sends every button click to onClickViewListener. onClickViewListener picks a
 * command by the button's Name and passes it to setSend. setSend shows the command in showOrder,
 * empties cache and hands the text to the inherited moduleSendData. receptionData handles the
 * replies: it adds each chunk to cache, updates the LED picture and label on an LED reply, and
 * ends a pending baud-rate scan by switching serialPort to the matched rate.
 */
using System;
using APP1.Properties;

namespace APP1
{
	/// <summary>
	/// serialPort, baudRateBox, baudRateSwitch, showOrder, groupVessel and baudRateCheckPosition
	/// are not declared in this class, so they come from ChildView.
	/// </summary>
	internal class Module08 : ChildView
	{
		/// <summary>
		/// initView runs after the base constructor, so the inherited groupVessel, baudRateSwitch
		/// and showOrder must already exist when it configures them and adds to them.
		/// </summary>
		public Module08(Frame context, int width) : base(context, width)
		{
			this.initView();
		}

		
		/// <summary>
		/// Tests each incoming chunk in a fixed order: the two LED replies first, each returning
		/// early, then the pending baud-rate check. Every test uses IndexOf(...) == 0, so a reply
		/// counts only when it starts with the expected text. For example, "OK+LED=0\r\n" matches,
		/// but "\r\nOK+LED=0" does not.
		/// </summary>
		protected override void receptionData(string data)
		{
			// cache holds every chunk since setSend last cleared it, LED replies included. This
			// lets a rate reply that is split over several chunks still be matched as a whole.
			this.cache = this.cache + data;
			if (data.IndexOf("OK+LED=0") == 0)
			{
				// isLedBright stores the state the module reports. setLedState reads it to choose
				// the next command, so the button changes only after this reply arrives, not when
				// the command is sent.
				this.isLedBright = false;
				this.moduleLed.Image = Resources.newLedGrey;
				this.setLed.Text = "打开LED";
				return;
			}
			if (data.IndexOf("OK+LED=1") == 0)
			{
				this.isLedBright = true;
				this.moduleLed.Image = Resources.newLedblue;
				this.setLed.Text = "关闭LED";
				return;
			}
			// -1 means no baud-rate scan is waiting. Any other value indexes baudRateArray, so
			// while it is set it must stay within that array's eight positions.
			if (this.baudRateCheckPosition != -1)
			{
				// Either the chunk alone or the whole cache may start with the rate. Example: with
				// position 3 the target is "9600". If cache was empty and the reply arrives as
				// "96" and then "00", the second chunk fails its own test, but cache is "9600" and
				// passes. cache is cleared only in setSend, so any text received before the scan
				// started sits at the front of cache.
				if (data.IndexOf(this.baudRateArray[this.baudRateCheckPosition]) == 0 || this.cache.IndexOf(this.baudRateArray[this.baudRateCheckPosition]) == 0)
				{
					// IndexOf gives -1 if baudRateBox does not list this rate, and that clears the
					// selection. The port itself is still switched on the next line.
					this.baudRateBox.SelectedIndex = this.baudRateBox.Items.IndexOf(this.baudRateArray[this.baudRateCheckPosition]);
					// Every entry of baudRateArray is digits only, so int.Parse succeeds here. For
					// example, position 7 sets the port to 115200.
					this.serialPort.BaudRate = int.Parse(this.baudRateArray[this.baudRateCheckPosition]);
					// Resetting to -1 ends the check, so later chunks that also start with the
					// rate do not switch the port again.
					this.baudRateCheckPosition = -1;
				}
			}
		}

		
		/// <summary>
		/// Creates the controls and places them at fixed pixel positions. The Name given to each
		/// button is the key onClickViewListener switches on, so it must match a case label
		/// exactly.
		/// </summary>
		private void initView()
		{
			this.allDataReset = new global::System.Windows.Forms.Button();
			this.inputName = new global::System.Windows.Forms.TextBox();
			this.setName = new global::System.Windows.Forms.Button();
			this.setBaudRate = new global::System.Windows.Forms.Button();
			this.setModuleSlave = new global::System.Windows.Forms.Button();
			this.setModuleMain = new global::System.Windows.Forms.Button();
			this.version = new global::System.Windows.Forms.Button();
			this.orderTest = new global::System.Windows.Forms.Button();
			this.seekBaudRate = new global::System.Windows.Forms.Button();
			this.seekLed = new global::System.Windows.Forms.Button();
			this.setLed = new global::System.Windows.Forms.Button();
			this.moduleLed = new global::System.Windows.Forms.PictureBox();
			this.allDataReset.Font = new global::System.Drawing.Font("楷体", 9f);
			this.allDataReset.Location = new global::System.Drawing.Point(7, 118);
			this.allDataReset.Name = "allDataReset";
			this.allDataReset.Size = new global::System.Drawing.Size(93, 25);
			this.allDataReset.TabIndex = 10;
			this.allDataReset.Text = "恢复出厂设置";
			this.allDataReset.UseVisualStyleBackColor = true;
			this.allDataReset.Click += new global::System.EventHandler(this.onClickViewListener);
			this.inputName.Font = new global::System.Drawing.Font("楷体", 10f);
			this.inputName.Location = new global::System.Drawing.Point(105, 244);
			this.inputName.Name = "inputName";
			this.inputName.Size = new global::System.Drawing.Size(93, 23);
			this.inputName.TabIndex = 9;
			this.setName.Font = new global::System.Drawing.Font("楷体", 9f);
			this.setName.Location = new global::System.Drawing.Point(6, 242);
			this.setName.Name = "setName";
			this.setName.Size = new global::System.Drawing.Size(93, 25);
			this.setName.TabIndex = 8;
			this.setName.Text = "蓝牙名称设置";
			this.setName.UseVisualStyleBackColor = true;
			this.setName.Click += new global::System.EventHandler(this.onClickViewListener);
			// baudRateSwitch is not created here; this code only sets its position and tab order
			// and fills its items.
			this.baudRateSwitch.Location = new global::System.Drawing.Point(106, 214);
			this.baudRateSwitch.TabIndex = 7;
			this.baudRateSwitch.Items.AddRange(this.baudRateArray);
			// IndexOf("9600") finds index 3 in the list just added, so the drop-down starts at
			// 9600.
			this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");
			this.setBaudRate.Font = new global::System.Drawing.Font("楷体", 10f);
			this.setBaudRate.Location = new global::System.Drawing.Point(7, 211);
			this.setBaudRate.Name = "setBaudRate";
			this.setBaudRate.Size = new global::System.Drawing.Size(93, 25);
			this.setBaudRate.TabIndex = 6;
			this.setBaudRate.Text = "波特率设置";
			this.setBaudRate.UseVisualStyleBackColor = true;
			this.setBaudRate.Click += new global::System.EventHandler(this.onClickViewListener);
			this.setModuleSlave.Font = new global::System.Drawing.Font("楷体", 9f);
			this.setModuleSlave.Location = new global::System.Drawing.Point(7, 180);
			this.setModuleSlave.Name = "setModuleSlave";
			this.setModuleSlave.Size = new global::System.Drawing.Size(93, 25);
			this.setModuleSlave.TabIndex = 5;
			this.setModuleSlave.Text = "设置模块从机";
			this.setModuleSlave.UseVisualStyleBackColor = true;
			this.setModuleSlave.Click += new global::System.EventHandler(this.onClickViewListener);
			this.setModuleMain.Font = new global::System.Drawing.Font("楷体", 9f);
			this.setModuleMain.Location = new global::System.Drawing.Point(7, 149);
			this.setModuleMain.Name = "setModuleMain";
			this.setModuleMain.Size = new global::System.Drawing.Size(93, 25);
			this.setModuleMain.TabIndex = 4;
			this.setModuleMain.Text = "设置模块主机";
			this.setModuleMain.UseVisualStyleBackColor = true;
			this.setModuleMain.Click += new global::System.EventHandler(this.onClickViewListener);
			this.version.Font = new global::System.Drawing.Font("楷体", 10f);
			this.version.Location = new global::System.Drawing.Point(6, 87);
			this.version.Name = "version";
			this.version.Size = new global::System.Drawing.Size(93, 25);
			this.version.TabIndex = 3;
			this.version.Text = "固件版本";
			this.version.UseVisualStyleBackColor = true;
			this.version.Click += new global::System.EventHandler(this.onClickViewListener);
			this.orderTest.Font = new global::System.Drawing.Font("楷体", 10f);
			this.orderTest.Location = new global::System.Drawing.Point(106, 56);
			this.orderTest.Name = "orderTest";
			this.orderTest.Size = new global::System.Drawing.Size(93, 25);
			this.orderTest.TabIndex = 2;
			this.orderTest.Text = "测试指令";
			this.orderTest.UseVisualStyleBackColor = true;
			this.orderTest.Click += new global::System.EventHandler(this.onClickViewListener);
			this.seekBaudRate.Font = new global::System.Drawing.Font("楷体", 10f);
			this.seekBaudRate.Location = new global::System.Drawing.Point(6, 56);
			this.seekBaudRate.Name = "seekBaudRate";
			this.seekBaudRate.Size = new global::System.Drawing.Size(93, 25);
			this.seekBaudRate.TabIndex = 1;
			this.seekBaudRate.Text = "波特率查询";
			this.seekBaudRate.UseVisualStyleBackColor = true;
			this.seekBaudRate.Click += new global::System.EventHandler(this.onClickViewListener);
			// showOrder displays the command most recently passed to setSend.
			this.showOrder.BackColor = global::System.Drawing.Color.Silver;
			this.showOrder.Font = new global::System.Drawing.Font("微软雅黑", 10f);
			this.showOrder.ForeColor = global::System.Drawing.Color.Blue;
			this.showOrder.Location = new global::System.Drawing.Point(7, 14);
			this.showOrder.Name = "showOrder";
			this.showOrder.Size = new global::System.Drawing.Size(192, 25);
			this.showOrder.TabIndex = 0;
			this.seekLed.Font = new global::System.Drawing.Font("楷体", 9.5f);
			this.seekLed.Location = new global::System.Drawing.Point(106, 87);
			this.seekLed.Name = "seekLed";
			this.seekLed.Size = new global::System.Drawing.Size(93, 25);
			this.seekLed.TabIndex = 12;
			this.seekLed.Text = "查询LED";
			this.seekLed.UseVisualStyleBackColor = true;
			this.seekLed.Click += new global::System.EventHandler(this.onClickViewListener);
			this.setLed.Font = new global::System.Drawing.Font("楷体", 9.5f);
			this.setLed.Location = new global::System.Drawing.Point(106, 118);
			this.setLed.Name = "setLed";
			this.setLed.Size = new global::System.Drawing.Size(93, 25);
			this.setLed.TabIndex = 13;
			this.setLed.Text = "关闭LED";
			this.setLed.UseVisualStyleBackColor = true;
			this.setLed.Click += new global::System.EventHandler(this.onClickViewListener);
			// The LED starts out shown as on, which matches the initial isLedBright = true, until
			// an LED reply says otherwise.
			this.moduleLed.Image = Resources.newLedblue;
			this.moduleLed.Location = new global::System.Drawing.Point(140, 154);
			this.moduleLed.Name = "moduleLed";
			this.moduleLed.Size = new global::System.Drawing.Size(16, 16);
			this.moduleLed.TabIndex = 14;
			this.moduleLed.TabStop = false;
			// Adding a control to groupVessel is what makes it appear. A control created above but
			// not added here would never be shown.
			this.groupVessel.Controls.Add(this.moduleLed);
			this.groupVessel.Controls.Add(this.setLed);
			this.groupVessel.Controls.Add(this.seekLed);
			this.groupVessel.Controls.Add(this.allDataReset);
			this.groupVessel.Controls.Add(this.inputName);
			this.groupVessel.Controls.Add(this.setName);
			this.groupVessel.Controls.Add(this.baudRateSwitch);
			this.groupVessel.Controls.Add(this.setBaudRate);
			this.groupVessel.Controls.Add(this.setModuleSlave);
			this.groupVessel.Controls.Add(this.setModuleMain);
			this.groupVessel.Controls.Add(this.version);
			this.groupVessel.Controls.Add(this.orderTest);
			this.groupVessel.Controls.Add(this.seekBaudRate);
		}

		
		/// <summary>
		/// Casts sender to Button, so this handler must only be attached to Button click events. A
		/// Name with no matching case does nothing.
		/// </summary>
		private void onClickViewListener(object sender, EventArgs e)
		{
			global::System.Windows.Forms.Button button = (global::System.Windows.Forms.Button)sender;
			switch (button.Name)
			{
			case "setModuleMain":
				this.setSend("AT+ROLE=M", false);
				return;
			case "version":
				this.setSend("AT+VERSION", false);
				return;
			case "orderTest":
				this.setSend("AT", false);
				return;
			case "seekBaudRate":
				// Starts the inherited baud-rate scan with the full rate list and the "AT"
				// command. receptionData's baud-rate branch acts once baudRateCheckPosition is no
				// longer -1.
				this.seekModuleBaudRate(400, this.baudRateArray, "AT");
				return;
			case "setBaudRate":
				// Sends the drop-down's text; for example, with 19200 selected this sends
				// "AT+BAUD=19200". The local serial port speed is not changed here.
				this.setSend("AT+BAUD=" + this.baudRateSwitch.Text, false);
				return;
			case "setModuleSlave":
				this.setSend("AT+ROLE=S", false);
				return;
			case "setName":
				// setAtInquire runs before the length test, so it is called even when the name is
				// rejected. This is the only command sent with isInquire set to true.
				this.setAtInquire();
				if (this.testLength(this.inputName.Text))
				{
					this.setSend("AT+NAME=" + this.inputName.Text, true);
				}
				return;
			case "allDataReset":
				this.setSend("AT+DEFAULT", false);
				return;
			case "setLed":
				this.setLedState();
				return;
			case "seekLed":
				// receptionData updates the panel when a reply starts with "OK+LED=0" or
				// "OK+LED=1".
				this.setSend("AT+LED=?", false);
				return;
			}
		}

		
		/// <summary>
		/// cache is emptied before the send, so the reply to this command is gathered from a clean
		/// start. showOrder is updated first, whatever the send then does.
		/// </summary>
		private void setSend(string data, bool isInquire)
		{
			this.showOrder.Text = data;
			this.cache = "";
			this.moduleSendData(data, isInquire);
		}

		/// <summary>
		/// Asks for the opposite of the last reported state: LED=0 when isLedBright is true, and
		/// LED=1 otherwise.
		/// </summary>
		private void setLedState()
		{
			if (this.isLedBright)
			{
				this.setSend("AT+LED=0", false);
				return;
			}
			this.setSend("AT+LED=1", false);
		}

		
		/// <summary>
		/// Allows at most 12 characters. A 12-character name passes, while a 13-character one shows
		/// a message box and returns false. An empty box has length 0 and passes, which sends
		/// "AT+NAME=" with nothing after it.
		/// </summary>
		private bool testLength(string data)
		{
			if (data.Length <= 12)
			{
				return true;
			}
			global::System.Windows.Forms.MessageBox.Show("设置字符长度不能大于12", "提示");
			return false;
		}

		
		private global::System.Windows.Forms.Button setBaudRate;

		private global::System.Windows.Forms.Button setModuleSlave;

		private global::System.Windows.Forms.Button setModuleMain;

		private global::System.Windows.Forms.Button version;

		private global::System.Windows.Forms.Button orderTest;

		private global::System.Windows.Forms.Button seekBaudRate;

		private global::System.Windows.Forms.TextBox inputName;

		private global::System.Windows.Forms.Button setName;

		private global::System.Windows.Forms.Button allDataReset;

		private global::System.Windows.Forms.PictureBox moduleLed;

		private global::System.Windows.Forms.Button setLed;

		private global::System.Windows.Forms.Button seekLed;

		/// <summary>
		/// Starts as true to match the blue LED image and the label that initView sets.
		/// </summary>
		private bool isLedBright = true;

		/// <summary>
		/// Text received since the last setSend. Only receptionData adds to it, and only setSend
		/// clears it.
		/// </summary>
		private string cache = "";

		/// <summary>
		/// Used by the drop-down, by the baud-rate scan and by receptionData, where
		/// baudRateCheckPosition indexes into it. The rates run in ascending order from 1200 to
		/// 115200.
		/// </summary>
		private string[] baudRateArray = new string[]
		{
			"1200",
			"2400",
			"4800",
			"9600",
			"19200",
			"38400",
			"57600",
			"115200"
		};
	}
}
