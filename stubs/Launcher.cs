// Stand-in for the Windows serial driver's receive notification. Mono's SerialPort never raises
// DataReceived, so this launcher runs the program's own Main (through the assembly's entry
// point) and, from a background thread, raises DataReceived on each open SerialPort field of the
// open forms whenever bytes are waiting, as the driver does on Windows.
// It also stands in for Windows' device-change broadcast, which Linux never sends: it watches the
// serial port names (SerialPort.GetPortNames) and, for each name that appears or goes away, hands
// WM_DEVICECHANGE with DBT_DEVICEARRIVAL or DBT_DEVICEREMOVECOMPLETE to each open form's own
// WndProc on the form's UI thread.
// Build: mcs -r:System.Windows.Forms -out:Launcher.exe Launcher.cs; run: mono Launcher.exe APP1.exe
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

public static class Launcher
{
    [STAThread]
    static void Main(string[] args)
    {
        Assembly program = Assembly.LoadFrom(args[0]);
        DataReceivedPump.Start();
        DeviceChangePump.Start();
        program.EntryPoint.Invoke(null, null);
    }
}

public static class DataReceivedPump
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static void Start()
    {
        Thread thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    static void Run()
    {
        MethodInfo raise = typeof(SerialPort).GetMethod("OnDataReceived", Members, null,
            new[] { typeof(SerialDataReceivedEventArgs) }, null);
        object[] chars = { typeof(SerialDataReceivedEventArgs)
            .GetConstructor(Members, null, new[] { typeof(SerialData) }, null)
            .Invoke(new object[] { SerialData.Chars }) };
        while (true)
        {
            Thread.Sleep(20);
            try
            {
                foreach (Form form in OpenForms())
                {
                    foreach (FieldInfo field in form.GetType().GetFields(Members))
                    {
                        SerialPort port = field.GetValue(form) as SerialPort;
                        if (port != null && port.IsOpen && port.BytesToRead > 0)
                        {
                            raise.Invoke(port, chars);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("DataReceived stand-in: " + e.Message);
            }
        }
    }

    public static Form[] OpenForms()
    {
        Form[] forms = new Form[Application.OpenForms.Count];
        ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
        return forms;
    }
}

public static class DeviceChangePump
{
    const int WM_DEVICECHANGE = 0x219;
    const int DBT_DEVICEARRIVAL = 0x8000;
    const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

    public static void Start()
    {
        Thread thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    static void Run()
    {
        string[] known = SerialPort.GetPortNames();
        while (true)
        {
            Thread.Sleep(200);
            string[] names = SerialPort.GetPortNames();
            foreach (string name in names.Except(known))
            {
                Broadcast(DBT_DEVICEARRIVAL);
            }
            foreach (string name in known.Except(names))
            {
                Broadcast(DBT_DEVICEREMOVECOMPLETE);
            }
            known = names;
        }
    }

    static void Broadcast(int change)
    {
        MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (Form form in DataReceivedPump.OpenForms())
        {
            try
            {
                form.Invoke(new Action(() => wndProc.Invoke(form, new object[] {
                    Message.Create(form.Handle, WM_DEVICECHANGE, (IntPtr)change, IntPtr.Zero) })));
            }
            catch (Exception e)
            {
                Console.WriteLine("Device-change stand-in: " + e.Message);
            }
        }
    }
}
