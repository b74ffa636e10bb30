using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace APP1.Tests
{
    [TestFixture]
    class MainWindowTests : FormTest
    {
        private Color IconColour()
        {
            return Ui.Call(() => ((Bitmap)Get<PictureBox>("icomConnect").Image).GetPixel(8, 8));
        }

        [Test]
        public void StartFillsPortsOpensFirstPortAndShowsStoredPanelWithDefaults()
        {
            Assert.AreEqual("/dev/ttyACM0", Text("portname"));
            Assert.IsTrue(Port.IsOpen);
            Assert.AreEqual(Color.FromArgb(0, 192, 0), IconColour());
            Assert.AreEqual(new[] { "9600", "8", "1", "无校验", "AT" },
                new[] { Text("bandrate"), Text("datalen"), Text("stoplen"), Text("crclen"), Text("txSend1") });
            Assert.AreEqual(0, Ui.Call(() => Get<ComboBox>("myComboBox1").SelectedIndex));
            Control panel = Ui.Call(() => Get<Control>("groupVessel"));
            Assert.AreEqual("Module04", Ui.Field(Ui.Field(form, "moduleManage"), "mChildView").GetType().Name);
            Assert.AreEqual(673, panel.Location.X);
            Assert.IsTrue(Ui.Call(() => panel.Left >= Get<Control>("groupBox2").Right), "the panel sits beside the receive box");
        }

        [Test]
        public void SendShowsReplyAndCountsBytes()
        {
            Check("checkNewLine", true);
            Click("send1");
            Assert.IsTrue(WaitForText("txGet", "OK"));
            Assert.AreEqual("OK\r\n", Text("txGet"));
            Assert.IsTrue(Ui.WaitFor(() => Get<Label>("sendNumber").Text == "4"));
            Assert.AreEqual("4", Text("receptionNumber"));
        }
    }
}
