/*
 * Selects each module panel by its picker index, clicks its buttons and reads the first line of
 * showOrder. Every click is followed by a fixed 250 ms pause. Length checks try one character over
 * the limit and then exactly the limit. The baud probe must land on 9600 within 12 s. LED colours
 * are sampled like the connection icon. The last four tests cover the probe with a silent or
 * early-answering peer and refusals while the port is closed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace APP1.Tests
{
    /// <summary>
    /// The module panels' jobs: each button's command in the status box, the baud probe against
    /// the stand-in module, and a confirmed baud set and the LED replies from a peer answering in
    /// the panel's own format.
    /// </summary>
    [TestFixture]
    class PanelTests : FormTest
    {
        /// <summary>
        /// Colours of the LED picture: blue for on and grey for off, as the peers' LED ON and LED
        /// OFF replies show; green is Module42's third state.
        /// </summary>
        private static readonly Color blue = Color.FromArgb(0, 0, 255);
        private static readonly Color grey = Color.FromArgb(160, 160, 160);
        private static readonly Color green = Color.FromArgb(0, 255, 0);

        private object ShowPanel(int index)
        {
            // Setting SelectedIndex swaps in the panel. The panel object itself is returned so
            // that tests can read its private fields.
            Ui.Do(() => Get<ComboBox>("myComboBox1").SelectedIndex = index);
            return Ui.Call(() => Ui.Field(Ui.Field(form, "moduleManage"), "mChildView"));
        }

        private string Status
        {
            get { return Text("showOrder"); }
        }

        /// <summary>
        /// Clicks as a user does, leaving the module the pause that ends a command and the time to
        /// answer before the next click.
        /// </summary>
        private void ClickAndWait(string button)
        {
            Click(button);
            // The pause gives the command time to finish and a reply time to arrive before the
            // status box is read.
            Thread.Sleep(250);
        }

        /// <summary>
        /// Clicks each button and sees its command on the first line of the status box.
        /// </summary>
        private void Sends(params string[] buttonsAndCommands)
        {
            // Arguments come in pairs: a button name, then its command. The box is emptied first,
            // so the text up to the first '\r' is this click's command, e.g. orderTest gives AT.
            for (int i = 0; i < buttonsAndCommands.Length; i += 2)
            {
                SetText("showOrder", "");
                ClickAndWait(buttonsAndCommands[i]);
                Assert.AreEqual(buttonsAndCommands[i + 1], Status.Split('\r')[0], buttonsAndCommands[i]);
            }
        }

        private void ProbeFinds9600()
        {
            Click("seekBaudRate");
            // Going by the tests below, the probe steps from 1200 up to 115200; 12 s is long
            // enough to reach 9600, and the port is left at the rate found.
            Assert.IsTrue(WaitForText("showOrder", "波特率是: 9600", 12000), Status);
            Assert.AreEqual(9600, Port.BaudRate);
        }

        private Color Led()
        {
            return Ui.Call(() => ((Bitmap)Get<PictureBox>("moduleLed").Image).GetPixel(8, 8));
        }

        private void LedAfter(string button, Color colour)
        {
            Click(button);
            Assert.IsTrue(Ui.WaitFor(() => Led() == colour), button);
        }

        /// <summary>
        /// A peer confirming the baud set in the panel's own format moves the port and the baud box.
        /// </summary>
        private void BaudSetMovesThePort(string command, string confirmation)
        {
            // The peer answers only the exact baud-set command, with the confirmation that panel
            // expects. The port reaches 19200 only after that reply, and the main window's baud
            // box follows.
            using (Peer peer = new Peer(received => received == command ? confirmation : null))
            {
                UsePeer(peer);
                Choose("baudRateSwitch", "19200");
                Click("setBaudRate");
                Assert.IsTrue(Ui.WaitFor(() => Port.BaudRate == 19200), command);
                Assert.AreEqual("19200", Text("bandrate"));
            }
        }

        /// <summary>
        /// Text one character past the limit is refused with the message and nothing is sent; text
        /// at the limit goes to the module.
        /// </summary>
        private void LengthIsChecked(string box, string button, int limit, string command, string message)
        {
            // With a limit of 16, seventeen 1s are refused with the message and the status stays
            // empty. Sixteen go out as the command followed by the digits, e.g.
            // AT+NAME=1111111111111111.
            SetText("showOrder", "");
            SetText(box, new string('1', limit + 1));
            Assert.AreEqual(message, ClickForMessage(button));
            Assert.AreEqual("", Status);
            SetText(box, new string('1', limit));
            ClickAndWait(button);
            Assert.AreEqual(command + new string('1', limit), Status.Split('\r')[0]);
        }

        [Test]
        public void Module04()
        {
            ShowPanel(0);
            Sends("orderTest", "AT", "versions", "AT+VERSION", "allDataReset", "AT+DEFAULT", "seekLed", "AT+LED=?",
                "setModuleSppMain", "AT+ROLE=M", "setModuleBleMain", "AT+ROLE=BM", "setModuleSlave", "AT+ROLE=S",
                "seekModuleState", "AT+ROLE=?");
            LengthIsChecked("inputName2", "name2", 16, "AT+NAME=", "设置字符长度不能大于16");
            LengthIsChecked("inputNameBle", "nameBle", 16, "AT+BNAME=", "设置字符长度不能大于16");
            LengthIsChecked("inputPassword", "password", 16, "AT+PIN=", "设置字符长度不能大于16");
            // The first click turns the LED off (grey) and changes the caption to the turn-on
            // text; the second turns it on again (blue).
            LedAfter("setLed", grey);
            Assert.AreEqual("打开LED", Text("setLed"));
            LedAfter("setLed", blue);
            ProbeFinds9600();
            // Module04 sets 19200 as AT+BAUD=19200 and expects OK+BAUD=19200 back.
            BaudSetMovesThePort("AT+BAUD=19200", "OK+BAUD=19200");
        }

        [Test]
        public void Module09()
        {
            ShowPanel(1);
            Sends("setModuleSlave", "AT+ROLE=S", "setModuleMain", "AT+ROLE=M", "AllDataReset", "AT+DEFAULT",
                "seekLed", "AT+LED", "version", "AT+VERSION", "orderTest", "AT");
            // Module09 caps the password at 6 characters with its own message, and the name at 12.
            LengthIsChecked("inputPassword", "setPassword", 6, "AT+PIN=", 
                "密码必须要 0~999999 之间。若设置为 123 等不足 6 位的密码，在手机输入时要输入完整的“000123”才能能通过");
            LengthIsChecked("inputName", "setName", 12, "AT+NAME=", "设置字符长度不能大于12");
            LedAfter("setLed", grey);
            LedAfter("setLed", blue);
            ProbeFinds9600();
            // The baud set is sent as AT+UART=19200 but confirmed as OK+BAUD=19200.
            BaudSetMovesThePort("AT+UART=19200", "OK+BAUD=19200");
        }

        [Test]
        public void Module25()
        {
            ShowPanel(2);
            Sends("openOrder", "+++", "orderList", "AT+HELP", "orderTest", "AT", "exitOrder", "AT+ENTM",
                "moduleReset", "AT+RESET", "allDataReset", "AT+DEFAULT", "moduleAP", "AT+WMODE=AP",
                "moduleSTA", "AT+WMODE=STA", "moduleApSta", "AT+WMODE=AP+STA", "moduleAPDELAY", "AT+WMODE=APDELAY+STA");
            // An empty name and a 7-character password are each refused. NONE is accepted as the
            // no-password value. A 17-character name is refused before anything is sent, while a
            // 16-character name with an 8-character password goes out as AT+WSTA=name,password.
            SetText("wifiName", "");
            Assert.AreEqual("请输入WiFi的名称", ClickForMessage("connectRoute"));
            SetText("wifiPassword", "1234567");
            SetText("wifiName", "home");
            Assert.AreEqual("密码限制在 8-64 个字符，不加密则设置为 NONE", ClickForMessage("connectRoute"));
            SetText("wifiPassword", "NONE");
            Sends("connectRoute", "AT+WSTA=home,NONE");
            SetText("wifiPassword", "12345678");
            SetText("wifiName", new string('n', 17));
            SetText("showOrder", "");
            Assert.AreEqual("设置字符长度不能大于16", ClickForMessage("connectRoute"));
            Assert.AreEqual("", Status);
            SetText("wifiName", new string('n', 16));
            Sends("connectRoute", "AT+WSTA=" + new string('n', 16) + ",12345678");
            ProbeFinds9600();
        }

        [Test]
        public void Module02()
        {
            ShowPanel(3);
            Sends("seekAllData", "AT+RX", "setLed", "AT+LED0", "startLed", "AT+LED1", "AllDataReset", "AT+DEFAULT",
                "version", "AT+VERSION", "orderTest", "AT");
            // Module02 puts no '=' between a command and its text, e.g. AT+PIN1111111111111111.
            // The address must be exactly 12 characters, so 10 is refused.
            LengthIsChecked("inputPassword", "setPassword", 16, "AT+PIN", "设置字符长度不能大于16");
            LengthIsChecked("inputName", "setName", 16, "AT+NAME", "设置字符长度不能大于16");
            SetText("inputMac", "0011223344");
            Assert.AreEqual("地址长度为12", ClickForMessage("setMac"));
            SetText("inputMac", "001122334455");
            Sends("setMac", "AT+ADDR001122334455");
            ProbeFinds9600();
            // The LED picture changes here on the peer's LED OFF and LED ON replies to AT+LED0 and
            // AT+LED1.
            using (Peer peer = new Peer(command => command == "AT+LED0" ? "LED OFF" : command == "AT+LED1" ? "LED ON" : null))
            {
                UsePeer(peer);
                LedAfter("setLed", grey);
                LedAfter("startLed", blue);
            }
            // 19200 is sent as AT+BAUD5 and confirmed by OK19200.
            BaudSetMovesThePort("AT+BAUD5", "OK19200");
        }

        [Test]
        public void Module05()
        {
            object panel = ShowPanel(4);
            // Module05 runs one command at a time and keeps isRunning set while busy, so each
            // click waits for it to clear. A click during a run is dropped, leaving the previous
            // command on the status line.
            Func<bool> idle = () => !(bool)Ui.Field(panel, "isRunning");
            string[] buttonsAndCommands = { "orderTest", "AT", "version", "AT+VERSION?", "setModuleMain", "AT+ROLE=1",
                "setModuleSlave", "AT+ROLE=0", "setName", "AT+NAME=", "setPassword", "AT+PSWD=" };
            for (int i = 0; i < buttonsAndCommands.Length; i += 2)
            {
                Assert.IsTrue(Ui.WaitFor(idle));
                Sends(buttonsAndCommands[i], buttonsAndCommands[i + 1]);
            }
            Click("orderTest");
            Assert.AreEqual("AT+PSWD=", Status.Split('\r')[0], "a click while the last one runs is dropped");

            Assert.IsTrue(Ui.WaitFor(idle));
            // With RTS ticked, reset drops RTS within 1 s, then raises the line and re-ticks the
            // box within 3 s.
            Check("isCheckRts", true);
            Click("setReset");
            Assert.IsTrue(Ui.WaitFor(() => !Port.RtsEnable, 1000), "RTS dropped for the reset");
            Assert.IsTrue(Ui.WaitFor(() => Port.RtsEnable && Get<CheckBox>("isCheckRts").Checked, 3000), "and raised again");

            Assert.IsTrue(Ui.WaitFor(idle));
            ProbeFinds9600();
            Assert.IsTrue(Ui.WaitFor(idle));
            // The baud set carries ,0,0 after the rate and is confirmed by a plain OK.
            BaudSetMovesThePort("AT+UART=19200,0,0", "OK");
        }

        [Test]
        public void Module06()
        {
            ShowPanel(5);
            Sends("setModuleMain", "AT+ROLE=M", "setModuleSlave", "AT+ROLE=S", "version", "AT+VERSION", "orderTest", "AT");
            // Module06 and Module07 cap the name and password at 20 and, like Module02, add no
            // '='.
            LengthIsChecked("inputName", "setName", 20, "AT+NAME", "设置字符长度不能大于20");
            LengthIsChecked("inputPassword", "setPassword", 20, "AT+PIN", "设置字符长度不能大于20");
            ProbeFinds9600();
            using (Peer peer = new Peer(command => command == "AT+LED0" ? "LED OFF" : command == "AT+LED1" ? "LED ON" : null))
            {
                UsePeer(peer);
                LedAfter("closeLed", grey);
                LedAfter("openLed", blue);
            }
            BaudSetMovesThePort("AT+BAUD5", "OK19200");
        }

        [Test]
        public void Module07()
        {
            ShowPanel(6);
            Sends("version", "AT+VERSION", "orderTest", "AT");
            LengthIsChecked("inputName", "setName", 20, "AT+NAME", "设置字符长度不能大于20");
            LengthIsChecked("inputPassword", "setPassword", 20, "AT+PIN", "设置字符长度不能大于20");
            ProbeFinds9600();
            BaudSetMovesThePort("AT+BAUD5", "OK19200");
        }

        [Test]
        public void Module08()
        {
            ShowPanel(7);
            Sends("setModuleMain", "AT+ROLE=M", "setModuleSlave", "AT+ROLE=S", "version", "AT+VERSION", "orderTest", "AT",
                "allDataReset", "AT+DEFAULT", "seekLed", "AT+LED=?");
            LengthIsChecked("inputName", "setName", 12, "AT+NAME=", "设置字符长度不能大于12");
            LedAfter("setLed", grey);
            Assert.AreEqual("打开LED", Text("setLed"));
            LedAfter("setLed", blue);
            ProbeFinds9600();
            // Module08's confirmation is just the rate itself.
            BaudSetMovesThePort("AT+BAUD=19200", "19200");
        }

        [Test]
        public void Module42()
        {
            ShowPanel(8);
            Sends("setModuleMain", "AT+ROLE=M", "setModuleSlave", "AT+ROLE=S", "version", "AT+VERSION", "orderTest", "AT",
                "allDataReset", "AT+DEFAULT", "seekLed", "AT+LED2M", "setReset", "AT+RESET");
            LengthIsChecked("inputName", "setName", 12, "AT+NAME=", "设置字符长度不能大于12");
            // The LED button cycles through three states: blue, then green (the caption before it
            // is the low-power text), then grey. The last step leaves exactly AT+LED2M=1 in the
            // status box.
            LedAfter("setLed", blue);
            Assert.AreEqual("打开低功耗", Text("setLed"));
            LedAfter("setLed", green);
            LedAfter("setLed", grey);
            Assert.AreEqual("AT+LED2M=1", Status);
            ProbeFinds9600();
            BaudSetMovesThePort("AT+UART=19200", "OK+UART=19200");
        }

        [Test]
        public void Module12()
        {
            ShowPanel(9);
            Sends("orderTest", "AT", "version", "AT+VERSION", "seekAllData", "AT+RX", "allDataReset", "AT+DEFAULT");
            SetText("inputChannel", "001");
            Sends("setChannel", "AT+C001");
            // After setChannel, Module12 drops the RTS line.
            Assert.IsTrue(Ui.WaitFor(() => !Port.RtsEnable), "RTS dropped after the command");
            ProbeFinds9600();
            BaudSetMovesThePort("AT+B19200", "OK+B19200");
        }

        [Test]
        public void ProbeWithNoReplyStopsTheLoopSendRefusesCommandsAndEndsInFailure()
        {
            ShowPanel(3);
            using (Peer peer = new Peer(command => null))
            {
                UsePeer(peer);
                Check("loopSendDataCheck", true);
                Click("seekBaudRate");
                Assert.IsFalse(Ui.Call(() => Get<CheckBox>("loopSendDataCheck").Checked), "the loop send stops");
                Assert.IsTrue(WaitForText("showOrder", "查询中"));
                Click("orderTest");
                StringAssert.StartsWith("查询中", Status, "no command while the probe runs");
                Assert.IsTrue(WaitForText("showOrder", "查询失败", 5000));
                Assert.AreEqual(115200, Port.BaudRate, "the last rate tried stays");
                Sends("orderTest", "AT");
            }
        }

        [Test]
        public void AReplyBeforeTheFirstTickIsHeldBackAndEndsTheProbe()
        {
            ShowPanel(3);
            using (Peer peer = new Peer(command => null))
            {
                UsePeer(peer);
                SetText("showOrder", "");
                SetText("txGet", "");
                Click("seekBaudRate");
                // A reply that lands before the probe's first step ends the probe at once: nothing
                // reaches the status or receive box, and the rate stays 9600.
                peer.Send(Encoding.ASCII.GetBytes("OK\r\n"));
                Thread.Sleep(1000);
                Assert.AreEqual("", Status, "the probe ends without trying a rate");
                Assert.AreEqual(9600, Port.BaudRate);
                Assert.AreEqual("", Text("txGet"));
            }
        }

        [Test]
        public void TheMatchingReplyOfADoubleProbeIsHeldBackAndTheNextShown()
        {
            ShowPanel(0);
            using (Peer peer = new Peer(command => null))
            {
                UsePeer(peer);
                Click("seekBaudRate");
                Assert.IsTrue(WaitForText("showOrder", "查询中"));
                // The OK answered at the first rate, 1200, ends the probe there and is kept out of
                // the receive box; the next data, NEXT, is shown alone.
                peer.Send(Encoding.ASCII.GetBytes("OK"));
                Assert.IsTrue(WaitForText("showOrder", "波特率是: 1200"));
                Assert.AreEqual(1200, Port.BaudRate);
                peer.Send(Encoding.ASCII.GetBytes("NEXT"));
                Assert.IsTrue(WaitForText("txGet", "NEXT"));
                Assert.AreEqual("NEXT", Text("txGet"));
            }
        }

        [Test]
        public void CommandsAndProbeAreRefusedWhileThePortIsClosed()
        {
            ShowPanel(0);
            // With the port closed, both a command and the probe are refused with the
            // port-not-open message before anything reaches the status box.
            Click("open");
            SetText("showOrder", "");
            Assert.AreEqual("串口未打开", ClickForMessage("orderTest"));
            Assert.AreEqual("串口未打开", ClickForMessage("seekBaudRate"));
            Assert.AreEqual("", Status);
        }
    }
}
