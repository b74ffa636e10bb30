// Stand-in for the Windows serial driver's receive notification. Mono's SerialPort never raises
// DataReceived, so this launcher runs the program's own Main (through the assembly's entry
// point) and, from a background thread, raises DataReceived on each open SerialPort field of the
// open forms whenever bytes are waiting, as the driver does on Windows.
// Build: mcs -r:System.Windows.Forms -out:Launcher.exe Launcher.cs; run: mono Launcher.exe APP1.exe
using System;
using System.IO.Ports;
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
                Form[] forms = new Form[Application.OpenForms.Count];
                ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
                foreach (Form form in forms)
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
}
