/*
 * Picks a file and streams it to a serial port on a background thread, reporting progress through
 * an UpdateUI callback. openFile records the chosen path and its size. sendFile starts threadRead,
 * which copies the file in 1024-byte chunks while isSendData stays true; stopSend clears that
 * flag, so the loop ends before its next read. setUpdateUICallback must be called before sendFile,
 * because the thread calls the callback after every chunk and once more with -1 when it finishes.
 */
using System;
using System.IO.Ports;
using APP1;
using System.Windows.Forms;
using System.Threading;
using System.IO;


namespace fileManage
{
    public class FileManage
    {
        private String fileData = null;
        private string fileName = null;

        private Thread readThread = null;

        /// <summary>
        /// Byte count of the chosen file, used as the divisor for the progress value.
        /// </summary>
        private double fileSize;

        private double fileSentNumber;

        private UpdateUI updateMainUI;
        private bool isSendData;



        #region  打开文件
        public void openFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();

            //设置多选不 
            ofd.Multiselect = true;

            //设置文本标题
            ofd.Title = "请选择文件";


            ofd.Filter = "所有文件(*.*)|*.*";


            //判断按下确定选择文件 
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                fileName = ofd.FileName;
                System.Console.WriteLine("select file name is " +fileName);
                try
                {
                    
                    FileInfo fi = new FileInfo(fileName);
                  
                   fileSize = Math.Ceiling(fi.Length / 1.0);

                    System.Console.WriteLine("文件的大小: " + fileSize.ToString());

                }
                catch (Exception e)
                {
                    System.Console.WriteLine("打开文件出错: " + e.Message);
                }
                
            }
        }
        #endregion

        #region 文件发送
        public bool sendFile(SerialPort serialPort)
        {
            if (fileName == null || fileName.Equals(""))
            {
                MessageBox.Show("请先选择文件", "提示");
                return false;
            }
            // The counter and flag are reset before the thread starts, since the thread reads
            // both.
            fileSentNumber = 0;
            isSendData = true;
            readThread = new Thread(threadRead);
                
            readThread.Start(serialPort);

            return true;
        }
        #endregion


        #region 设置显示
        public void setUpdateUICallback(UpdateUI updateUI)
        {
            this.updateMainUI = updateUI;
        }

        #endregion

        #region 获得数据

        public String getFileData()
        {
            return this.fileData;
        }

        public string getFileName()
        {
            return this.fileName;
        }

        #endregion

        #region 停止发送数据
        public void stopSend()
        {
            if (readThread == null)
            {
                return;
            }
            try
            {
                // Only the flag changes here; the thread finishes its current write and then
                // leaves the loop.
                isSendData = false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("停止线程异常: " + e.Message);
            }

        }

        #endregion


        #region 线程发送



        private void threadRead(object o)
        {
            SerialPort serialPort = (SerialPort)o;
            FileStream fs = null;

            try
            {
                // Read access only, shared with writers, so a read-only file or one another
                // program has open can still be sent.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);



                
                int count;

                byte[] bytes = new byte[1024 * 1];

                // isSendData is tested before each read; an empty file skips the loop and goes
                // straight to the completion call.
                while (isSendData && (count = fs.Read(bytes, 0, bytes.Length)) != 0)
                {
                    serialPort.Write(bytes, 0, count);
                    fileSentNumber += count;
                    // The second argument is progress in hundredths of a percent; for example,
                    // 2048 of 4096 bytes gives 0.5 * 10000 = 5000.
                    updateMainUI.update(count, ((fileSentNumber / fileSize) * 10000));
                }
                fs.Close();


                System.Console.WriteLine("文件的长度: " + fileSentNumber.ToString());

                Thread.Sleep(500);

                updateMainUI.update(0, -1);
            }
            catch (Exception ex)
            {
                // On any failure, including an open or write error, the file is closed and the -1
                // completion call ends the send; once the window is gone that call fails too.
                System.Console.WriteLine("Error: " + ex.Message);
                if (fs != null)
                {
                    fs.Close();
                }
                try
                {
                    updateMainUI.update(0, -1);
                }
                catch (Exception ue)
                {
                    System.Console.WriteLine("Error: " + ue.Message);
                }
            }

        }

        #endregion
    }
}
