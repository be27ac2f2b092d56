using System;
using System.IO;
using Xunit;

// The tests share the changer stand-in's record and the Console: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The Sony changer stand-in that `stubs/SonyChanger/changer.sh run` starts around the test run.
    /// </summary>
    static class SonyChanger
    {
        static string Dir => Environment.GetEnvironmentVariable("SONY_DIR")
            ?? throw new InvalidOperationException("run the tests through stubs/SonyChanger/changer.sh run");

        public static string Port => Environment.GetEnvironmentVariable("SONY_PORT");

        /// <summary>The stand-in's TCP port on 127.0.0.1.</summary>
        public static string TcpPort => Environment.GetEnvironmentVariable("SONY_TCP_PORT");

        public static void Clear() => File.WriteAllText(Path.Combine(Dir, "record.txt"), "");

        /// <summary>The frames received since Clear, in hex.</summary>
        public static string[] Frames() => File.ReadAllLines(Path.Combine(Dir, "record.txt"));
    }
}
