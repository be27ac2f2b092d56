// Stand-in for the catalogue host program (the real one can't be had here): Host.exe COLLECTION.xml shows the
// collection, loads the plug-ins from Plugins/ beside the exe and runs the commands typed on standard input.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Host.exe COLLECTION.xml");
                return;
            }
            HostApi host = new HostApi(args[0]);
            host.LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"));
            host.Form.Shown += (s, e) =>
            {
                host.Ready();
                new Thread(() => host.RunCommands(HostApi.Lines(Console.In))) { IsBackground = true }.Start();
            };
            Application.Run(host.Form);
        }
    }
}
