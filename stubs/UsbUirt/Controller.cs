// Stand-in for UsbUirt.Controller, the USB-UIRT infrared transmitter (a device): Transmit prints
// the unit name, code format, repeat count and code, and records them in uirt.log (see Records.cs).
namespace UsbUirt
{
    using System;
    using StandIns;

    public class Controller : IDisposable
    {
        /// <summary>
        /// The unit that the next Controller opens.
        /// </summary>
        public static string unitname { get; set; } = "";

        public void Transmit(string irCode, CodeFormat codeFormat, int repeatCount, TimeSpan inactivityWaitTime)
        {
            string line = "unit=" + unitname + " format=" + codeFormat + " repeat=" + repeatCount + " code=" + irCode;
            Console.WriteLine("USB-UIRT " + line);
            Records.Add("uirt.log", line);
        }

        public void Dispose() { }
    }

    public class LearnCompletedEventArgs : EventArgs { }
}
