/*
 * Runs a serial terminal window: it lists ports, applies framing settings to one SerialPort, sends
 * typed text or hex once, on a timer or from a file, and shows received bytes as text or hex.
 * Frame_Load restores saved settings, builds the helper objects and may open the first port on a
 * worker thread, and FormClosing writes the settings back. Port opening, text sends and file
 * progress run off the UI thread and return to it through mContext, while received data is
 * marshalled with Invoke. Loop sending reuses send1_Click on each timer tick. Windows
 * device-change messages rescan ports only while the port is closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using utility;
using fileManage;
using System.IO.Ports;
using APP1.Properties;
using threadManage;
using System.Drawing;

namespace APP1
{
    /// <summary>
    /// Main window. It owns the single SerialPort, handles settings, sending, loop and file sends,
    /// receive display, and port hot-plug.
    /// </summary>
    public class Frame : Form,UpdateUI
    {
        /// <summary>
        /// These match the Windows device-change message and the wParam codes for device arrival
        /// and completed removal that DefWndProc switches on.
        /// </summary>
        private const int WM_DEVICE_CHANGE = 0x219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        /// <summary>
        /// Running total of bytes received, changed only inside the Invoke block in
        /// serialPort_receive and by clearReceived, so only the UI thread touches it.
        /// </summary>
        private int mReception = 0;
        /// <summary>
        /// Running total of bytes sent. Send threads and update both add to it, which is why those
        /// adds use Interlocked.
        /// </summary>
        private int mSend = 0;
        /// <summary>
        /// Drives loop sending. It is started with send1_Click as the tick handler and stopped by
        /// closePort, stopLoopSend and unticking the loop box.
        /// </summary>
        private MyTimer mTimer;
        private FileManage mFileManage;
        /// <summary>
        /// UI-thread context captured in Frame_Load. Worker threads use its Send, which blocks the
        /// caller until the delegate has run on the UI thread.
        /// </summary>
        private SynchronizationContext mContext;
        private ModuleManage moduleManage;
        private StorageManage storageManage;

        /// <summary>
        /// Set by send1_Click when the typed text is an AT inquiry, or by setAtInquire, and cleared
        /// by the next text-mode receive.
        /// </summary>
        private bool isAtInquire = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txGet;
        private System.Windows.Forms.TextBox txSend1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox portname;
        private System.Windows.Forms.ComboBox bandrate;
        private System.Windows.Forms.ComboBox datalen;
        private System.Windows.Forms.ComboBox crclen;
        private System.Windows.Forms.ComboBox stoplen;
        private System.Windows.Forms.Button open;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.IO.Ports.SerialPort serialPort;
        private System.Windows.Forms.Button ClearReceivedBt;
        private System.Windows.Forms.Button send1;
        private System.Windows.Forms.Button clear;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox isCheckRts;
        private System.Windows.Forms.Label receptionNumber;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label sendNumber;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkHexShowBox;
        private System.Windows.Forms.CheckBox loopSendDataCheck;
        private System.Windows.Forms.TextBox loopSendTime;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button openFile;
        private System.Windows.Forms.Button sendFile;
        private System.Windows.Forms.CheckBox checkHexSend;
        private System.Windows.Forms.Label showFileName;
        private System.Windows.Forms.ProgressBar fileProgressBar;
        private System.Windows.Forms.FlowLayoutPanel fileNameBack;
        private System.Windows.Forms.PictureBox icomConnect;
        private System.Windows.Forms.CheckBox checkNewLine;
        private MyComboBox myComboBox1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;

        /// <summary>
        /// InitializeComponent creates every control and the SerialPort and wires their events.
        /// Settings, helpers and mContext are not ready until Frame_Load runs.
        /// </summary>
        public Frame()
        {
            InitializeComponent();
        }


        //窗体初始化
        private void Frame_Load(Object sender, EventArgs e)
        {
            // The port list is filled first so portname.Text holds the first found port before the
            // auto-open check further down.
            search_serial();
            // The stored settings must be read before any of the getters below are used.
            storageManage = new StorageManage();
            storageManage.read();
            // A stored value missing from the list gives IndexOf -1, which leaves the box with no
            // selection.
            bandrate.SelectedIndex = bandrate.Items.IndexOf(storageManage.getBaudRate());
            datalen.SelectedIndex = datalen.Items.IndexOf(storageManage.getDatLen());
            stoplen.SelectedIndex = stoplen.Items.IndexOf(storageManage.getStopLen());
            crclen.SelectedIndex = crclen.Items.IndexOf(storageManage.getCrcLen());
            isCheckRts.Checked = storageManage.isCheckRtsState();
            // Setting these boxes fires their CheckedChanged handlers. The hex display toggle
            // converts txGet, which is still empty at this point.
            checkHexShowBox.Checked = storageManage.isHexShowState();
            checkHexSend.Checked = storageManage.isHexSendState();
            checkNewLine.Checked = storageManage.isNewLineState();
            // The send text is restored after checkHexSend is set. Setting that box fires
            // onClickScaleListener, which converts whatever text is present, so restoring
            // afterwards keeps the stored text as it was saved.
            txSend1.Text = storageManage.getSendData();
            // NewLine and the GB2312 encoding govern how string writes become bytes.
            serialPort.NewLine = "\r\n";
            // openPort later sets RtsEnable again from the checkbox, so this value holds only
            // until the port is opened.
            serialPort.RtsEnable = true;
            serialPort.Encoding = Encoding.GetEncoding("GB2312");
            mTimer = new MyTimer();
            mFileManage = new FileManage();
            // ModuleManage receives the shared port and the baud and RTS controls, so it works on
            // the same SerialPort this form opens and closes.
            moduleManage = new ModuleManage(this,serialPort,bandrate,isCheckRts);
            // With this callback set, FileManage reports file-send progress through update.
            mFileManage.setUpdateUICallback(this);
            // The UI context must be captured here, on the UI thread, before the openPort thread
            // below uses it.
            mContext = SynchronizationContext.Current;
            fileNameBack.Visible = false;
            // This call needs storageManage already read and moduleManage created. Setting the
            // module index raises SelectedIndexChanged, which calls moduleManage.showView.
            MyComboBox1_Load(null, null);
            // An empty name is the placeholder search_serial adds when no port exists, so
            // auto-open happens only when a real port was found.
            if (!portname.Text.Equals(""))
            {
                // The worker thread calls openPort, which hops back to the UI thread through
                // mContext. That context was captured above, so Load can return while the port
                // opens.
                Thread thread = new Thread(new ParameterizedThreadStart(openPort));
                thread.Start(this);
            }
        
            // Settings are saved when the form closes.
            FormClosing += Frame_FormClosing;
            // The instance is not kept, so only what its constructor does matters here.
            new ModuleDrive();
        }

        /* 串口号的链接 */
        public void search_serial()
        {
            // GetPortNames returns only the port names Windows currently reports, which may be
            // none.
            String[] ss = SerialPort.GetPortNames();
            Console.WriteLine($"获取到端口数量: {ss.Length}");
            // The current choice is saved before Items.Clear wipes the selection.
            String selected = portname.Text;
            portname.Items.Clear();
            // Sorting compares strings, so COM10 sorts before COM2 because '1' precedes '2'.
            Array.Sort(ss);
            portname.Items.AddRange(ss);
            if (portname.Items.Count == 0)
            {
                // The empty placeholder keeps the list non-empty so index 0 is always valid. An
                // empty portname.Text then means "no port" elsewhere.
                portname.Items.Add("");
            }
            // The chosen port stays chosen while it is still listed, so an open port is not moved.
            portname.SelectedIndex = Math.Max(portname.Items.IndexOf(selected), 0);
        }

        /* 接收数据，显示在文本框中 */
        private void serialPort_receive(Object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived is raised on a worker thread, so the read and every control update are
            // marshalled onto the UI thread with Invoke.
            this.Invoke(new System.Action(() =>
            {
                // Holds the chunk as display text: hex pairs or decoded characters, depending on
                // checkHexShowBox.
                String atResult;
                byte[] receiveDataBytes = null;
                Console.WriteLine("接收到信息...");
                try
                {
                    // BytesToRead is sampled once, so only bytes already buffered are read now.
                    // Later bytes raise another DataReceived.
                    receiveDataBytes = new byte[serialPort.BytesToRead];
                    serialPort.Read(receiveDataBytes, 0, receiveDataBytes.Length);
                }catch(Exception err)
                {
                    Console.WriteLine($"捕捉到一个错误: {err.Message}");
                }
                
                if (checkHexShowBox.Checked == true)
                {
                    // Hex mode shows the raw bytes as hex text and ignores isAtInquire, so the
                    // flag is left set for a later text-mode chunk.
                    atResult = Utility.byteToHexStr(receiveDataBytes);
                }
                else
                {
                    // isAtInquire applies only to the first text-mode chunk after an AT inquiry;
                    // it is reset here so later chunks are decoded normally.
                    atResult = Utility.getBytesToStringTrim(receiveDataBytes, isAtInquire);
                    Console.WriteLine($"data is {atResult}");
                    isAtInquire = false;
                }
                // When notification returns false, the chunk is neither shown nor counted.
                if (moduleManage.notification(atResult))
                {
                    // The counter uses raw bytes received. String length is used only when the
                    // read failed before the array was created.
                    int length = receiveDataBytes != null ? receiveDataBytes.Length : Utility.getStringLength(atResult);
                    // Example: a 12-byte chunk shown as hex counts 12, not the length of its hex
                    // text.
                    mReception += length;
                    receptionNumber.Text = mReception + "";
                    txGet.AppendText(atResult);
                }
            }));
        }


        /* 发送数据，将发送区的数据送到串口 */
        private void send1_Click(Object sender, EventArgs e)
        {
            // Starting empty keeps the AT checks below valid in hex mode, where no text payload is
            // built.
            String payloadDataString = "";
            
            if (serialPort.IsOpen)
            {
                // With more than 500 bytes still queued for output, the click is dropped silently.
                // Timer-driven loop sends take the same path, so ticks are skipped rather than
                // piling up.
                if (serialPort.BytesToWrite > 500)
                {
                    return;
                }
                Console.WriteLine("发送数据...");
                byte[] sendBytes = null;
                if (checkHexSend.Checked == false)
                {
                    payloadDataString = txSend1.Text; //字符串的格式
                    
                }
                else
                {
                    // In hex mode the bytes are parsed now, on the UI thread. The worker thread
                    // writes only what was parsed here.
                    sendBytes = Utility.getHexBytes(txSend1.Text);
                }
                // In hex mode payloadDataString stays empty, so this prefix check only applies to
                // text sends.
                if (payloadDataString.IndexOf("AT+UART=1382400") == 0 || payloadDataString.IndexOf("AT+BAUDC") == 0)
                {
                    MessageBox.Show("不支持设置波特率1382400", "提示");
                    return;
                }
                // The inquiry flag is computed before the newline is appended, so it sees the text
                // as typed.
                isAtInquire = Utility.isAtInquire(payloadDataString);  
                // In hex mode the write below uses sendBytes, so a newline added here is not
                // written to the port.
                if (checkNewLine.Checked)
                {
                    payloadDataString += "\r\n";
                }
                try
                {
                    // The write runs on its own thread so a slow or blocked port does not freeze
                    // the form. The label is updated back through mContext.
                    new Thread(() =>
                    {
                        try
                        {
                            Console.WriteLine($"发送的缓冲区数据: {serialPort.BytesToWrite}");


                            if (checkHexSend.Checked == false) // 发送区的数据发到串口，分支1（普通码）
                            {
                                // A string write is encoded with the port's GB2312 encoding set in
                                // Frame_Load.
                                serialPort.Write(payloadDataString);
                            }
                            else if (sendBytes != null)// 发送区的数据发到串口，分支2（16进制码）
                            {
                                serialPort.Write(sendBytes, 0, sendBytes.Length);
                            }
                        }
                        catch (Exception er)
                        {
                            Console.WriteLine(er.Message);
                            mContext.Send(new SendOrPostCallback((ss) => MessageBox.Show($"发送失败，错误原因: {er.Message}", "提示")), null);
                            return;
                        }

                        //显示发送讯息的长度
                        Interlocked.Add(ref mSend, Utility.getSendDataLength(payloadDataString, sendBytes, checkHexSend.Checked));

                         // Send blocks this worker until the label shows the new total.
                         mContext.Send(new SendOrPostCallback((ss) =>
                        {
                            sendNumber.Text = mSend.ToString();
                        }), null);
                    }).Start();
                }
                catch (Exception er)
                {
                    MessageBox.Show($"发送失败，错误原因: {er.Message}", "提示");
                }
            }
            else
            {
                MessageBox.Show("串口未打开", "提示");
            }
        }


        /* 对串口插拔的处理 */
        protected override void DefWndProc(ref Message m)
        {
            // Device arrival only rescans when no port was listed. Removal and other device events
            // rescan and reset the UI, but only while the port is closed.
            if (m.Msg == WM_DEVICE_CHANGE)
            {
                // For this message the wParam carries the event code, so it selects the case.
                switch ((int)m.WParam)
                {
                    case DBT_DEVICEARRIVAL:
                        Console.WriteLine("设备插入...");
                        if (portname.Text == null || portname.Text.Equals(""))
                        {
                            // Rescanning only when nothing was listed keeps an existing selection
                            // from being reset by unrelated arrivals.
                            search_serial();
                        }
                        break;
                    case DBT_DEVICE_REMOVE_COMPLETE:
                        Console.WriteLine("设备拔出");
                        // While the port is open, the handler returns early and the message is not
                        // passed on to base.DefWndProc.
                        if (serialPort.IsOpen) return;
                        // closePort resets the icon, button text and loop sending even though the
                        // port is already closed.
                        closePort();
                        search_serial();
                        break;
                    default:
                        if (serialPort.IsOpen) return;
                        closePort();
                        search_serial();
                        break;
                }
            }
            base.DefWndProc(ref m);
        }

        //打开串口
        private void openPort(Object o)
        {
            // openPort runs on a worker thread, so settings are read from the controls on the UI
            // thread first.
            bool isPortFound = true;
            // Send runs the settings block on the UI thread and waits for it, so isPortFound is
            // final when the next check reads it.
            mContext.Send(new SendOrPostCallback((ss) =>
            {
                if (portname.Text == null || portname.Text.Equals(""))
                {
                    MessageBox.Show("没找到串口", "提示");
                    isPortFound = false;
                    return;
                }
                Console.WriteLine("准备打开串口..");
                String stop_len = stoplen.Text;
                // Enum.Parse takes "1" and "2" as StopBits numeric values. "1.5" cannot parse, so
                // it is sent as One: choosing 1.5 opens the port with 1 stop bit.
                if (stop_len.Equals("1.5"))
                {
                    stop_len = "1";
                }
                serialPort.PortName = portname.Text;
                // Settings are applied from the controls' current text, so a choice made while the
                // port was closed takes effect at this open.
                serialPort.BaudRate = Int32.Parse(bandrate.Text);
                serialPort.DataBits = Int32.Parse(datalen.Text);
                serialPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), stop_len);
                // Utility.getCrc must return a Parity name or number, or Parse throws.
                serialPort.Parity = (Parity)Enum.Parse(typeof(Parity), Utility.getCrc(crclen.Text));
                Console.WriteLine("打开串口...");
                serialPort.RtsEnable = isCheckRts.Checked;
            }), null);
            if (!isPortFound) return;

            try
            {
                // Open runs on this worker thread, so a slow open does not block the form.
                serialPort.Open();
                // The connected icon and button text change only after Open succeeds.
                mContext.Send(new SendOrPostCallback((ss) =>
                {
                    icomConnect.Image = Resources.green;
                    Console.WriteLine("打开串口成功...");
                    open.Text = "关闭串口";
                }), null);
            }
            catch 
            {
                // Any failure in Open lands here, and the icon and button keep their closed state.
                MessageBox.Show("串口打开错误", "提示");
            }
        }

        //关闭串口
        public void closePort()
        {
            try
            {
                // The UI shows the closed state first, so it looks closed even if Close throws.
                icomConnect.Image = Resources.gray;
                open.Text = "打开串口";
                // Loop sending is stopped before closing so the timer does not keep firing sends
                // at a closed port.
                if(loopSendDataCheck.Checked && mTimer != null)
                {
                    loopSendTime.Enabled = true;
                    loopSendDataCheck.Checked = false;
                    mTimer.stop();
                }
                serialPort.Close();
            }
            catch
            {
                MessageBox.Show("串口关闭错误", "提示");
            }
        }

        /* 清除发送区的数据 */
        private void clear_Click(Object sender, EventArgs e)
        {
            txSend1.Text = "";
        }
        
        //设置是否用户是否关闭RTS键
        private void isCheckRts_CheckedChanged(Object sender, EventArgs e)
        {
           // Changing RtsEnable on an open port applies right away, so the user can toggle the
           // line without reopening.
           serialPort.RtsEnable = isCheckRts.Checked;
        }
        //切换更改端口属性
        private void bandrate_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // These handlers apply settings straight to the SerialPort, so they take effect
            // immediately when it is open and at the next open otherwise.
            serialPort.BaudRate = Int32.Parse(bandrate.Text);
        }
        /// <summary>
        /// Int32.Parse works here because the list holds only the digits 8, 7, 6 and 5.
        /// </summary>
        private void datalen_SelectedIndexChanged(Object sender, EventArgs e)
        {
            serialPort.DataBits = Int32.Parse(datalen.Text);
        }
        /// <summary>
        /// Uses the same 1.5-to-1 mapping as openPort, so both paths give the port the same
        /// StopBits.
        /// </summary>
        private void stoplen_SelectedIndexChanged(Object sender, EventArgs e)
        {
            String stop_len = stoplen.Text;
            if (stop_len.Equals("1.5"))
            {
                stop_len = "1";
            }
            serialPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), stop_len);
        }
        /// <summary>
        /// Utility.getCrc turns the parity text shown in the list into a value Enum.Parse accepts.
        /// </summary>
        private void crclen_SelectedIndexChanged(Object sender, EventArgs e)
        {
            serialPort.Parity = (Parity)Enum.Parse(typeof(Parity), Utility.getCrc(crclen.Text));
        }

        // 切换串口
        private void portname_SelectedIndexChanged(Object sender, EventArgs e)
        {
            //检查用户是否打开
            if (!serialPort.IsOpen) 
                return;
            // A port that is not open needs no switch, and openPort picks up the new name at the
            // next open.
            try
            {
                Console.WriteLine("切换端口: " + portname.Text);
                // Close, rename, open: PortName cannot be changed while the port is open.
                serialPort.Close();
                serialPort.PortName = portname.Text;
                serialPort.Open();
            }catch
            {
                // After a failed switch, closePort puts the UI and loop sending back into the
                // closed state.
                MessageBox.Show("串口切换失败", "失败");
                try
                {
                    closePort();
                }catch
                {
                    MessageBox.Show("串口关闭错误", "提示");
                }
            }

        }
        /// <summary>
        /// Each click on the port box rescans, so newly attached ports appear without restarting.
        /// </summary>
        private void onPortNameClickListener(Object sender, EventArgs e)
        {
            Console.WriteLine("点击搜索串口..");
            search_serial();
        }

        // 切换16进制发送时转换发送区的内容
        private void onClickScaleListener(Object sender, EventArgs e)
        {
            // Toggling hex send converts the existing send text both ways, so its contents match
            // the new mode.
            if (!checkHexSend.Checked)
            {
                // Unticking converts the hex text in the box back to characters before the mode
                // changes.
                Console.WriteLine("选择普通字符发送...");
                txSend1.Text = Utility.getHexToString(txSend1.Text);
                return;
            }
            Console.WriteLine("选择16进制发送...");
            // Ticking converts the typed characters to hex text, so the box then holds what
            // send1_Click will parse as bytes.
            String atResult = Utility.getHexString(txSend1.Text);
            Console.WriteLine("转换完成：" + atResult);
            txSend1.Text = atResult;
        }

        /*输入框输入检测*/
        private void sendBoxListener(Object sender, KeyPressEventArgs e)
        {
            // The key filter applies only in hex mode. Backspace, space and hex digits pass;
            // anything else is swallowed.
            if (checkHexSend.Checked == false ) return;

            // Example in hex mode: '3' passes, 'g' is swallowed, and 'c' becomes 'C'.
            if (e.KeyChar == '\b' || e.KeyChar == ' ') return;
            if (e.KeyChar >= '0' && e.KeyChar <= '9') return;
            if (e.KeyChar >= 'A' && e.KeyChar <= 'F') return;
            // Uppercasing here keeps the send box in one case, the form getHexBytes receives.
            if (e.KeyChar >= 'a' && e.KeyChar <= 'f')
            {
                // Lowercase hex letters are shifted to uppercase: 'a' (97) minus 32 gives 'A'
                // (65).
                e.KeyChar = (Char)(e.KeyChar - 32);
                return;
            }
            e.Handled = true;
        }

        /*循环周期检测*/
        private void loopSendTimeListener(Object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace can be typed into the period box.
            if ((e.KeyChar < '0' && e.KeyChar != '\b') || e.KeyChar > '9')
            {
                // Example: '.' sorts below '0' and is not backspace, so it is swallowed, and 'x'
                // sorts above '9', so it is swallowed too.
                e.Handled = true;
                return;
            }
        }

        // 选择16进制使用的转换，从hex转字符串
        private void onHexShowCheckListener(Object sender,EventArgs e)
        {
            // Switching display mode converts the text already received, not just new data.
            if (checkHexShowBox.Checked)
            {
                Console.WriteLine("接收到数据: " + txGet.Text);
                // Converting the whole box means earlier text is shown in hex too, not only new
                // chunks.
                txGet.Text = Utility.getHexString(txGet.Text);
            }
            else//16进制转字符串
            {
                // Returning to text mode decodes the hex already shown, so the whole box reads as
                // characters again.
                txGet.Text = Utility.getHexToString(txGet.Text);
            }
            
        }

        /*循环发送间隔修改*/
        public void stopLoopSend()
        {
            // This acts only while loop sending is active, so it is harmless to call otherwise.
            if (loopSendDataCheck.Checked)
            {
                // This restores the same controls that loopSendDataCheck_CheckedChanged disabled
                // when the loop started.
                send1.Enabled = true;
                sendFile.Enabled = true;
                loopSendTime.Enabled = true;
                mTimer.stop();
                // Unticking raises loopSendDataCheck_CheckedChanged, which calls mTimer.stop again
                // when the port is open.
                loopSendDataCheck.Checked = false;
            }
        }

        /// <summary>
        /// The flag is consumed by the next text-mode receive.
        /// </summary>
        public void setAtInquire()
        {
            // serialPort_receive uses the flag on its next text-mode chunk and then clears it.
            isAtInquire = true;
        }
        private void loopSendDataCheck_CheckedChanged(Object sender, EventArgs e)
        {
            // Loop sending needs an open port; the box is unticked again otherwise.
            if (!serialPort.IsOpen)
            {
                // Setting Checked to false raises this handler again. The port is still closed, so
                // it only re-applies false and returns.
                loopSendDataCheck.Checked = false;
                return;
            }
            if(loopSendDataCheck.Checked == true)
            {
                // Controls are disabled before the period is checked. An invalid period unticks
                // the box, and the re-entered handler enables them again.
                send1.Enabled = false;
                sendFile.Enabled = false;
                loopSendTime.Enabled = false;
                int time;
                // An empty or zero period starts no loop: unticking enables the controls again.
                if (!Int32.TryParse(loopSendTime.Text, out time) || time < 1)
                {
                    loopSendDataCheck.Checked = false;
                    return;
                }
                // Each tick calls send1_Click, so every tick goes through the same checks as a
                // manual click.
                mTimer.start(time,new EventHandler(send1_Click));
            }
            else
            {
                send1.Enabled = true;
                sendFile.Enabled = true;
                loopSendTime.Enabled = true;
                mTimer.stop();
            }

        }
        private void openFile_Click(Object sender, EventArgs e)
        {
            // The file name panel is shown after the dialog with whatever name mFileManage now
            // reports.
            mFileManage.openFile();
            fileNameBack.Visible = true;
            showFileName.Text = mFileManage.getFileName();
        }
        private void sendFile_Click(Object sender, EventArgs e)
        {
            // The button caption is the state: "发送文件" starts a send, "停止发送" stops it.
            if (sendFile.Text.Equals("发送文件"))
            {
                if(!serialPort.IsOpen){
                    MessageBox.Show("请先打开串口", "提示");
                    return;
                }
                // A true result means the send started. Hiding the name panel uncovers the
                // progress bar that sits beneath it.
                if (mFileManage.sendFile(serialPort))
                {
                    fileNameBack.Visible = false;
                    sendFile.Text = "停止发送";
                }
            }else if (sendFile.Text.Equals("停止发送"))
            {
                // The caption is not changed here. update sets it back when FileManage reports a
                // percent of -1.
                mFileManage.stopSend();
            }
        }

        // 更新文件发送进度
        public void update(int number,double sentPercent)
        {
            // Marshalled through mContext so the file manager can report from any thread.
            mContext.Send(new SendOrPostCallback((ss) =>
            {
                // A percent of -1 signals the file send has ended and restores the idle UI.
                if(sentPercent == -1)
                {
                    fileProgressBar.Value = 0;
                    fileNameBack.Visible = true;
                    sendFile.Text = "发送文件";
                }
                else
                {
                    // number is the count of bytes in this report, added to the shared send total.
                    Interlocked.Add(ref mSend, number);
                    sendNumber.Text = mSend.ToString();
                    // The progress bar Maximum is 10000, so sentPercent is expected in 0..10000;
                    // half sent is 5000.
                    fileProgressBar.Value = (int)sentPercent;   //控制进度条;
                }
            }), null);
        }
  

        private void setPort(Object sender ,EventArgs e)
        {
            // The Open button toggles: it closes an open port, or starts the worker thread used
            // for auto-open.
            if (serialPort.IsOpen)
            {
                closePort();
            }
            else
            {
                Thread thread = new Thread(new ParameterizedThreadStart(openPort));
                thread.Start(this);
            }
        }
        private void clearReceived(Object sender,EventArgs e)
        {
            // Clearing the receive area also zeroes both counters, so the R and S totals start
            // fresh together.
            txGet.Text = "";
            mReception = 0;
            mSend = 0;
            receptionNumber.Text = mReception+"";
            sendNumber.Text = mSend+"";
        }

        private void MyComboBox1_SelectedIndexChanged(Object sender, EventArgs e)
        {
            Console.WriteLine("选中: " + myComboBox1.SelectedIndex);
            // The selected index is passed to moduleManage.showView, so the module view follows
            // the selection.
            moduleManage.showView(myComboBox1.SelectedIndex);
        }
        private void MyComboBox1_Load(Object sender, EventArgs e)
        {
            // The order of these ten items fixes the index that is saved on close and restored in
            // Frame_Load.
            myComboBox1.Items.Add(new MyItem("HC-04", Resources.HC_04S));
            myComboBox1.Items.Add(new MyItem("HC-09", Resources.HC_09));
            myComboBox1.Items.Add(new MyItem("HC-25", Resources.HC_25));
            myComboBox1.Items.Add(new MyItem("HC-02", Resources.HC_02));
            myComboBox1.Items.Add(new MyItem("HC-05", Resources.HC_05));
            myComboBox1.Items.Add(new MyItem("HC-06", Resources.HC_06));
            myComboBox1.Items.Add(new MyItem("HC-07", Resources.HC_07));
            myComboBox1.Items.Add(new MyItem("HC-08", Resources.HC_08));
            myComboBox1.Items.Add(new MyItem("HC-42", Resources.HC_42));
            myComboBox1.Items.Add(new MyItem("HC-12", Resources.HC_12));
            // The box is owner-drawn with fixed 60-pixel items, so this handler paints each item
            // with its image.
            myComboBox1.DrawItem += myComboBox1.ComboBox1_DrawItem;
            // The stored module index must fall within the ten items added above.
            myComboBox1.SelectedIndex = storageManage.getSwitchModule();
        }

        private void startWeb(Object sender, EventArgs e)
        {
            // Process.Start hands the web address to the shell, which opens the default browser.
            System.Diagnostics.Process.Start("http://www.vendor.example/home");
        }

        private void Frame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Values are saved as display text because Frame_Load looks them up again with
            // Items.IndexOf.
            storageManage.setHwParam(bandrate.Text, datalen.Text, stoplen.Text, crclen.Text);
            storageManage.setSwitch(isCheckRts.Checked,checkHexShowBox.Checked,checkHexSend.Checked,checkNewLine.Checked);
            storageManage.setSoftwareData(txSend1.Text, myComboBox1.SelectedIndex);
            // Nothing is stored until writer runs, and it runs only when the form closes.
            storageManage.writer();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the SerialPort and myComboBox1, so they are disposed with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out every control and wires each event handler used above. It also sets
        /// the default send text AT, a default loop period of 500, a progress maximum of 10000, and
        /// drop-down lists that accept only their listed items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Frame));
            this.txGet = new System.Windows.Forms.TextBox();
            this.txSend1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.portname = new System.Windows.Forms.ComboBox();
            this.bandrate = new System.Windows.Forms.ComboBox();
            this.datalen = new System.Windows.Forms.ComboBox();
            this.crclen = new System.Windows.Forms.ComboBox();
            this.stoplen = new System.Windows.Forms.ComboBox();
            this.open = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.send1 = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.clear = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.icomConnect = new System.Windows.Forms.PictureBox();
            this.ClearReceivedBt = new System.Windows.Forms.Button();
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkNewLine = new System.Windows.Forms.CheckBox();
            this.checkHexSend = new System.Windows.Forms.CheckBox();
            this.checkHexShowBox = new System.Windows.Forms.CheckBox();
            this.isCheckRts = new System.Windows.Forms.CheckBox();
            this.sendNumber = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.receptionNumber = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.loopSendDataCheck = new System.Windows.Forms.CheckBox();
            this.loopSendTime = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.openFile = new System.Windows.Forms.Button();
            this.sendFile = new System.Windows.Forms.Button();
            this.showFileName = new System.Windows.Forms.Label();
            this.fileProgressBar = new System.Windows.Forms.ProgressBar();
            this.fileNameBack = new System.Windows.Forms.FlowLayoutPanel();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.myComboBox1 = new MyComboBox(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icomConnect)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.fileNameBack.SuspendLayout();
            this.SuspendLayout();
            // 
            // txGet
            // 
            this.txGet.AllowDrop = true;
            this.txGet.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txGet.BackColor = System.Drawing.Color.White;
            this.txGet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txGet.Font = new System.Drawing.Font("宋体", 9.5F);
            this.txGet.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txGet.Location = new System.Drawing.Point(6, 16);
            this.txGet.Multiline = true;
            this.txGet.Name = "txGet";
            this.txGet.ReadOnly = true;
            this.txGet.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txGet.Size = new System.Drawing.Size(498, 301);
            this.txGet.TabIndex = 0;
            // 
            // txSend1
            // 
            this.txSend1.AllowDrop = true;
            this.txSend1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txSend1.BackColor = System.Drawing.Color.White;
            this.txSend1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txSend1.Font = new System.Drawing.Font("宋体", 9.5F);
            this.txSend1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txSend1.Location = new System.Drawing.Point(6, 17);
            this.txSend1.Multiline = true;
            this.txSend1.Name = "txSend1";
            this.txSend1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txSend1.Size = new System.Drawing.Size(498, 100);
            this.txSend1.TabIndex = 1;
            this.txSend1.Text = "AT";
            this.txSend1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.sendBoxListener);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label1.Location = new System.Drawing.Point(2, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "串口  :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label2.Location = new System.Drawing.Point(2, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "波特率:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label3.Location = new System.Drawing.Point(-1, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "数据位:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label4.Location = new System.Drawing.Point(-3, 114);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "停止位:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label5.Location = new System.Drawing.Point(-1, 141);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "校验位:";
            // 
            // portname
            // 
            this.portname.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.portname.Font = new System.Drawing.Font("楷体", 9.5F);
            this.portname.FormattingEnabled = true;
            this.portname.Location = new System.Drawing.Point(59, 30);
            this.portname.Name = "portname";
            this.portname.Size = new System.Drawing.Size(79, 21);
            this.portname.TabIndex = 9;
            this.portname.SelectedIndexChanged += new System.EventHandler(this.portname_SelectedIndexChanged);
            this.portname.Click += new System.EventHandler(this.onPortNameClickListener);
            // 
            // bandrate
            // 
            this.bandrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.bandrate.Font = new System.Drawing.Font("楷体", 9.5F);
            this.bandrate.FormattingEnabled = true;
            this.bandrate.Items.AddRange(new object[] {
            "1200",
            "2400",
            "4800",
            "9600",
            "14400",
            "19200",
            "38400",
            "43000",
            "57600",
            "76800",
            "115200",
            "128000",
            "230400",
            "256000",
            "460800",
            "921600"});
            this.bandrate.Location = new System.Drawing.Point(59, 57);
            this.bandrate.Name = "bandrate";
            this.bandrate.Size = new System.Drawing.Size(79, 21);
            this.bandrate.TabIndex = 10;
            this.bandrate.SelectedIndexChanged += new System.EventHandler(this.bandrate_SelectedIndexChanged);
            // 
            // datalen
            // 
            this.datalen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.datalen.Font = new System.Drawing.Font("楷体", 9.5F);
            this.datalen.FormattingEnabled = true;
            this.datalen.Items.AddRange(new object[] {
            "8",
            "7",
            "6",
            "5"});
            this.datalen.Location = new System.Drawing.Point(59, 84);
            this.datalen.Name = "datalen";
            this.datalen.Size = new System.Drawing.Size(79, 21);
            this.datalen.TabIndex = 11;
            this.datalen.SelectedIndexChanged += new System.EventHandler(this.datalen_SelectedIndexChanged);
            // 
            // crclen
            // 
            this.crclen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.crclen.Font = new System.Drawing.Font("楷体", 9.5F);
            this.crclen.FormattingEnabled = true;
            this.crclen.Items.AddRange(new object[] {
            "无校验",
            "奇校验",
            "偶校验"});
            this.crclen.Location = new System.Drawing.Point(59, 138);
            this.crclen.Name = "crclen";
            this.crclen.Size = new System.Drawing.Size(79, 21);
            this.crclen.TabIndex = 12;
            this.crclen.SelectedIndexChanged += new System.EventHandler(this.crclen_SelectedIndexChanged);
            // 
            // stoplen
            // 
            this.stoplen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stoplen.Font = new System.Drawing.Font("楷体", 9.5F);
            this.stoplen.FormattingEnabled = true;
            this.stoplen.Items.AddRange(new object[] {
            "1",
            "1.5",
            "2"});
            this.stoplen.Location = new System.Drawing.Point(59, 111);
            this.stoplen.Name = "stoplen";
            this.stoplen.Size = new System.Drawing.Size(79, 21);
            this.stoplen.TabIndex = 13;
            this.stoplen.SelectedIndexChanged += new System.EventHandler(this.stoplen_SelectedIndexChanged);
            // 
            // open
            // 
            this.open.Font = new System.Drawing.Font("楷体", 9.5F);
            this.open.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.open.Location = new System.Drawing.Point(19, 165);
            this.open.Name = "open";
            this.open.Size = new System.Drawing.Size(96, 30);
            this.open.TabIndex = 15;
            this.open.Text = "打开串口";
            this.open.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.open.UseVisualStyleBackColor = true;
            this.open.Click += new System.EventHandler(this.setPort);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.txSend1);
            this.groupBox1.Font = new System.Drawing.Font("楷体", 9.5F);
            this.groupBox1.Location = new System.Drawing.Point(160, 341);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(510, 123);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "发送区";
            // 
            // send1
            // 
            this.send1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.send1.Font = new System.Drawing.Font("楷体", 11F);
            this.send1.Location = new System.Drawing.Point(6, 393);
            this.send1.Name = "send1";
            this.send1.Size = new System.Drawing.Size(148, 38);
            this.send1.TabIndex = 31;
            this.send1.Text = "发送信息";
            this.send1.UseVisualStyleBackColor = true;
            this.send1.Click += new System.EventHandler(this.send1_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.groupBox2.Controls.Add(this.txGet);
            this.groupBox2.Font = new System.Drawing.Font("楷体", 9.5F);
            this.groupBox2.Location = new System.Drawing.Point(160, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(510, 329);
            this.groupBox2.TabIndex = 32;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "接收区";
            // 
            // clear
            // 
            this.clear.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.clear.Font = new System.Drawing.Font("楷体", 9F);
            this.clear.Location = new System.Drawing.Point(78, 201);
            this.clear.Name = "clear";
            this.clear.Size = new System.Drawing.Size(60, 30);
            this.clear.TabIndex = 19;
            this.clear.Text = "清空发送";
            this.clear.UseVisualStyleBackColor = true;
            this.clear.Click += new System.EventHandler(this.clear_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.icomConnect);
            this.groupBox3.Controls.Add(this.ClearReceivedBt);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.clear);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.open);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.stoplen);
            this.groupBox3.Controls.Add(this.portname);
            this.groupBox3.Controls.Add(this.crclen);
            this.groupBox3.Controls.Add(this.bandrate);
            this.groupBox3.Controls.Add(this.datalen);
            this.groupBox3.Font = new System.Drawing.Font("楷体", 9.5F);
            this.groupBox3.Location = new System.Drawing.Point(6, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(148, 237);
            this.groupBox3.TabIndex = 33;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "串口设置";
            // 
            // icomConnect
            // 
            this.icomConnect.Image = global::APP1.Properties.Resources.gray;
            this.icomConnect.Location = new System.Drawing.Point(24, 172);
            this.icomConnect.Name = "icomConnect";
            this.icomConnect.Size = new System.Drawing.Size(16, 16);
            this.icomConnect.TabIndex = 1;
            this.icomConnect.TabStop = false;
            // 
            // ClearReceivedBt
            // 
            this.ClearReceivedBt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ClearReceivedBt.Font = new System.Drawing.Font("楷体", 9F);
            this.ClearReceivedBt.ForeColor = System.Drawing.Color.Black;
            this.ClearReceivedBt.Location = new System.Drawing.Point(7, 201);
            this.ClearReceivedBt.Name = "ClearReceivedBt";
            this.ClearReceivedBt.Size = new System.Drawing.Size(60, 30);
            this.ClearReceivedBt.TabIndex = 16;
            this.ClearReceivedBt.Text = "清除接收";
            this.ClearReceivedBt.UseVisualStyleBackColor = true;
            this.ClearReceivedBt.Click += new System.EventHandler(this.clearReceived);
            // 
            // serialPort
            // 
            this.serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort_receive);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.checkNewLine);
            this.groupBox4.Controls.Add(this.checkHexSend);
            this.groupBox4.Controls.Add(this.checkHexShowBox);
            this.groupBox4.Controls.Add(this.isCheckRts);
            this.groupBox4.Font = new System.Drawing.Font("楷体", 9.5F);
            this.groupBox4.Location = new System.Drawing.Point(6, 249);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(148, 112);
            this.groupBox4.TabIndex = 34;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "参数设置";
            // 
            // checkNewLine
            // 
            this.checkNewLine.AutoSize = true;
            this.checkNewLine.Location = new System.Drawing.Point(5, 94);
            this.checkNewLine.Name = "checkNewLine";
            this.checkNewLine.Size = new System.Drawing.Size(82, 17);
            this.checkNewLine.TabIndex = 35;
            this.checkNewLine.Text = "发送新行";
            this.checkNewLine.UseVisualStyleBackColor = true;
            // 
            // checkHexSend
            // 
            this.checkHexSend.AutoSize = true;
            this.checkHexSend.Font = new System.Drawing.Font("楷体", 9.5F);
            this.checkHexSend.Location = new System.Drawing.Point(5, 71);
            this.checkHexSend.Name = "checkHexSend";
            this.checkHexSend.Size = new System.Drawing.Size(96, 17);
            this.checkHexSend.TabIndex = 34;
            this.checkHexSend.Text = "16进制发送";
            this.checkHexSend.UseVisualStyleBackColor = true;
            this.checkHexSend.CheckedChanged += new System.EventHandler(this.onClickScaleListener);
            // 
            // checkHexShowBox
            // 
            this.checkHexShowBox.AutoSize = true;
            this.checkHexShowBox.Font = new System.Drawing.Font("楷体", 9.5F);
            this.checkHexShowBox.Location = new System.Drawing.Point(6, 48);
            this.checkHexShowBox.Name = "checkHexShowBox";
            this.checkHexShowBox.Size = new System.Drawing.Size(96, 17);
            this.checkHexShowBox.TabIndex = 33;
            this.checkHexShowBox.Text = "16进制显示";
            this.checkHexShowBox.UseVisualStyleBackColor = true;
            this.checkHexShowBox.CheckedChanged += new System.EventHandler(this.onHexShowCheckListener);
            // 
            // isCheckRts
            // 
            this.isCheckRts.AutoSize = true;
            this.isCheckRts.Font = new System.Drawing.Font("楷体", 9.5F);
            this.isCheckRts.Location = new System.Drawing.Point(6, 25);
            this.isCheckRts.Name = "isCheckRts";
            this.isCheckRts.Size = new System.Drawing.Size(54, 17);
            this.isCheckRts.TabIndex = 29;
            this.isCheckRts.Text = "红键";
            this.isCheckRts.UseVisualStyleBackColor = true;
            this.isCheckRts.CheckedChanged += new System.EventHandler(this.isCheckRts_CheckedChanged);
            // 
            // sendNumber
            // 
            this.sendNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sendNumber.AutoSize = true;
            this.sendNumber.Font = new System.Drawing.Font("楷体", 9.5F);
            this.sendNumber.Location = new System.Drawing.Point(778, 473);
            this.sendNumber.Name = "sendNumber";
            this.sendNumber.Size = new System.Drawing.Size(14, 13);
            this.sendNumber.TabIndex = 1;
            this.sendNumber.Text = "0";
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label7.Location = new System.Drawing.Point(761, 473);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(21, 13);
            this.label7.TabIndex = 2;
            this.label7.Text = "S:";
            // 
            // receptionNumber
            // 
            this.receptionNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.receptionNumber.AutoSize = true;
            this.receptionNumber.Font = new System.Drawing.Font("楷体", 9.5F);
            this.receptionNumber.Location = new System.Drawing.Point(693, 473);
            this.receptionNumber.Name = "receptionNumber";
            this.receptionNumber.Size = new System.Drawing.Size(14, 13);
            this.receptionNumber.TabIndex = 1;
            this.receptionNumber.Text = "0";
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label6.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label6.Location = new System.Drawing.Point(676, 472);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(21, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "R:";
            // 
            // loopSendDataCheck
            // 
            this.loopSendDataCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.loopSendDataCheck.AutoSize = true;
            this.loopSendDataCheck.Font = new System.Drawing.Font("楷体", 9.5F);
            this.loopSendDataCheck.Location = new System.Drawing.Point(99, 472);
            this.loopSendDataCheck.Name = "loopSendDataCheck";
            this.loopSendDataCheck.Size = new System.Drawing.Size(82, 17);
            this.loopSendDataCheck.TabIndex = 36;
            this.loopSendDataCheck.Text = "循环发送";
            this.loopSendDataCheck.UseVisualStyleBackColor = true;
            this.loopSendDataCheck.CheckedChanged += new System.EventHandler(this.loopSendDataCheck_CheckedChanged);
            // 
            // loopSendTime
            // 
            this.loopSendTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.loopSendTime.Font = new System.Drawing.Font("楷体", 9.5F);
            this.loopSendTime.Location = new System.Drawing.Point(47, 469);
            this.loopSendTime.Name = "loopSendTime";
            this.loopSendTime.Size = new System.Drawing.Size(46, 22);
            this.loopSendTime.TabIndex = 37;
            this.loopSendTime.Text = "500";
            this.loopSendTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.loopSendTimeListener);
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label8.Location = new System.Drawing.Point(5, 472);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(42, 13);
            this.label8.TabIndex = 38;
            this.label8.Text = "周期:";
            // 
            // openFile
            // 
            this.openFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.openFile.Font = new System.Drawing.Font("楷体", 9.8F);
            this.openFile.Location = new System.Drawing.Point(512, 468);
            this.openFile.Name = "openFile";
            this.openFile.Size = new System.Drawing.Size(77, 23);
            this.openFile.TabIndex = 39;
            this.openFile.Text = "选择文件";
            this.openFile.UseVisualStyleBackColor = true;
            this.openFile.Click += new System.EventHandler(this.openFile_Click);
            // 
            // sendFile
            // 
            this.sendFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sendFile.Font = new System.Drawing.Font("楷体", 9.8F);
            this.sendFile.Location = new System.Drawing.Point(595, 467);
            this.sendFile.Name = "sendFile";
            this.sendFile.Size = new System.Drawing.Size(75, 23);
            this.sendFile.TabIndex = 40;
            this.sendFile.Text = "发送文件";
            this.sendFile.UseVisualStyleBackColor = true;
            this.sendFile.Click += new System.EventHandler(this.sendFile_Click);
            // 
            // showFileName
            // 
            this.showFileName.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.showFileName.AutoSize = true;
            this.showFileName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.showFileName.Font = new System.Drawing.Font("楷体", 9.5F);
            this.showFileName.Location = new System.Drawing.Point(3, 0);
            this.showFileName.Name = "showFileName";
            this.showFileName.Size = new System.Drawing.Size(84, 13);
            this.showFileName.TabIndex = 43;
            this.showFileName.Text = "label999999";
            // 
            // fileProgressBar
            // 
            this.fileProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileProgressBar.Location = new System.Drawing.Point(192, 469);
            this.fileProgressBar.Margin = new System.Windows.Forms.Padding(0);
            this.fileProgressBar.Maximum = 10000;
            this.fileProgressBar.Name = "fileProgressBar";
            this.fileProgressBar.Size = new System.Drawing.Size(305, 20);
            this.fileProgressBar.TabIndex = 44;
            // 
            // fileNameBack
            // 
            this.fileNameBack.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileNameBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.fileNameBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.fileNameBack.Controls.Add(this.showFileName);
            this.fileNameBack.Location = new System.Drawing.Point(195, 472);
            this.fileNameBack.Margin = new System.Windows.Forms.Padding(0);
            this.fileNameBack.Name = "fileNameBack";
            this.fileNameBack.Size = new System.Drawing.Size(300, 14);
            this.fileNameBack.TabIndex = 45;
            this.fileNameBack.WrapContents = false;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label9.AutoSize = true;
            this.label9.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label9.ForeColor = System.Drawing.Color.Blue;
            this.label9.Location = new System.Drawing.Point(761, 449);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(103, 15);
            this.label9.TabIndex = 46;
            this.label9.Text = "www.vendor.example";
            this.label9.Click += new System.EventHandler(this.startWeb);
            // 
            // label10
            // 
            this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(676, 449);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(79, 15);
            this.label10.TabIndex = 47;
            this.label10.Text = "厂商官网:";
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("楷体", 9.5F);
            this.label11.Location = new System.Drawing.Point(846, 473);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(35, 13);
            this.label11.TabIndex = 48;
            this.label11.Text = "V1.4";
            // 
            // myComboBox1
            // 
            this.myComboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myComboBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.myComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.myComboBox1.ItemHeight = 60;
            this.myComboBox1.Location = new System.Drawing.Point(676, 380);
            this.myComboBox1.Name = "myComboBox1";
            this.myComboBox1.Size = new System.Drawing.Size(205, 66);
            this.myComboBox1.TabIndex = 0;
            this.myComboBox1.SelectedIndexChanged += new System.EventHandler(this.MyComboBox1_SelectedIndexChanged);
            // 
            // Frame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.ClientSize = new System.Drawing.Size(887, 495);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.send1);
            this.Controls.Add(this.myComboBox1);
            this.Controls.Add(this.fileNameBack);
            this.Controls.Add(this.fileProgressBar);
            this.Controls.Add(this.sendNumber);
            this.Controls.Add(this.sendFile);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.openFile);
            this.Controls.Add(this.receptionNumber);
            this.Controls.Add(this.loopSendTime);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.loopSendDataCheck);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("楷体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ForeColor = System.Drawing.Color.Black;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "Frame";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Text = "HC-T串口助手";
            this.Load += new System.EventHandler(this.Frame_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icomConnect)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.fileNameBack.ResumeLayout(false);
            this.fileNameBack.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
