/*
 * Gives the tests one shared STA thread with a running message loop, plus helpers that run code on
 * it, poll conditions from it, and handle the modal message boxes and file dialogs the code under
 * test opens. Peer is the other end of a pseudo-terminal that a SerialPort can open by name; it
 * records what arrives and can answer it. FormTest opens a fresh main window before every test of
 * a derived fixture, waits for its port to open, and offers short helpers that find controls by
 * name and act on them on the UI thread. Ui's static constructor runs on first use and must finish
 * before any of this works.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace APP1.Tests
{
    /// <summary>
    /// The UI thread the tests run forms on, pumping as Application.Run does under Program.Main,
    /// with the launcher's stand-ins raising the receive event and the device-change message.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Used with reflection to reach private and protected members of the forms and dialogs.
        /// </summary>
        public const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// A control created on the UI thread; its handle is what Invoke and BeginInvoke post to.
        /// </summary>
        private static Control invoker;

        static Ui()
        {
            // The control's handle is created before ready is set, so Invoke works at once;
            // Application.Run with no form keeps pumping for the life of the background thread.
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // Waiting here ensures invoker is set and has a handle before any test calls Invoke.
            ready.WaitOne();
            invoker = control;
            // The pumps start only after the UI thread exists.
            DataReceivedPump.Start();
            DeviceChangePump.Start();
        }

        public static T Call<T>(Func<T> function)
        {
            // Invoke blocks until the function has run on the UI thread and returns its result; an
            // exception thrown there is rethrown on the test thread.
            return (T)invoker.Invoke(function);
        }

        public static void Do(Action action)
        {
            invoker.Invoke(action);
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            // Checks every 50 ms on the UI thread, then once more after the time runs out, so 5000
            // ms allows up to 101 checks.
            for (int waited = 0; waited < milliseconds; waited += 50)
            {
                if (Call(condition))
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return Call(condition);
        }

        /// <summary>
        /// Runs the action on the UI thread without waiting, then closes the message box it shows
        /// and returns the box's text, or null when none showed.
        /// </summary>
        public static string Message(Action action, int milliseconds = 3000)
        {
            // BeginInvoke rather than Invoke, because a modal message box would block an Invoke
            // until it was closed.
            invoker.BeginInvoke(action);
            // A message box form is recognised by its msgbox_text field, a private member of the
            // Windows Forms implementation in use, whose value is the text shown.
            Form box = OpenedForm("msgbox_text", milliseconds);
            string text = box == null ? null : (string)Field(box, "msgbox_text");
            if (box != null)
            {
                // Close runs on the box's own thread, and the test then waits until the box has
                // left OpenForms.
                box.Invoke(new Action(box.Close));
                Assert.IsTrue(WaitFor(() => !Application.OpenForms.Cast<Form>().Contains(box)), "the message box closes");
            }
            // An empty Invoke has to wait for the UI thread to return to its message loop, so the
            // action's remaining work has run before the text is returned.
            Do(() => { });
            return text;
        }

        /// <summary>
        /// Runs the action on the UI thread without waiting and answers the file dialog it opens
        /// with the path, as a user typing the name and pressing Open.
        /// </summary>
        public static void ChooseFile(Action action, string path)
        {
            invoker.BeginInvoke(action);
            // The file dialog's form has an owner field holding the FileDialog object that opened
            // it.
            Form form = OpenedForm("owner", 5000);
            FileDialog dialog = (FileDialog)Field(form, "owner");
            form.Invoke(new Action(() =>
            {
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
                // The Open handler is private, so it is found through reflection and called with a
                // null sender.
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", Members).Invoke(dialog, new object[] { null, EventArgs.Empty });
            }));
            // After the form hides, the empty Do waits for the action to finish using the chosen
            // file.
            Assert.IsTrue(WaitFor(() => !form.Visible), "the file dialog closes");
            Do(() => { });
        }

        private static Form OpenedForm(string field, int milliseconds)
        {
            // It sleeps before each look, so nothing is found in the first 50 ms, and it gives up
            // with null once the time runs out.
            for (int waited = 0; waited < milliseconds; waited += 50)
            {
                Thread.Sleep(50);
                // The list of open forms is copied on the UI thread; only visible forms count, so
                // hidden or closing ones are skipped.
                foreach (Form form in Call(() => Application.OpenForms.Cast<Form>().Where(shown => shown.Visible).ToList()))
                {
                    if (form.GetType().GetField(field, Members) != null)
                    {
                        return form;
                    }
                }
            }
            return null;
        }

        public static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                // Private fields declared on a base type are not returned when asking a derived
                // type, so each type in the chain is asked for its own declared fields.
                FieldInfo field = type.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }
            // An unknown field fails with its name as the message rather than returning null.
            throw new ArgumentException(name);
        }

        /// <summary>
        /// Raises a control's event through its protected On method, as Windows does.
        /// </summary>
        public static void Raise(Control control, string method, EventArgs args)
        {
            // The overload is chosen by the exact runtime type of args, so a PaintEventArgs picks
            // OnPaint(PaintEventArgs); the call runs on the caller's thread.
            control.GetType().GetMethod(method, Members, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }
    }

    /// <summary>
    /// A test's own peer on a pseudo-terminal: it keeps all it receives and answers each chunk
    /// with the reply function's text, in a module's own reply format.
    /// </summary>
    class Peer : IDisposable
    {
        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int poll(short[] fds, int count, int timeout);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int close(int fd);

        /// <summary>
        /// The path of the terminal's other end, which a SerialPort opens as its port name.
        /// </summary>
        public readonly string Name;
        /// <summary>
        /// Only replies are encoded with this; what arrives is always decoded as ASCII.
        /// </summary>
        public Encoding Encoding = Encoding.UTF8;
        /// <summary>
        /// This side of the pseudo-terminal, read by Run, written by Send and closed in Dispose.
        /// </summary>
        private readonly int fd;
        private readonly Func<string, string> reply;
        private readonly MemoryStream received = new MemoryStream();
        private readonly Thread thread;
        private volatile bool running = true;

        public Peer(Func<string, string> reply)
        {
            this.reply = reply;
            // posix_openpt, grantpt and unlockpt run in this order before ptsname gives the other
            // end's name.
            fd = posix_openpt(2 | 0x100);
            grantpt(fd);
            unlockpt(fd);
            Name = Marshal.PtrToStringAnsi(ptsname(fd));
            // Reading starts at once, on a background thread, so a peer never holds the process
            // open.
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public byte[] Received
        {
            // A copy is taken under the lock Run writes with, so callers get a snapshot that later
            // bytes don't change.
            get { lock (received) { return received.ToArray(); } }
        }

        public string Text
        {
            get { return Encoding.ASCII.GetString(Received); }
        }

        public void Send(byte[] bytes)
        {
            // Writes from whichever thread calls it, including Run when sending replies.
            write(fd, bytes, (IntPtr)bytes.Length);
        }

        private void Run()
        {
            byte[] buffer = new byte[4096];
            // struct pollfd { int fd; short events; short revents; } with POLLIN.
            short[] pollFd = { (short)fd, (short)(fd >> 16), 1, 0 };
            while (running)
            {
                pollFd[3] = 0;
                // The 50 ms timeout lets the loop see running turn false even when nothing
                // arrives.
                if (poll(pollFd, 1, 50) <= 0)
                {
                    continue;
                }
                // At most 4096 bytes per read, and each read is answered separately, so a command
                // split over two reads reaches reply as two pieces.
                int count = (int)read(fd, buffer, (IntPtr)buffer.Length);
                if (count <= 0)
                {
                    // A read of nothing, or an error, is retried after a short pause instead of
                    // ending the loop.
                    Thread.Sleep(20);
                    continue;
                }
                lock (received)
                {
                    received.Write(buffer, 0, count);
                }
                // Surrounding whitespace such as CR LF is trimmed before reply sees the text; a
                // null answer sends nothing.
                string answer = reply(Encoding.ASCII.GetString(buffer, 0, count).Trim());
                if (answer != null)
                {
                    Send(Encoding.GetBytes(answer));
                }
            }
        }

        public void Dispose()
        {
            // The thread leaves its loop within one poll timeout, and the descriptor is closed
            // only after Join, so Run never uses a closed descriptor.
            running = false;
            thread.Join();
            close(fd);
        }
    }

    /// <summary>
    /// A new main window for each test, started the way Program.Main starts it, with no settings
    /// file, so its Load opens the stand-in module's port /dev/ttyACM0 by itself.
    /// </summary>
    abstract class FormTest
    {
        /// <summary>
        /// Also deleted after each test, so a file one window writes never reaches the next.
        /// </summary>
        protected static readonly string settingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setting.ini");
        protected Frame form;

        /// <summary>
        /// Runs once per fixture, before any window opens, so the window's driver check finds the
        /// driver file.
        /// </summary>
        [TestFixtureSetUp]
        public void InstallDriver()
        {
            // The drivers folder stand-in, under the folder the tests run from.
            Directory.CreateDirectory("C:/Windows/SysNative/drivers");
            File.WriteAllBytes("C:/Windows/SysNative/drivers/CH341SER.SYS", new byte[0]);
        }

        [SetUp]
        public void OpenWindow()
        {
            File.Delete(settingsFile);
            form = StartWindow();
        }

        [TearDown]
        public void CloseWindow()
        {
            // Closes on the UI thread, then removes any settings file the window wrote.
            Ui.Do(() => form.Close());
            File.Delete(settingsFile);
        }

        protected static Frame StartWindow()
        {
            // The window is created and shown on the UI thread, so its handle and Load belong to
            // that thread.
            Frame window = Ui.Call(() => { Frame f = new Frame(); f.Show(); return f; });
            // The "open" button's text changes to the close-port label once the port has opened;
            // the test fails if that takes over five seconds.
            Assert.IsTrue(Ui.WaitFor(() => window.Controls.Find("open", true)[0].Text == "关闭串口"), "the port opens by itself");
            return window;
        }

        protected T Get<T>(string name) where T : Control
        {
            // Searches all nested controls and takes the first match, so a missing name throws
            // rather than returning null; callers run it on the UI thread.
            return (T)form.Controls.Find(name, true)[0];
        }

        protected SerialPort Port
        {
            // Read through reflection from the window's private field, so tests see the very port
            // object the window uses.
            get { return (SerialPort)Ui.Field(form, "serialPort"); }
        }

        protected string Text(string name)
        {
            return Ui.Call(() => Get<Control>(name).Text);
        }

        protected void SetText(string name, string text)
        {
            Ui.Do(() => Get<Control>(name).Text = text);
        }

        protected void Click(string name)
        {
            Ui.Do(() => Get<Button>(name).PerformClick());
        }

        protected string ClickForMessage(string name)
        {
            return Ui.Message(() => Get<Button>(name).PerformClick());
        }

        protected void Check(string name, bool value)
        {
            Ui.Do(() => Get<CheckBox>(name).Checked = value);
        }

        protected void Choose(string name, object item)
        {
            // IndexOf gives -1 for an item not in the list, which clears the selection instead of
            // failing.
            Ui.Do(() => { ComboBox box = Get<ComboBox>(name); box.SelectedIndex = box.Items.IndexOf(item); });
        }

        /// <summary>
        /// Moves the open port to the peer by choosing it in the port list.
        /// </summary>
        protected void UsePeer(Peer peer)
        {
            // The name must be in the list before it can be selected; the assert then checks the
            // window switched its port at once.
            Ui.Do(() => Get<ComboBox>("portname").Items.Add(peer.Name));
            Choose("portname", peer.Name);
            Assert.AreEqual(peer.Name, Port.PortName);
        }

        protected bool WaitForText(string name, string text, int milliseconds = 5000)
        {
            // Passes when the text contains the expected part, not only when it equals it.
            return Ui.WaitFor(() => Get<Control>(name).Text.Contains(text), milliseconds);
        }
    }
}
