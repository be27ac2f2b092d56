// Shared by the device stand-ins (compiled into each of them, not a library of its own): where a
// device records what it is sent. STANDIN_RECORDS names the folder, /tmp/standins by default; each
// device appends one line a call to its own file there (records.h does the same for the C ones).
namespace StandIns
{
    using System;
    using System.IO;

    internal static class Records
    {
        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("STANDIN_RECORDS");
                if (String.IsNullOrEmpty(dir)) dir = "/tmp/standins";
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static void Add(string file, string line)
        {
            lock (typeof(Records)) File.AppendAllText(Path.Combine(Folder, file), line + "\n");
        }
    }
}
