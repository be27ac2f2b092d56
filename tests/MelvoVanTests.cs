/*
 * Runs the MelvoVan program's Main in process with chosen arguments and checks both what it prints
 * and the frames that SonyChanger records. Run clears that record before each call, so Frames
 * holds only what one run sent. The M4 cases check that missing or unknown arguments print usage
 * and send nothing.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs M1-M4: MelvoVan's own Program.Main, run against the Sony changer stand-in.
    /// </summary>
    public class MelvoVanTests
    {
        /// <summary>Runs Main with the stand-in's record cleared and returns what it printed.</summary>
        static string Run(params string[] args)
        {
            // Main is looked up as a non-public static method; if it is not one, GetMethod returns
            // null and the call to Invoke throws.
            MethodInfo main = Assembly.Load("MelvoVan").GetType("MelvoVan.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            SonyChanger.Clear();
            TextWriter saved = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is shared by the whole process, so it is restored in finally even
            // when Main throws, which Invoke reports as a TargetInvocationException.
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(saved);
            }
            return output.ToString();
        }

        [Fact]
        public void M1_KeyCommandSendsOneFrame()
        {
            Assert.Equal("init successful\r\n", Run(SonyChanger.Port, "20"));
            Assert.Equal(new[] { "02 02 80 14 6A" }, SonyChanger.Frames());
        }

        [Fact]
        public void M2_PowerSetSendsTheBit()
        {
            Assert.Equal("init successful\r\n", Run(SonyChanger.Port, "35", "1"));
            Assert.Equal(new[] { "02 03 80 60 01 1C" }, SonyChanger.Frames());
        }

        [Fact]
        public void M3_DiscDirectSetSendsDiscAsBcd()
        {
            Assert.Equal("init successful\r\n", Run(SonyChanger.Port, "36", "234", "0", "0", "1"));
            Assert.Equal(new[] { "02 09 80 4A 02 34 00 00 00 00 01 F6" }, SonyChanger.Frames());
        }

        [Theory]
        [InlineData(new object[] { new[] { "COM1" } })]
        [InlineData(new object[] { new[] { "COM1", "37" } })]
        [InlineData(new object[] { new[] { "COM1", "35" } })]
        [InlineData(new object[] { new[] { "COM1", "36", "234", "0", "0" } })]
        public void M4_UsageForMissingOrUnknownArguments(string[] args)
        {
            Assert.StartsWith("Usage:\r\n", Run(args));
            Assert.Empty(SonyChanger.Frames());
        }

        [Fact]
        public void M4_PortThatWillNotOpen()
        {
            // Only the printed message is checked here, not the recorded frames.
            Assert.Equal("Failed to open port /dev/ttySNone\r\n", Run("/dev/ttySNone", "20"));
        }
    }
}
