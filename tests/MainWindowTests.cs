using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace APP1.Tests
{
    /// <summary>
    /// The main window's jobs, each through the window's own controls.
    /// </summary>
    [TestFixture]
    class MainWindowTests : FormTest
    {
        /// <summary>
        /// GBK stores each Chinese character in two bytes, which the receive tests send raw.
        /// GetEncoding needs the GBK code page available in the runtime.
        /// </summary>
        private static readonly Encoding gbk = Encoding.GetEncoding("GBK");

        private Color IconColour()
        {
            // Samples the pixel at (8,8). The tests expect (0,192,0) while the port is open and
            // (128,128,128) while it is closed.
            return Ui.Call(() => ((Bitmap)Get<PictureBox>("icomConnect").Image).GetPixel(8, 8));
        }

        private string Panel()
        {
            // Reads two non-public fields in turn and returns the runtime type name, such as
            // Module04, to tell which panel is shown.
            return Ui.Call(() => Ui.Field(Ui.Field(form, "moduleManage"), "mChildView").GetType().Name);
        }

        private bool KeyRefused(string box, char key, out char typed)
        {
            // The same args object is read back after OnKeyPress. Handled tells whether the box
            // refused the key, and KeyChar shows any replacement, such as 'a' turned into 'A'
            // under hex send.
            KeyPressEventArgs args = new KeyPressEventArgs(key);
            Ui.Do(() => Ui.Raise(Get<Control>(box), "OnKeyPress", args));
            typed = args.KeyChar;
            return args.Handled;
        }

        [Test]
        public void StartFillsPortsOpensFirstPortAndShowsStoredPanelWithDefaults()
        {
            // The window picks the first listed port and opens it at start, so the icon is already
            // green.
            Assert.AreEqual("/dev/ttyACM0", Text("portname"));
            Assert.IsTrue(Port.IsOpen);
            Assert.AreEqual(Color.FromArgb(0, 192, 0), IconColour());
            Assert.AreEqual(new[] { "9600", "8", "1", "无校验", "AT" },
                new[] { Text("bandrate"), Text("datalen"), Text("stoplen"), Text("crclen"), Text("txSend1") });
            // Picker index 0 goes with the Module04 panel; all ten indexes are checked in the
            // picker test below.
            Assert.AreEqual(0, Ui.Call(() => Get<ComboBox>("myComboBox1").SelectedIndex));
            Assert.AreEqual("Module04", Panel());
            Control panel = Get<Control>("groupVessel");
            // The exact left edge is pinned at 673 and, separately, the panel must not overlap
            // groupBox2.
            Assert.AreEqual(673, Ui.Call(() => panel.Left));
            Assert.IsTrue(Ui.Call(() => panel.Left >= Get<Control>("groupBox2").Right), "the panel sits beside the receive box");
        }

        [Test]
        public void PortSettingsApplyAtOnceAndChoosingAnotherPortMovesTheOpenPort()
        {
            // Each choice applies to the open port at once. Here stop bits 1.5 leave StopBits.One,
            // and the two parity texts map to Odd and, below, Even.
            Choose("bandrate", "19200");
            Choose("datalen", "7");
            Choose("stoplen", "1.5");
            Choose("crclen", "奇校验");
            Assert.AreEqual(new object[] { 19200, 7, StopBits.One, Parity.Odd },
                new object[] { Port.BaudRate, Port.DataBits, Port.StopBits, Port.Parity });
            Choose("stoplen", "2");
            Choose("crclen", "偶校验");
            Assert.AreEqual(StopBits.Two, Port.StopBits);
            Assert.AreEqual(Parity.Even, Port.Parity);
            // Moving the port to a silent peer must leave it open.
            using (Peer peer = new Peer(command => null))
            {
                UsePeer(peer);
                Assert.IsTrue(Port.IsOpen);
            }
            // A name with no device behind it shows the switch-failure box. After the box the port
            // is closed, so the button shows its open caption again.
            Ui.Do(() => Get<ComboBox>("portname").Items.Add("/dev/ttyNONE"));
            Assert.AreEqual("串口切换失败", Ui.Message(() => Choose("portname", "/dev/ttyNONE")));
            Assert.IsTrue(WaitForText("open", "打开串口"), "the port is closed after the box");
        }

        [Test]
        public void OpenAndCloseButtonTurnsTheIconAndRefusesWithoutAPort()
        {
            // The button toggles: the first click closes the start-up port and the second reopens
            // it. The caption and the icon colour follow the state.
            Click("open");
            Assert.IsFalse(Port.IsOpen);
            Assert.AreEqual("打开串口", Text("open"));
            Assert.AreEqual(Color.FromArgb(128, 128, 128), IconColour());
            Click("open");
            Assert.IsTrue(WaitForText("open", "关闭串口"));
            Assert.IsTrue(Port.IsOpen);
            Assert.AreEqual(Color.FromArgb(0, 192, 0), IconColour());

            // With the port closed, a name with no device gives the open-error box. An empty name
            // gives the no-port box and nothing more: the one-second Ui.Message expects no further
            // box.
            Click("open");
            Ui.Do(() => { ComboBox ports = Get<ComboBox>("portname"); ports.Items.Add("/dev/ttyNONE"); ports.SelectedItem = "/dev/ttyNONE"; });
            Assert.AreEqual("串口打开错误", ClickForMessage("open"));
            Ui.Do(() => { ComboBox ports = Get<ComboBox>("portname"); ports.Items.Clear(); ports.Items.Add(""); ports.SelectedIndex = 0; });
            Assert.AreEqual("没找到串口", ClickForMessage("open"));
            Assert.IsNull(Ui.Message(() => { }, 1000), "no open is tried without a port");
            Assert.AreEqual("打开串口", Text("open"));
        }

        [Test]
        public void ClickingThePortBoxRefreshesTheList()
        {
            // An emptied list must be filled again by clicking the box.
            Ui.Do(() => Get<ComboBox>("portname").Items.Clear());
            Ui.Do(() => Ui.Raise(Get<Control>("portname"), "OnClick", EventArgs.Empty));
            Assert.AreEqual("/dev/ttyACM0", Text("portname"));
            // Once the port is moved to the second module, a rescan must keep that open port
            // selected rather than fall back to /dev/ttyACM0.
            Process module = StartModule();
            try
            {
                Ui.Do(() => Ui.Raise(Get<Control>("portname"), "OnClick", EventArgs.Empty));
                Choose("portname", "/dev/ttyACM1");
                Ui.Do(() => Ui.Raise(Get<Control>("portname"), "OnClick", EventArgs.Empty));
                Assert.AreEqual("/dev/ttyACM1", Text("portname"), "the open port stays chosen");
                Assert.AreEqual("/dev/ttyACM1", Port.PortName);
            }
            finally
            {
                Stop(module);
            }
        }

        [Test]
        public void SendShowsReplyAndCountsBytes()
        {
            // With the line-end box ticked, sending AT counts 4 bytes out, and the OK\r\n reply
            // counts 4 bytes in.
            Check("checkNewLine", true);
            Click("send1");
            Assert.IsTrue(WaitForText("txGet", "OK"));
            Assert.AreEqual("OK\r\n", Text("txGet"));
            Assert.IsTrue(Ui.WaitFor(() => Get<Label>("sendNumber").Text == "4"));
            Assert.AreEqual("4", Text("receptionNumber"));
        }

        [Test]
        public void SendIsRefusedWhenClosedAndFor1382400()
        {
            // Both AT+UART=1382400 and AT+BAUDC are refused with the same message. With the port
            // closed, sending is refused too; sendNumber staying 0 shows that nothing went out.
            SetText("txSend1", "AT+UART=1382400");
            Assert.AreEqual("不支持设置波特率1382400", ClickForMessage("send1"));
            SetText("txSend1", "AT+BAUDC");
            Assert.AreEqual("不支持设置波特率1382400", ClickForMessage("send1"));
            Click("open");
            Assert.AreEqual("串口未打开", ClickForMessage("send1"));
            Assert.AreEqual("0", Text("sendNumber"));
        }

        [Test]
        public void AnInquiryMakesTheNextReplyDecodeAsUtf8AndLaterOnesAsGbk()
        {
            // The peer answers only AT+NAME. Raw GBK bytes sent next must still show as 中文 after
            // the reply, and the zero byte between the two characters does not appear in the
            // expected text.
            using (Peer peer = new Peer(command => command == "AT+NAME" ? "名字" : null))
            {
                UsePeer(peer);
                SetText("txSend1", "AT+NAME");
                Click("send1");
                Assert.IsTrue(WaitForText("txGet", "名字"));
                peer.Send(gbk.GetBytes("中\0文"));
                Assert.IsTrue(WaitForText("txGet", "名字中文"));
            }
        }

        [Test]
        public void HexSendConvertsTheTextFiltersKeysAndSendsTheBytes()
        {
            // Without hex send any key passes. Ticking it rewrites AT as 41 54; then non-hex
            // letters are refused, a lowercase hex digit is passed on as uppercase, and a space
            // passes as a separator.
            char typed;
            Assert.IsFalse(KeyRefused("txSend1", 'g', out typed));
            Check("checkHexSend", true);
            Assert.AreEqual("41 54", Text("txSend1"));
            Assert.IsTrue(KeyRefused("txSend1", 'g', out typed));
            Assert.IsFalse(KeyRefused("txSend1", 'a', out typed));
            Assert.AreEqual('A', typed);
            Assert.IsFalse(KeyRefused("txSend1", ' ', out typed));
            using (Peer peer = new Peer(command => null))
            {
                UsePeer(peer);
                // The hex text goes out as four raw bytes, which the peer reads as AT\r\n, and the
                // counter shows 4.
                SetText("txSend1", "41 54 0D 0A");
                Click("send1");
                Assert.IsTrue(Ui.WaitFor(() => peer.Text == "AT\r\n"));
                Assert.IsTrue(Ui.WaitFor(() => Get<Label>("sendNumber").Text == "4"));
            }
            // Unticking converts the hex text back to characters.
            SetText("txSend1", "41 54");
            Check("checkHexSend", false);
            Assert.AreEqual("AT", Text("txSend1"));
        }

        [Test]
        public void HexDisplayConvertsWhatIsShownAndShowsNewBytesAsHex()
        {
            using (Peer peer = new Peer(command => null))
            {
                UsePeer(peer);
                // The expected hex is built with Encoding.Default, so the display turns the shown
                // text back into bytes with the system default encoding.
                peer.Send(gbk.GetBytes("中文"));
                Assert.IsTrue(WaitForText("txGet", "中文"));
                Check("checkHexShowBox", true);
                Assert.AreEqual(string.Join(" ", Encoding.Default.GetBytes("中文").Select(b => b.ToString("X2"))), Text("txGet"));
                Check("checkHexShowBox", false);
                Assert.AreEqual("中文", Text("txGet"));
                Check("checkHexShowBox", true);
                // With hex display on, new bytes are appended as hex, the zero byte included. The
                // receive counter reaches 6: four GBK bytes earlier plus these two.
                peer.Send(new byte[] { 0x4F, 0x00 });
                Assert.IsTrue(WaitForText("txGet", " 4F 00"));
                Assert.AreEqual("6", Text("receptionNumber"));
            }
        }

        [Test]
        public void ClearButtonsEmptyTheBoxesAndTheCounters()
        {
            // Clearing received empties the receive box and resets both counters. The clear button
            // empties only the send box.
            Click("send1");
            Assert.IsTrue(WaitForText("txGet", "OK"));
            Click("ClearReceivedBt");
            Assert.AreEqual(new[] { "", "0", "0" }, new[] { Text("txGet"), Text("receptionNumber"), Text("sendNumber") });
            Click("clear");
            Assert.AreEqual("", Text("txSend1"));
        }

        [Test]
        public void LoopSendRepeatsUntilUntickedOrThePortCloses()
        {
            char typed;
            // The period box takes digits only. With the period empty, ticking the loop box
            // bounces back unticked and the buttons stay enabled. With 100 ms, both send buttons
            // are disabled while the byte counter climbs to at least 6, and unticking enables them
            // again.
            Assert.IsTrue(KeyRefused("loopSendTime", 'x', out typed));
            Assert.IsFalse(KeyRefused("loopSendTime", '5', out typed));
            SetText("loopSendTime", "");
            Check("loopSendDataCheck", true);
            Assert.IsFalse(Ui.Call(() => Get<CheckBox>("loopSendDataCheck").Checked), "refused without a period");
            Assert.IsTrue(Ui.Call(() => Get<Button>("send1").Enabled && Get<Button>("sendFile").Enabled));
            SetText("loopSendTime", "100");
            Check("loopSendDataCheck", true);
            Assert.IsFalse(Ui.Call(() => Get<Button>("send1").Enabled || Get<Button>("sendFile").Enabled));
            Assert.IsTrue(Ui.WaitFor(() => int.Parse(Get<Label>("sendNumber").Text) >= 6));
            Check("loopSendDataCheck", false);
            Assert.IsTrue(Ui.Call(() => Get<Button>("send1").Enabled && Get<Button>("sendFile").Enabled));

            // Closing the port during a loop send unticks the box, and ticking it again while the
            // port is closed is refused.
            Check("loopSendDataCheck", true);
            Click("open");
            Assert.IsFalse(Ui.Call(() => Get<CheckBox>("loopSendDataCheck").Checked));
            Check("loopSendDataCheck", true);
            Assert.IsFalse(Ui.Call(() => Get<CheckBox>("loopSendDataCheck").Checked), "refused while the port is closed");
        }

        [Test]
        public void FileSendSendsTheChosenFileInChunksAndCanBeStopped()
        {
            // With no file chosen, the send is refused with a message.
            Assert.AreEqual("请先选择文件", ClickForMessage("sendFile"));
            string path = Path.GetTempFileName();
            try
            {
                // The 3000 bytes cycle through a to z, so a lost or reordered chunk shows in the
                // byte comparison below.
                byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)('a' + i % 26)).ToArray();
                File.WriteAllBytes(path, data);
                using (Peer peer = new Peer(command => null))
                {
                    UsePeer(peer);
                    // The chosen path must appear in showFileName before sending.
                    Ui.ChooseFile(() => Get<Button>("openFile").PerformClick(), path);
                    Assert.IsTrue(WaitForText("showFileName", path));
                    // While sending, the button shows its stop caption and returns to the send
                    // caption at the end. The counter then reads exactly 3000, and the peer holds
                    // the same bytes.
                    Click("sendFile");
                    Assert.AreEqual("停止发送", Text("sendFile"));
                    Assert.IsTrue(Ui.WaitFor(() => Get<Button>("sendFile").Text == "发送文件"));
                    Assert.AreEqual("3000", Text("sendNumber"));
                    Assert.IsTrue(Ui.WaitFor(() => peer.Received.Length == data.Length));
                    CollectionAssert.AreEqual(data, peer.Received);

                    // A second click stops the 1 << 20 = 1048576-byte file early, so the counter
                    // stays below 3000 + 1048576, the total if every byte had gone out.
                    File.WriteAllBytes(path, new byte[1 << 20]);
                    Ui.ChooseFile(() => Get<Button>("openFile").PerformClick(), path);
                    Click("sendFile");
                    Click("sendFile");
                    Assert.IsTrue(Ui.WaitFor(() => Get<Button>("sendFile").Text == "发送文件"));
                    Assert.Less(int.Parse(Text("sendNumber")), 3000 + (1 << 20));

                    // Closing the port mid-send must end the send and release the file; opening it
                    // with FileShare.None succeeds only once no other handle is left.
                    Click("sendFile");
                    Click("open");
                    Assert.IsTrue(Ui.WaitFor(() => Get<Button>("sendFile").Text == "发送文件"), "a failed write ends the send");
                    Assert.IsTrue(Ui.WaitFor(() =>
                    {
                        try { File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close(); return true; }
                        catch (IOException) { return false; }
                    }), "and closes the file");
                }
                // The port was closed by the click above, so the file send is refused.
                Assert.AreEqual("请先打开串口", ClickForMessage("sendFile"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Test]
        public void RtsBoxSetsTheLine()
        {
            // The RTS box sets the port's RtsEnable at once, both on and off.
            Check("isCheckRts", true);
            Assert.IsTrue(Port.RtsEnable);
            Check("isCheckRts", false);
            Assert.IsFalse(Port.RtsEnable);
        }

        [Test]
        public void SettingsAreSavedOnCloseAndComeBack()
        {
            // Closing the form saves the settings and StartWindow builds a fresh window from them.
            // Picker item 4 comes back as the Module05 panel, the two-line send text returns
            // whole, and hex send stays off.
            Choose("bandrate", "19200");
            Choose("crclen", "偶校验");
            Check("checkNewLine", true);
            Check("checkHexShowBox", true);
            SetText("txSend1", "AT+NAME\r\nAT");
            Choose("myComboBox1", Ui.Call(() => Get<ComboBox>("myComboBox1").Items[4]));
            Check("isCheckRts", true);
            Ui.Do(() => form.Close());
            form = StartWindow();
            Assert.AreEqual(new[] { "19200", "偶校验", "AT+NAME\r\nAT" }, new[] { Text("bandrate"), Text("crclen"), Text("txSend1") });
            Assert.IsTrue(Ui.Call(() => Get<CheckBox>("checkNewLine").Checked && Get<CheckBox>("checkHexShowBox").Checked
                && Get<CheckBox>("isCheckRts").Checked && !Get<CheckBox>("checkHexSend").Checked));
            Assert.AreEqual("Module05", Panel());
        }

        [Test]
        public void ThePickerShowsEachModulesPanelInPlaceOfTheLast()
        {
            // Panel type names in picker order, 0 to 9. The loop runs backwards so each choice
            // replaces a different panel, and exactly one groupVessel must exist after each. RTS
            // is ticked each time, and only Module05 (index 4) keeps it; every other panel clears
            // both the box and the line.
            string[] panels = { "Module04", "Module09", "Module25", "Module02", "Module05", "Module06", "Module07", "Module08", "Module42", "Module12" };
            for (int i = panels.Length - 1; i >= 0; i--)
            {
                Check("isCheckRts", true);
                Ui.Do(() => Get<ComboBox>("myComboBox1").SelectedIndex = i);
                Assert.AreEqual(panels[i], Panel());
                Assert.AreEqual(1, Ui.Call(() => form.Controls.Find("groupVessel", false).Length));
                Assert.AreEqual(i == 4, Ui.Call(() => Get<CheckBox>("isCheckRts").Checked), panels[i]);
                Assert.AreEqual(i == 4, Port.RtsEnable, panels[i]);
            }
            // Row 3 is drawn into a 205×60 bitmap with a black text colour and a blue back colour.
            // Pixel (30,30) falls on the picture scaled to the 60-pixel height, and (200,55) on
            // the blue background.
            Bitmap row = new Bitmap(205, 60);
            Ui.Do(() =>
            {
                using (Graphics graphics = Graphics.FromImage(row))
                {
                    ComboBox picker = Get<ComboBox>("myComboBox1");
                    Ui.Raise(picker, "OnDrawItem", new DrawItemEventArgs(graphics, picker.Font, new Rectangle(0, 0, 205, 60), 3,
                        DrawItemState.None, Color.Black, Color.Blue));
                }
            });
            Assert.AreEqual(Color.FromArgb(255, 255, 255), row.GetPixel(30, 30), "the module's picture at the left");
            Assert.AreEqual(Color.FromArgb(0, 0, 255), row.GetPixel(200, 55), "the row's background");
        }

        [Test]
        public void DeviceChangeRescansOnlyWhileThePortIsClosed()
        {
            // The 500 ms sleep outlasts the launcher's 200 ms port-name poll. Plugging a module in
            // and out while a port is open must change neither the port nor the list.
            ComboBox ports = Ui.Call(() => Get<ComboBox>("portname"));
            string[] listed = Ui.Call(() => ports.Items.Cast<string>().ToArray());
            Stop(StartModule());
            Thread.Sleep(500);
            Assert.IsTrue(Port.IsOpen, "a removal leaves the open port open");
            CollectionAssert.AreEqual(listed, Ui.Call(() => ports.Items.Cast<string>().ToArray()));
            // With the port closed and the list empty, an arrival rescans and a removal rescans
            // again. The list then falls back to /dev/ttyACM0 with the port still closed.
            Click("open");
            Ui.Do(() => ports.Items.Clear());
            Process module = StartModule();
            Assert.IsTrue(Ui.WaitFor(() => ports.Items.Contains("/dev/ttyACM1")), "an arrival with no port listed rescans");
            Choose("portname", "/dev/ttyACM1");
            Stop(module);
            Assert.IsTrue(Ui.WaitFor(() => !ports.Items.Contains("/dev/ttyACM1")), "a removal rescans");
            Assert.AreEqual("/dev/ttyACM0", Text("portname"));
            Assert.AreEqual("打开串口", Text("open"));
        }

        /// <summary>
        /// A second module stand-in, plugged in at /dev/ttyACM1.
        /// </summary>
        private static Process StartModule()
        {
            // The script path climbs three folders from the test output folder. The argument is
            // the device path the script is to create, and the wait ends once that path exists.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/module.py");
            Process module = Process.Start(new ProcessStartInfo("python3", script + " /dev/ttyACM1") { UseShellExecute = false });
            Assert.IsTrue(Ui.WaitFor(() => File.Exists("/dev/ttyACM1")), "the second module appears");
            return module;
        }

        private static void Stop(Process module)
        {
            // The kill command sends SIGTERM by default, and the second wait returns once the
            // script has ended.
            Process.Start(new ProcessStartInfo("kill", module.Id.ToString()) { UseShellExecute = false }).WaitForExit();
            module.WaitForExit();
        }
    }
}
