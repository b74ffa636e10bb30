/*
 * Builds a panel of buttons that send AT commands to a serial module, and updates the panel from
 * the module's replies. initView creates the controls, puts them in the inherited groupVessel and
 * sends every button click to onClickViewListener, which picks a command by the button's Name.
 * setSend passes the command to the inherited moduleSendData and shows it in showOrder only when
 * that call returns true. receptionData reads each reply chunk on its own, with no buffering. It
 * updates the LED picture and label, and while a baud-rate scan is pending it switches serialPort
 * to the rate the module confirms.
 */
using System;
using APP1.Properties;

namespace APP1
{
	
	/// <summary>
	/// serialPort, baudRateBox, baudRateSwitch, showOrder, groupVessel, baudRateCheckPosition,
	/// moduleSendData, seekModuleBaudRate and setAtInquire are not declared here, so they come from
	/// ChildView.
	/// </summary>
	internal class Module09 : ChildView
	{
		
		/// <summary>
		/// initView runs after the base constructor, so the inherited groupVessel, baudRateSwitch
		/// and showOrder must already exist when it uses them.
		/// </summary>
		public Module09(Frame context, int width) : base(context, width)
		{
			this.initView();
		}

		
		/// <summary>
		/// Each chunk is tested by itself with IndexOf(...) == 0. A reply is therefore recognised
		/// only when a single chunk starts with the whole expected text; a reply split across two
		/// chunks does not match.
		/// </summary>
		protected override void receptionData(string data)
		{
			// The LED replies are checked first and return early, so a chunk that starts with an
			// LED reply never reaches the baud-rate check.
			if (data.IndexOf("OK+LED=0") == 0)
			{
				// isLedBright changes only here. setLedState reads it, so the button label and the
				// next command follow what the module reports, not what was last sent.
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
			// The && test stops at the first check, so baudRateArray is indexed only while a scan
			// is pending (position other than -1). Example: with position 5 the chunk must start
			// with "OK+BAUD=38400".
			if (this.baudRateCheckPosition != -1 && data.IndexOf("OK+BAUD=" + this.baudRateArray[this.baudRateCheckPosition]) == 0)
			{
				// If baudRateBox does not list the rate, the selection is cleared, but the port speed
				// is still changed.
				this.baudRateBox.SelectedIndex = this.baudRateBox.Items.IndexOf(this.baudRateArray[this.baudRateCheckPosition]);
				// Every entry of baudRateArray is digits only, so int.Parse succeeds. For example,
				// position 0 sets the port to 1200.
				this.serialPort.BaudRate = int.Parse(this.baudRateArray[this.baudRateCheckPosition]);
				// Setting -1 ends the check, so a later chunk with the same reply does not switch
				// the port again.
				this.baudRateCheckPosition = -1;
			}
		}

		
		/// <summary>
		/// Creates the controls and places them at fixed pixel positions. Each button's Name is the
		/// key that onClickViewListener switches on.
		/// </summary>
		private void initView()
		{
			this.setBaudRate = new global::System.Windows.Forms.Button();
			this.moduleLed = new global::System.Windows.Forms.PictureBox();
			this.setModuleSlave = new global::System.Windows.Forms.Button();
			this.setModuleMain = new global::System.Windows.Forms.Button();
			this.setLed = new global::System.Windows.Forms.Button();
			this.AllDataReset = new global::System.Windows.Forms.Button();
			this.seekLed = new global::System.Windows.Forms.Button();
			this.version = new global::System.Windows.Forms.Button();
			this.orderTest = new global::System.Windows.Forms.Button();
			this.seekBaudRate = new global::System.Windows.Forms.Button();
			this.setName = new global::System.Windows.Forms.Button();
			this.setPassword = new global::System.Windows.Forms.Button();
			this.inputName = new global::System.Windows.Forms.TextBox();
			this.inputPassword = new global::System.Windows.Forms.TextBox();
			// baudRateSwitch is not created here. This code only moves it and fills its items, and
			// it sets no tab index for it.
			this.baudRateSwitch.Location = new global::System.Drawing.Point(107, 207);
			this.baudRateSwitch.Items.AddRange(this.baudRateArray);
			// IndexOf("9600") finds index 3 in the items just added, so the drop-down starts at
			// 9600.
			this.baudRateSwitch.SelectedIndex = this.baudRateSwitch.Items.IndexOf("9600");
			this.setBaudRate.Font = new global::System.Drawing.Font("楷体", 10f);
			this.setBaudRate.Location = new global::System.Drawing.Point(7, 205);
			this.setBaudRate.Name = "setBaudRate";
			this.setBaudRate.Size = new global::System.Drawing.Size(93, 25);
			this.setBaudRate.TabIndex = 10;
			this.setBaudRate.Text = "波特率设置";
			this.setBaudRate.UseVisualStyleBackColor = true;
			this.setBaudRate.Click += new global::System.EventHandler(this.onClickViewListener);
			// The LED starts out shown as on, which matches isLedBright = true, until the module
			// reports otherwise.
			this.moduleLed.Image = Resources.newLedblue;
			this.moduleLed.Location = new global::System.Drawing.Point(147, 145);
			this.moduleLed.Name = "moduleLed";
			this.moduleLed.Size = new global::System.Drawing.Size(16, 16);
			this.moduleLed.TabIndex = 9;
			this.moduleLed.TabStop = false;
			this.setModuleSlave.Font = new global::System.Drawing.Font("楷体", 9f);
			this.setModuleSlave.Location = new global::System.Drawing.Point(7, 173);
			this.setModuleSlave.Name = "setModuleSlave";
			this.setModuleSlave.Size = new global::System.Drawing.Size(93, 25);
			this.setModuleSlave.TabIndex = 8;
			this.setModuleSlave.Text = "设置模块从机";
			this.setModuleSlave.UseVisualStyleBackColor = true;
			this.setModuleSlave.Click += new global::System.EventHandler(this.onClickViewListener);
			this.setModuleMain.Font = new global::System.Drawing.Font("楷体", 9f);
			this.setModuleMain.Location = new global::System.Drawing.Point(7, 141);
			this.setModuleMain.Name = "setModuleMain";
			this.setModuleMain.Size = new global::System.Drawing.Size(93, 25);
			this.setModuleMain.TabIndex = 7;
			this.setModuleMain.Text = "设置模块主机";
			this.setModuleMain.UseVisualStyleBackColor = true;
			this.setModuleMain.Click += new global::System.EventHandler(this.onClickViewListener);
			this.setLed.Font = new global::System.Drawing.Font("楷体", 9.5f);
			this.setLed.Location = new global::System.Drawing.Point(107, 110);
			this.setLed.Name = "setLed";
			this.setLed.Size = new global::System.Drawing.Size(93, 25);
			this.setLed.TabIndex = 6;
			this.setLed.Text = "关闭LED";
			this.setLed.UseVisualStyleBackColor = true;
			this.setLed.Click += new global::System.EventHandler(this.onClickViewListener);
			this.AllDataReset.Font = new global::System.Drawing.Font("楷体", 9f);
			this.AllDataReset.Location = new global::System.Drawing.Point(7, 110);
			// This Name starts with a capital A, and the case label in onClickViewListener must
			// spell it exactly the same way.
			this.AllDataReset.Name = "AllDataReset";
			this.AllDataReset.Size = new global::System.Drawing.Size(93, 25);
			this.AllDataReset.TabIndex = 5;
			this.AllDataReset.Text = "恢复出厂设置";
			this.AllDataReset.UseVisualStyleBackColor = true;
			this.AllDataReset.Click += new global::System.EventHandler(this.onClickViewListener);
			this.seekLed.Font = new global::System.Drawing.Font("楷体", 9.5f);
			this.seekLed.Location = new global::System.Drawing.Point(107, 78);
			this.seekLed.Name = "seekLed";
			this.seekLed.Size = new global::System.Drawing.Size(93, 25);
			this.seekLed.TabIndex = 4;
			this.seekLed.Text = "查询LED";
			this.seekLed.UseVisualStyleBackColor = true;
			this.seekLed.Click += new global::System.EventHandler(this.onClickViewListener);
			this.version.Font = new global::System.Drawing.Font("楷体", 10f);
			this.version.Location = new global::System.Drawing.Point(7, 78);
			this.version.Name = "version";
			this.version.Size = new global::System.Drawing.Size(93, 25);
			this.version.TabIndex = 3;
			this.version.Text = "固件版本";
			this.version.UseVisualStyleBackColor = true;
			this.version.Click += new global::System.EventHandler(this.onClickViewListener);
			this.orderTest.Font = new global::System.Drawing.Font("楷体", 10f);
			this.orderTest.Location = new global::System.Drawing.Point(107, 46);
			this.orderTest.Name = "orderTest";
			this.orderTest.Size = new global::System.Drawing.Size(93, 25);
			this.orderTest.TabIndex = 2;
			this.orderTest.Text = "测试指令";
			this.orderTest.UseVisualStyleBackColor = true;
			this.orderTest.Click += new global::System.EventHandler(this.onClickViewListener);
			this.seekBaudRate.Font = new global::System.Drawing.Font("楷体", 10f);
			this.seekBaudRate.Location = new global::System.Drawing.Point(7, 46);
			this.seekBaudRate.Name = "seekBaudRate";
			this.seekBaudRate.Size = new global::System.Drawing.Size(93, 25);
			this.seekBaudRate.TabIndex = 1;
			this.seekBaudRate.Text = "波特率查询";
			this.seekBaudRate.UseVisualStyleBackColor = true;
			this.seekBaudRate.Click += new global::System.EventHandler(this.onClickViewListener);
			this.setName.Font = new global::System.Drawing.Font("楷体", 9f);
			this.setName.Location = new global::System.Drawing.Point(7, 237);
			this.setName.Name = "setName";
			this.setName.Size = new global::System.Drawing.Size(93, 25);
			this.setName.TabIndex = 11;
			this.setName.Text = "蓝牙名称设置";
			this.setName.UseVisualStyleBackColor = true;
			this.setName.Click += new global::System.EventHandler(this.onClickViewListener);
			this.setPassword.Font = new global::System.Drawing.Font("楷体", 9f);
			this.setPassword.Location = new global::System.Drawing.Point(7, 269);
			this.setPassword.Name = "setPassword";
			this.setPassword.Size = new global::System.Drawing.Size(93, 25);
			this.setPassword.TabIndex = 12;
			this.setPassword.Text = "配对密码设置";
			this.setPassword.UseVisualStyleBackColor = true;
			this.setPassword.Click += new global::System.EventHandler(this.onClickViewListener);
			this.inputName.Font = new global::System.Drawing.Font("楷体", 10f);
			this.inputName.Location = new global::System.Drawing.Point(106, 239);
			this.inputName.Name = "inputName";
			this.inputName.Size = new global::System.Drawing.Size(93, 23);
			this.inputName.TabIndex = 13;
			this.inputPassword.Font = new global::System.Drawing.Font("楷体", 10f);
			this.inputPassword.Location = new global::System.Drawing.Point(106, 271);
			this.inputPassword.Name = "inputPassword";
			this.inputPassword.Size = new global::System.Drawing.Size(93, 23);
			this.inputPassword.TabIndex = 14;
			// Only controls added to groupVessel appear on the panel.
			this.groupVessel.Controls.Add(this.inputPassword);
			this.groupVessel.Controls.Add(this.inputName);
			this.groupVessel.Controls.Add(this.setPassword);
			this.groupVessel.Controls.Add(this.setName);
			this.groupVessel.Controls.Add(this.baudRateSwitch);
			this.groupVessel.Controls.Add(this.setBaudRate);
			this.groupVessel.Controls.Add(this.moduleLed);
			this.groupVessel.Controls.Add(this.setModuleSlave);
			this.groupVessel.Controls.Add(this.setModuleMain);
			this.groupVessel.Controls.Add(this.setLed);
			this.groupVessel.Controls.Add(this.AllDataReset);
			this.groupVessel.Controls.Add(this.seekLed);
			this.groupVessel.Controls.Add(this.version);
			this.groupVessel.Controls.Add(this.orderTest);
			this.groupVessel.Controls.Add(this.seekBaudRate);
		}

		
		/// <summary>
		/// Sends one command for each button. Only setName and setPassword check their input before
		/// sending.
		/// </summary>
		private void onClickViewListener(object sender, EventArgs e)
		{
			// The cast requires that only Button click events are attached to this handler.
			global::System.Windows.Forms.Button button = (global::System.Windows.Forms.Button)sender;
			// Writes the clicked button's Name to the console on every click, before the command
			// is chosen.
			global::System.Console.WriteLine("点击名称: " + button.Name);
			switch (button.Name)
			{
			case "setBaudRate":
				// With 57600 selected this sends "AT+UART=57600". The local serial port speed is
				// left as it is.
				this.setSend("AT+UART=" + this.baudRateSwitch.Text, false);
				return;
			case "setModuleSlave":
				this.setSend("AT+ROLE=S", false);
				return;
			case "setModuleMain":
				this.setSend("AT+ROLE=M", false);
				return;
			case "setLed":
				this.setLedState();
				return;
			case "AllDataReset":
				this.setSend("AT+DEFAULT", false);
				return;
			case "seekLed":
				// Sent with no suffix. receptionData handles a reply only if it starts with
				// "OK+LED=0" or "OK+LED=1".
				this.setSend("AT+LED", false);
				return;
			case "version":
				this.setSend("AT+VERSION", false);
				return;
			case "orderTest":
				this.setSend("AT", false);
				return;
			case "seekBaudRate":
				// Starts the inherited baud-rate scan with the full rate list and "AT".
				// receptionData finishes it once baudRateCheckPosition is set.
				this.seekModuleBaudRate(500, this.baudRateArray, "AT");
				return;
			case "setPassword":
				// An empty box has length 0 and passes, which sends "AT+PIN=" with nothing after
				// it.
				if (this.testPin(this.inputPassword.Text))
				{
					this.setSend("AT+PIN=" + this.inputPassword.Text, false);
				}
				return;
			case "setName":
				// setAtInquire runs before the length test, so it is called even when the name is
				// then rejected.
				this.setAtInquire();
				if (this.testLength(this.inputName.Text))
				{
					this.setSend("AT+NAME=" + this.inputName.Text, true);
				}
				return;
			}
		}

		
		/// <summary>
		/// Sends first and updates showOrder only if moduleSendData returns true, so after a failed
		/// send the previous command stays on display.
		/// </summary>
		private void setSend(string data, bool isInquire)
		{
			if (this.moduleSendData(data, isInquire))
			{
				this.showOrder.Text = data;
			}
		}

		
		/// <summary>
		/// Asks for the opposite of the last reported state: LED=0 while isLedBright is true, and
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
		/// Allows at most 12 characters. A 12-character name passes, while 13 characters show a
		/// message box and return false.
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

		
		/// <summary>
		/// Only the length is checked, with a limit of six characters. "123456" passes, and
		/// "1234567" shows the message box and returns false. Letters of that length are not
		/// rejected here.
		/// </summary>
		private bool testPin(string data)
		{
			if (data.Length <= 6)
			{
				return true;
			}
			global::System.Windows.Forms.MessageBox.Show("密码必须要 0~999999 之间。若设置为 123 等不足 6 位的密码，在手机输入时要输入完整的“000123”才能能通过", "提示");
			return false;
		}

		
		private global::System.Windows.Forms.Button setBaudRate;

		
		private global::System.Windows.Forms.PictureBox moduleLed;

		
		private global::System.Windows.Forms.Button setModuleSlave;

		
		private global::System.Windows.Forms.Button setModuleMain;

		
		private global::System.Windows.Forms.Button setLed;

		
		private global::System.Windows.Forms.Button AllDataReset;

		
		private global::System.Windows.Forms.Button seekLed;

		
		private global::System.Windows.Forms.Button version;

		
		private global::System.Windows.Forms.Button orderTest;

		
		private global::System.Windows.Forms.Button seekBaudRate;

		
		private global::System.Windows.Forms.Button setPassword;

		
		private global::System.Windows.Forms.Button setName;

		
		private global::System.Windows.Forms.TextBox inputPassword;

		
		private global::System.Windows.Forms.TextBox inputName;

		
		/// <summary>
		/// Starts as true to match the blue image and label that initView sets. Only receptionData
		/// changes it.
		/// </summary>
		private bool isLedBright = true;

		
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
