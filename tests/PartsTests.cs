/*
 * Checks the helpers and components the main window builds on: the Utility text, hex, length,
 * parity, AT-query and port-list helpers, the timer, the file sender's progress reports, the
 * driver check and the label's painting. Anything that needs a form, dialog or message box runs on
 * the shared UI thread through Ui. The file sender writes to a Peer pseudo-terminal so the bytes
 * it sends can be counted. The driver test moves files under the drivers folder and puts the
 * upper-case driver file back in its finally block, because the window tests expect it there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using fileManage;
using NUnit.Framework;
using Selnotor.Component;
using threadManage;
using utility;

namespace APP1.Tests
{
    /// <summary>
    /// The parts the jobs rest on, each through its own rules and error paths.
    /// </summary>
    [TestFixture]
    class PartsTests
    {
        [Test]
        public void HexTextConversions()
        {
            // getHexString writes each character's code as a two-digit hex pair, with a space
            // between pairs: 'A' is 0x41 and 'B' is 0x42.
            Assert.AreEqual("41 42", Utility.getHexString("AB"));
            Assert.AreEqual("AB", Utility.getHexToString("41 42"));
            // Traced: 0x41 is kept, the 00 pair is skipped, 0x42 is kept, and the lone 4 is
            // ignored, giving "AB".
            Assert.AreEqual("AB", Utility.getHexToString("41 00 42 4"), "zero pairs and an odd last digit are dropped");
            // A pair with a non-hex digit is not skipped but fails the parse, so bad input
            // surfaces as a FormatException rather than an empty string.
            Assert.Throws<FormatException>(() => Utility.getHexToString("4G"));
            // getHexBytes accepts pairs with or without spaces between them: "FF00" splits into
            // 0xFF and 0x00, and the single trailing digit is dropped, leaving three bytes.
            CollectionAssert.AreEqual(new byte[] { 0x0A, 0xFF, 0x00 }, Utility.getHexBytes("0A FF00 1"));
            // byteToHexStr puts a space before every byte, including the first, so the result
            // starts with a space; null gives an empty string rather than an exception.
            Assert.AreEqual(" 4F 0A", Utility.byteToHexStr(new byte[] { 0x4F, 0x0A }));
            Assert.AreEqual("", Utility.byteToHexStr(null));
        }

        [Test]
        public void ReceivedBytesDecodeAsGbkOrUtf8WithoutZeroBytes()
        {
            byte[] gbk = Encoding.GetEncoding("GBK").GetBytes("中文");
            // false selects GBK here and true selects UTF-8; the zero bytes before and between the
            // two characters' byte pairs are removed before decoding, so no NUL characters appear
            // in the result.
            Assert.AreEqual("中文", Utility.getBytesToStringTrim(new byte[] { 0, gbk[0], gbk[1], 0, gbk[2], gbk[3] }, false));
            Assert.AreEqual("中文", Utility.getBytesToStringTrim(Encoding.UTF8.GetBytes("中\0文"), true));
        }

        [Test]
        public void SentLengthIsTheTextsBytesOrTheHexBytes()
        {
            // In text mode the length is the text's byte count in Encoding.Default, so a Chinese
            // character can count as more than one; the null array is not consulted.
            Assert.AreEqual(Encoding.Default.GetBytes("中A").Length, Utility.getSendDataLength("中A", null, false));
            Assert.AreEqual(Encoding.Default.GetBytes("中A").Length, Utility.getStringLength("中A"));
            // In hex mode the length comes from the byte array and the empty text is ignored:
            // three bytes give 3.
            Assert.AreEqual(3, Utility.getSendDataLength("", new byte[3], true));
        }

        [Test]
        public void ParityLabelsMapToParityNumbers()
        {
            // getCrc turns each parity label into a string that Enum.Parse accepts for Parity, so
            // its result can be parsed straight into a SerialPort setting.
            Assert.AreEqual(Parity.Odd, (Parity)Enum.Parse(typeof(Parity), Utility.getCrc("奇校验")));
            Assert.AreEqual(Parity.Even, (Parity)Enum.Parse(typeof(Parity), Utility.getCrc("偶校验")));
            Assert.AreEqual(Parity.None, (Parity)Enum.Parse(typeof(Parity), Utility.getCrc("无校验")));
        }

        [Test]
        public void OnlyTheListedQueriesAreInquiries()
        {
            // Leading spaces and a trailing CR LF are tolerated, so a line typed with its newline
            // still counts as a query.
            Assert.IsTrue(Utility.isAtInquire(" AT+RX\r\n"));
            Assert.IsTrue(Utility.isAtInquire("AT+NAME=?"));
            // "=?" asks for a value and counts, while "=x" sets one and does not; empty and null
            // input both give false rather than throwing.
            Assert.IsFalse(Utility.isAtInquire("AT+NAME=x"));
            Assert.IsFalse(Utility.isAtInquire(""));
            Assert.IsFalse(Utility.isAtInquire(null));
        }

        [Test]
        public void PortFilterDropsCom1AndCom2AndKeepsTheOrder()
        {
            // COM1 and COM2 are removed wherever they appear, and the rest keep their input order
            // rather than being sorted, so COM4 stays before COM3.
            CollectionAssert.AreEqual(new[] { "COM4", "COM3" }, Utility.filtrationCom(new[] { "COM1", "COM4", "COM2", "COM3" }));
            // Input made only of filtered names, or of nothing, gives an empty result.
            Assert.IsEmpty(Utility.filtrationCom(new[] { "COM2", "COM1" }));
            Assert.IsEmpty(Utility.filtrationCom(new string[0]));
        }

        [Test]
        public void TimerTicksOnTheUiThreadUntilStopped()
        {
            MyTimer timer = new MyTimer();
            // Stopping a timer that was never started must not throw.
            timer.stop();
            int ticks = 0;
            // The timer is started on the UI thread, whose message loop delivers its ticks, so the
            // handler increments ticks on that thread too.
            Ui.Do(() => timer.start(30, (sender, e) => ticks++));
            Assert.IsTrue(Ui.WaitFor(() => ticks >= 2));
            Ui.Do(() => timer.stop());
            // ticks is read on the UI thread, the same thread that writes it, so no lock is
            // needed.
            int stopped = Ui.Call(() => ticks);
            // 200 ms is more than six 30 ms intervals, so an unchanged count shows no tick arrived
            // after stop.
            System.Threading.Thread.Sleep(200);
            Assert.AreEqual(stopped, Ui.Call(() => ticks));
        }

        /// <summary>
        /// Records every progress callback as a (number, percent) pair in arrival order.
        /// </summary>
        private class Progress : UpdateUI
        {
            public readonly List<double[]> calls = new List<double[]>();

            public void update(int number, double sentPercent)
            {
                // The lock guards the list against updates from whatever thread the file sender
                // reports on.
                lock (calls)
                {
                    calls.Add(new double[] { number, sentPercent });
                }
            }
        }

        [Test]
        public void FileSendReportsEachChunkInHundredthsOfAPercentThenTheEnd()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[2560]);
            FileManage files = new FileManage();
            Progress progress = new Progress();
            files.setUpdateUICallback(progress);
            // A stop with nothing in progress comes first, and the later send must still run to
            // completion.
            files.stopSend();
            try
            {
                // The peer never replies; it only records what arrives, so the sent bytes can be
                // counted.
                using (Peer peer = new Peer(command => null))
                using (SerialPort port = new SerialPort(peer.Name))
                {
                    // openFile shows a file dialog that ChooseFile answers with the temp file's
                    // path; the wait below covers the name being stored.
                    Ui.ChooseFile(() => files.openFile(), path);
                    Assert.IsTrue(Ui.WaitFor(() => path.Equals(files.getFileName())));
                    port.Open();
                    // sendFile returns true here, and progress arrives through the callback
                    // afterwards, hence the wait for four calls.
                    Assert.IsTrue(files.sendFile(port));
                    Assert.IsTrue(Ui.WaitFor(() => progress.calls.Count == 4));
                    // 2560 bytes go out in chunks of at most 1024: 1024, 1024, then 512. The
                    // percent is in hundredths: 1024 of 2560 is 40%, reported as 4000; 2048 gives
                    // 8000; all 2560 give 10000.
                    Assert.AreEqual(new[] { 1024, 4000.0 }, progress.calls[0]);
                    Assert.AreEqual(new[] { 1024, 8000.0 }, progress.calls[1]);
                    Assert.AreEqual(new[] { 512, 10000.0 }, progress.calls[2]);
                    // The last call, 0 and -1, marks the end of the send rather than a chunk.
                    Assert.AreEqual(new[] { 0, -1.0 }, progress.calls[3]);
                    // All 2560 bytes must actually reach the peer, not just be reported.
                    Assert.IsTrue(Ui.WaitFor(() => peer.Received.Length == 2560));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Test]
        public void DriverCheckFindsACh34FileOrAsksToDownload()
        {
            const string driver = "C:/Windows/SysNative/drivers/CH341SER.SYS";
            // ModuleDrive is not public, so it is looked up by name in the assembly holding Frame
            // and built with the nonPublic flag; its constructor runs the check.
            Type moduleDrive = typeof(Frame).Assembly.GetType("APP1.ModuleDrive");
            Directory.CreateDirectory(Path.GetDirectoryName(driver));
            // An empty file is enough, as only the name is tested.
            File.WriteAllBytes(driver, new byte[0]);
            try
            {
                // Null means no message box showed within one second, so the driver was found.
                Assert.IsNull(Ui.Message(() => Activator.CreateInstance(moduleDrive, true), 1000));
                File.Move(driver, "C:/Windows/SysNative/drivers/ch341ser.sys");
                Assert.IsNull(Ui.Message(() => Activator.CreateInstance(moduleDrive, true), 1000), "the lower-case name counts");
                // xch341.sys contains ch341 but is not the driver's name, so the check must match
                // the whole name and the download prompt is expected.
                File.Move("C:/Windows/SysNative/drivers/ch341ser.sys", "C:/Windows/SysNative/drivers/xch341.sys");
                StringAssert.Contains("未安装CH340驱动", Ui.Message(() => Activator.CreateInstance(moduleDrive, true)));
                // Removing SysNative leaves System32 as the only place the driver can be found.
                Directory.Delete("C:/Windows/SysNative", true);
                Directory.CreateDirectory("C:/Windows/System32/drivers");
                File.WriteAllBytes("C:/Windows/System32/drivers/CH341SER.SYS", new byte[0]);
                bool made = false;
                // made is set only if the constructor returns without throwing, and Ui.Message
                // waits for the action to finish before returning.
                Assert.IsNull(Ui.Message(() => { Activator.CreateInstance(moduleDrive, true); made = true; }, 1000));
                Assert.IsTrue(made, "without SysNative, System32 is read");
            }
            finally
            {
                // Removes System32 and the renamed file and restores the upper-case SysNative
                // driver, whatever stage the test reached.
                if (Directory.Exists("C:/Windows/System32"))
                {
                    Directory.Delete("C:/Windows/System32", true);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(driver));
                File.Delete("C:/Windows/SysNative/drivers/xch341.sys");
                File.WriteAllBytes(driver, new byte[0]);
            }
        }

        [Test]
        public void LabelPaintsTheSliceOfItsBackgroundUnderItsText()
        {
            // The left half is red and the right half blue, so any pixel of the label's slice, x
            // 50 to 90, must be blue.
            Bitmap background = new Bitmap(100, 40);
            using (Graphics graphics = Graphics.FromImage(background))
            {
                graphics.Clear(Color.Red);
                graphics.FillRectangle(Brushes.Blue, 50, 0, 50, 40);
            }
            Bitmap painted = new Bitmap(40, 20);
            // once is the reference: the slice drawn, then the text drawn a single time with the
            // same font, brush and smoothing.
            Bitmap once = new Bitmap(40, 20);
            Ui.Do(() =>
            {
                LabelEx2 label = new LabelEx2();
                label.Location = new Point(50, 10);
                label.Size = new Size(40, 20);
                // The label gets the whole form-sized background and must cut out the part under
                // its own location.
                label.BackgroundImage = background;
                label.ForeColor = Color.Black;
                label.Text = "II";
                using (Graphics graphics = Graphics.FromImage(painted))
                {
                    // OnPaint is called directly with a graphics over the 40 by 20 bitmap, so the
                    // result does not depend on the control being shown.
                    Ui.Raise(label, "OnPaint", new PaintEventArgs(graphics, new Rectangle(0, 0, 40, 20)));
                }
                using (Graphics graphics = Graphics.FromImage(once))
                {
                    graphics.DrawImage(background, new Rectangle(0, 0, 40, 20), 50, 10, 40, 20, GraphicsUnit.Pixel);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.DrawString("II", label.Font, Brushes.Black, new RectangleF(0, 0, 40, 20));
                }
            });
            // Label pixel (38, 18) maps to background (88, 28), inside the blue half.
            Assert.AreEqual(Color.Blue.ToArgb(), painted.GetPixel(38, 18).ToArgb(), "the slice at the label's place");
            bool text = false;
            for (int x = 0; x < 20; x++)
            {
                for (int y = 0; y < 20; y++)
                {
                    // The background is pure blue with B at 255, so any pixel in the first 20
                    // columns with B under 128 must come from the black text.
                    text |= painted.GetPixel(x, y).B < 128;
                }
            }
            Assert.IsTrue(text, "the text over it");
            for (int x = 0; x < 40; x++)
            {
                for (int y = 0; y < 20; y++)
                {
                    // Anti-aliased text drawn twice leaves darker edges than text drawn once, so a
                    // pixel-exact match with the reference shows a single drawing.
                    Assert.AreEqual(once.GetPixel(x, y), painted.GetPixel(x, y), "the text is drawn once");
                }
            }
        }
    }
}
