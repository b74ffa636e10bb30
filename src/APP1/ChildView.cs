/*
 * Abstract base for a serial-module control panel. It builds a GroupBox holding a status TextBox,
 * prepares a rate ComboBox and a timer, and runs automatic baud-rate detection. seekModuleBaudRate
 * or seek12ModuleBaudRate store a list of rates and a probe command, then start myTimer; each tick
 * switches serialPort to the next rate and sends the probe. Received text enters through
 * notificationData, which passes it to the subclass's receptionData and, while a search runs, ends
 * the search on an acknowledgement, choosing the rate probed just before. setParameter must run
 * before any search or send, because both use serialPort, baudRateBox and isCheckRts without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using Selnotor.Component;
using utility;
using threadManage;
using System.Threading;

namespace APP1
{
    abstract class ChildView
    {
        protected GroupBox groupVessel;
        protected TextBox showOrder;
       
        protected SerialPort serialPort;
        protected ComboBox baudRateBox;
        protected CheckBox isCheckRts;
        protected MyTimer myTimer;
        protected ComboBox baudRateSwitch;
        /// <summary>
        /// When true, each delivered chunk is kept in cache, so compatible can recognise an OK
        /// reply that arrives split into "O" and then "K".
        /// </summary>
        protected bool isRelax;
        private String orderTest;
        /// <summary>
        /// Index of the next rate in baudRateArray to probe; it is incremented after each probe, so
        /// the rate under test is position - 1, and Length + 1 marks an aborted search.
        /// </summary>
        private int position;

        private String[] baudRateArray;

        private int time;

        /// <summary>
        /// True while a detection run is active; it blocks a second run and every moduleSendData
        /// call.
        /// </summary>
        private bool isSearchModule;

        private Frame context;

        /// <summary>
        /// Index last chosen in baudRateSwitch, or -1 when no rate change is waiting for the
        /// module's reply.
        /// </summary>
        protected int baudRateCheckPosition = -1;

        private int groupVesselX;

        /// <summary>
        /// Countdown decremented by each notificationData call made while no search runs; that
        /// method returns true only at 0. A value of 1 lets the call that ends the search already
        /// return true, 2 absorbs one more delivery, and a failed search sets 0 at once.
        /// </summary>
        private int endSeekBaud =0;

        /// <summary>
        /// Holds the previous delivery while isRelax is set; it starts empty, so the first
        /// comparison in compatible cannot match.
        /// </summary>
        private String cache ="";
        



        /// <summary>
        /// The panel is built here, before any subclass constructor body runs, so subclasses can
        /// add controls to groupVessel and baudRateSwitch in their own constructors.
        /// </summary>
        public ChildView(Frame context,int width) {
            this.context = context;
            this.groupVesselX = width;
            initVessel(context);
        }

        public void setParameter(SerialPort serialPort,ComboBox baudRateBox,CheckBox isCheckRts) {
            this.serialPort = serialPort;
            this.baudRateBox = baudRateBox;
            this.isCheckRts = isCheckRts;
        }

        public void remove(Frame context) { 
            context.Controls.Remove(this.groupVessel);
        }

        /// <summary>
        /// Returns false while a search is still running after this call's checks; otherwise it
        /// returns true only once endSeekBaud has counted down to 0.
        /// </summary>
        public bool notificationData(string data) {

            // Null or empty text is not passed to the subclass.
            if(data != null && !data.Equals("")){
                this.receptionData(data);
            }

            if (isSearchModule) {
                if (discern(data) || compatible(data))
                {
                    // position is 0 only if a reply arrives before the first tick has sent a
                    // probe; the search then ends without choosing a rate.
                    if(this.position -1 <0){
                        System.Console.WriteLine("数组溢出...");
                        this.myTimer.stop();
                        isSearchModule = false;
                        return false;
                    }
                    this.myTimer.stop();
                    // Because position was incremented after the probe, position - 1 is the rate
                    // that was answered; for example, a reply after the fourth tick gives index 3.
                    // The same text is then selected in baudRateBox.
                    showOrder.Text = "波特率是: " + baudRateArray[position - 1];
                    baudRateBox.SelectedIndex = baudRateBox.Items.IndexOf(baudRateArray[position - 1]);
                    Thread.Sleep(200);
                    isSearchModule = false;
                }
            }

            // cache is written after compatible has read it, so compatible always compares against
            // the previous delivery.
            if (isRelax) {
                cache = data;
            }

            if (!isSearchModule && endSeekBaud > 0) {
                this.endSeekBaud--;
            }

            return !isSearchModule && endSeekBaud == 0;
        }

        public int getLocationX() {
            return groupVessel.Location.X;
        }


        /// <summary>
        /// Probes each entry of array in order, one per time milliseconds, by sending orderTest. It
        /// does nothing while a search is already running and only shows a message when the port is
        /// closed.
        /// </summary>
        protected void seekModuleBaudRate(int time, String[] array, String orderTest){

            if (isSearchModule) {
                return;
            }

            if (!serialPort.IsOpen)
            {
                MessageBox.Show("串口未打开", "提示");
                return;
            }
            isSearchModule = true;
            endSeekBaud = 1;
            context.stopLoopSend();
            // State is reset before the timer starts, because the first tick reads position,
            // baudRateArray and orderTest.
            position= 0;
            this.orderTest= orderTest;
            this.baudRateArray = array;
            this.time = time;
            myTimer.start(time, new EventHandler(search));
        }

        protected void setAtInquire() {
            context.setAtInquire();
        }

        /// <summary>
        /// Same as seekModuleBaudRate, except that each tick sends the probe twice, RTS is restored
        /// from isCheckRts when the run ends, and two post-search deliveries are absorbed instead
        /// of one.
        /// </summary>
        protected void seek12ModuleBaudRate(int time, String[] array, String orderTest)
        {

            if (isSearchModule)
            {
                return;
            }

            if (!serialPort.IsOpen)
            {
                MessageBox.Show("串口未打开", "提示");
                serialPort.RtsEnable = isCheckRts.Checked;
                return;
            }

            isSearchModule = true;
            endSeekBaud = 2;
            context.stopLoopSend();
            position = 0;
            this.orderTest = orderTest;
            this.baudRateArray = array;
            this.time = time;
            myTimer.start(time, new EventHandler(search12Module));
        }

        /// <summary>
        /// Entry point for subclass commands; it returns false without sending while a search owns
        /// the port.
        /// </summary>
        protected bool moduleSendData(String data, bool isInquire) {
            if (isSearchModule)
            {
                return false;
            }
            return sendData(data, isInquire);
        }

        /// <summary>
        /// Writes data to serialPort and returns whether it was written; a write failure or a
        /// closed port also aborts any running search.
        /// </summary>
        private bool sendData(String data,bool isInquire)
        {
            // Once an abort has set position past the end, every send returns false until a new
            // search resets position to 0.
            if (this.baudRateArray != null && position > baudRateArray.Length) {
                return false;
            }
            if (serialPort.IsOpen)
            {
                System.Console.WriteLine("发送数据...");
                try
                {
                    // With isInquire, the text is encoded as UTF-8 for this write only, and the
                    // port is afterwards set to GB2312.
                    if (isInquire)
                    {
                        serialPort.Encoding = Encoding.GetEncoding("UTF-8");
                    }
                    serialPort.Write(data);
                    if (isInquire)
                    {
                        serialPort.Encoding = Encoding.GetEncoding("GB2312");
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        // A failed write ends the search, sets position past the end so the next
                        // tick stops the timer, and asks the frame to close the port.
                        isSearchModule = false;
                        showOrder.Text = "查询失败";
                        if (baudRateArray != null)
                        {
                            position = baudRateArray.Length + 1;
                        }
                        context.closePort();
                        MessageBox.Show("发送失败，错误原因: " + e.Message, "提示");
                    }
                    catch (Exception pe) {
                        Console.Write("捕捉到一个错误: " + pe.Message);
                    }
                    return false;
                }
            }
            else {
                // With the port closed, the search is aborted at once, stopping the timer here
                // instead of on the next tick.
                if (this.baudRateArray != null)
                {
                    this.position = this.baudRateArray.Length + 1;
                }
                if (myTimer != null) {
                    myTimer.stop();
                }
                isSearchModule = false;
                MessageBox.Show("串口未打开", "提示");
                return false;
            }
           
            return true;

        }

        /// <summary>
        /// Timer tick for seekModuleBaudRate; it probes one rate per tick, and running out of rates
        /// counts as a failed search.
        /// </summary>
        private void search(object sender, EventArgs e)
        {
            if (this.position >= this.baudRateArray.Length)
            {
                isSearchModule = false;
                // endSeekBaud is zeroed so the next notificationData call returns true straight
                // away.
                endSeekBaud = 0;
                showOrder.Text = "查询失败";
                this.myTimer.stop();
                return;
            }

            try
            {
                // Int32.Parse throws on a non-numeric entry and assigning BaudRate can throw; both
                // land in the catch below.
                serialPort.BaudRate = Int32.Parse(baudRateArray[position]);
                System.Console.WriteLine("测试波特率: " + baudRateArray[position]);
                sendData(this.orderTest, false);
                position++;
                // The remaining time is (Length - position) * time / 1000 seconds; for example, 8
                // rates at 300 ms after the first probe gives (2400 - 300) / 1000 = 2.1.
                showOrder.Text = "查询中，大约还需要"+((baudRateArray.Length * this.time - this.position * this.time) / 1000.0f).ToString()+"秒";
            }
            catch (Exception pe)
            {
                // Length + 1 makes the next tick take the exhausted branch, which stops the timer.
                this.position = this.baudRateArray.Length+1;
                MessageBox.Show("查询出错，请检查这个端口...");
                System.Console.WriteLine("捕捉到一个异常: "+pe);
            }
        }
       
        /// <summary>
        /// Timer tick for seek12ModuleBaudRate; it sends each probe twice, 200 ms apart, and
        /// restores RTS from isCheckRts when the list runs out.
        /// </summary>
        private void search12Module(object sender, EventArgs e) {
            if (this.position >= this.baudRateArray.Length)
            {
                isSearchModule = false;
                endSeekBaud = 0;
                showOrder.Text = "查询失败";
                this.myTimer.stop();
                try
                {
                    serialPort.RtsEnable = this.isCheckRts.Checked;
                }
                catch (Exception pe) {
                    System.Console.WriteLine("捕捉到一个异常: " + pe.Message);
                }
                return;
            }

            try
            {
                serialPort.BaudRate = Int32.Parse(baudRateArray[position]);
                System.Console.WriteLine("测试波特率: " + baudRateArray[position]);
                sendData(this.orderTest, false);
                Thread.Sleep(200);
                sendData(this.orderTest, false);
                position++;
                showOrder.Text = "查询中，大约还需要" + ((baudRateArray.Length * this.time - this.position * this.time) / 1000.0f).ToString() + "秒";
            }
            catch (Exception pe)
            {
                this.position = this.baudRateArray.Length + 1;
                MessageBox.Show("查询出错，请检查这个端口...");
                System.Console.WriteLine("捕捉到一个异常: " + pe);
            }
        }

        /// <summary>
        /// Creates the shared controls and the timer; the combo box is configured here but filled
        /// and placed by the subclass.
        /// </summary>
        private void initVessel(Frame context) {
            this.groupVessel = new System.Windows.Forms.GroupBox();

            // 
            // groupVessel
            // 
            this.groupVessel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.groupVessel.Location = new System.Drawing.Point(this.groupVesselX, 6);
            this.groupVessel.Name = "groupVessel";
            this.groupVessel.Size = new System.Drawing.Size(205, 379);
            this.groupVessel.TabIndex = 46;
            this.groupVessel.TabStop = false;

            context.Controls.Add(this.groupVessel);

            this.showOrder = new System.Windows.Forms.TextBox();
            this.showOrder.BackColor = System.Drawing.Color.Silver;
            this.showOrder.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.showOrder.Location = new System.Drawing.Point(7, 14);
            this.showOrder.Name = "showOrder";
            this.showOrder.Size = new System.Drawing.Size(192, 22);
            this.showOrder.TabIndex = 0;
            this.showOrder.ForeColor = System.Drawing.Color.Blue;
            this.groupVessel.Controls.Add(this.showOrder);

            //baudRateSwitch
            baudRateSwitch = new ComboBox();
            this.baudRateSwitch.DropDownStyle = ComboBoxStyle.DropDownList;
            this.baudRateSwitch.FormattingEnabled = true;
            this.baudRateSwitch.Name = "baudRateSwitch";
            this.baudRateSwitch.Size = new System.Drawing.Size(92, 22);
            this.baudRateSwitch.TabIndex = 8;
            // The list is still empty here, so IndexOf returns -1 and nothing is selected;
            // subclasses repeat this after adding items.
            baudRateSwitch.SelectedIndex = baudRateSwitch.Items.IndexOf("9600");
            // Attached after the empty selection, so every later change of SelectedIndex updates
            // baudRateCheckPosition.
            this.baudRateSwitch.SelectedIndexChanged += new EventHandler(baudRateSwitchCheck);
            
            myTimer = new MyTimer();
        }

        private void baudRateSwitchCheck(object sender, EventArgs e) {
            baudRateCheckPosition = baudRateSwitch.SelectedIndex;
        }

        /// <summary>
        /// Recognises an OK split over two deliveries: the previous one is exactly "O" and this one
        /// contains "K". It always returns false without isRelax; the WriteLine calls only log.
        /// </summary>
        private bool compatible(String data) {
            System.Console.WriteLine("data is " + data + " cache is " + cache);
            System.Console.WriteLine("第一重识别: "+data.IndexOf("ENTERED LOCAL CONTROL MODE").ToString()+" isRelax is "+isRelax.ToString());
            System.Console.WriteLine("第二重识别: " + cache.IndexOf("ENTERED LOCAL CONTROL MODE").ToString());
            if (!isRelax) { return false; }
            if (cache.Equals("O") && data.IndexOf("K") != -1) { return true; }
            return false;
        }
        /// <summary>
        /// True when data contains "OK" or the local-control-mode banner anywhere in it.
        /// </summary>
        private bool discern(String data)
        {
            return  data.IndexOf("OK") != -1 || data.IndexOf("ENTERED LOCAL CONTROL MODE") != -1;
        }

        /// <summary>
        /// Called by notificationData with each non-empty delivery, before the search checks run.
        /// </summary>
        protected abstract void receptionData(String data);

    }
}
