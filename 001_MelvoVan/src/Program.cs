/*
 * Command-line front end that turns a port name and a command number into one framed serial
 * command. Main checks the argument count, parses the command index and, for commands 35 and 36,
 * their extra numeric options. It then sets the static serial settings on RS232Comm and opens the
 * port with init_sony. The index picks one send method through a switch, and the port is closed
 * afterwards on both the success and failure paths. Too few arguments or an index above 36 lead to
 * the usage text, while non-numeric text makes int.Parse throw.
 */
using System;
using System.Collections.Generic;

namespace MelvoVan
{
    class Program
    {
        static void Main(string[] args)
        {
            // Both the port name (args[0]) and the command index (args[1]) are required; with
            // fewer, only the help text is printed and the port is never touched.
            if (args.Length < 2)
            {
                usage(Environment.CommandLine);
            }
            else
            {
                // int.Parse throws FormatException for non-numeric text, so a bad command index
                // ends the program with an exception rather than with the usage text.
                int cmd = int.Parse (args[1]);
                // Options default to 0 and are filled only for the two commands that take them;
                // other commands ignore any extra arguments.
                int opt1 = 0, opt2= 0, opt3= 0, opt4= 0;

                // 36 is the highest index the switch handles, so larger values are rejected before
                // any port is opened.
                if (cmd > 36)
                {
                    usage(Environment.CommandLine);
                    return;
                }

                // Power set needs one option, so args[2] must exist; for example 'COM1 35 1' gives
                // opt1 = 1.
                if (cmd == 35)
                {
                    if (args.Length < 3)
                    {
                        usage(Environment.CommandLine);
                        return;
                    }
                    opt1 = int.Parse (args[2]);
                }

                // Disc direct set needs four options in args[2] to args[5]: disc, track, chapter
                // and play flag. For example 'COM1 36 234 0 0 1' sets opt1=234, opt2=0, opt3=0 and
                // opt4=1.
                if (cmd == 36)
                {
                    if (args.Length < 6)
                    {
                        usage(Environment.CommandLine);
                        return;
                    }
                    opt1 = int.Parse (args[2]);
                    opt2 = int.Parse (args[3]);
                    opt3 = int.Parse (args[4]);
                    opt4 = int.Parse (args[5]);
                }

                // now do the commands
                RS232Comm m_rs232 = new RS232Comm();
                // These settings are static and init_sony copies them into the SerialPort, so they
                // must be assigned before init_sony is called.
                RS232Comm.baudrate=9600;
                RS232Comm.databits=8;
                RS232Comm.parity = System.IO.Ports.Parity.None;
                // The port name comes straight from the first argument and replaces the class
                // default.
                RS232Comm.portname=args[0];
                RS232Comm.stopbits = System.IO.Ports.StopBits.One;

                // init_sony returns false only when opening the port throws, and in that case no
                // command is sent.
                if ( m_rs232.init_sony() )
                {
                    // Each case maps the index to exactly one send method. The numbering matches
                    // the list printed by usage, so both must change together.
                    switch (cmd)
                    {
                        case 0: m_rs232.send_NUMERIC_KEY_0(); break;
                        case 1: m_rs232.send_NUMERIC_KEY_1(); break;
                        case 2: m_rs232.send_NUMERIC_KEY_2(); break;
                        case 3: m_rs232.send_NUMERIC_KEY_3(); break;
                        case 4: m_rs232.send_NUMERIC_KEY_4(); break;
                        case 5: m_rs232.send_NUMERIC_KEY_5(); break;
                        case 6: m_rs232.send_NUMERIC_KEY_6(); break;
                        case 7: m_rs232.send_NUMERIC_KEY_7(); break;
                        case 8: m_rs232.send_NUMERIC_KEY_8(); break;
                        case 9: m_rs232.send_NUMERIC_KEY_9(); break;
                        case 10: m_rs232.send_DISK_PLUS(); break;
                        case 11: m_rs232.send_DISK_MINUS(); break;
                        case 12: m_rs232.send_FOLDER(); break;
                        case 13: m_rs232.send_AUDIO(); break;
                        case 14: m_rs232.send_SUBTITLE(); break;
                        case 15: m_rs232.send_ANGLE(); break;
                        case 16: m_rs232.send_PREVIOUS(); break;
                        case 17: m_rs232.send_NEXT(); break;
                        case 18: m_rs232.send_PLAY(); break;
                        case 19: m_rs232.send_PAUSE (); break;
                        case 20: m_rs232.send_STOP (); break;
                        case 21: m_rs232.send_CURSOR_UP (); break;
                        case 22: m_rs232.send_CURSOR_LEFT (); break;
                        case 23: m_rs232.send_ENTER(); break;
                        case 24: m_rs232.send_CURSOR_RIGHT(); break;
                        case 25: m_rs232.send_CURSOR_DOWN(); break;
                        case 26: m_rs232.send_TOP_MENU(); break;
                        case 27: m_rs232.send_MENU(); break;
                        case 28: m_rs232.send_RETURN(); break;
                        case 29: m_rs232.send_TIME_TEXT(); break;
                        case 30: m_rs232.send_ONE_ALL_DISCS(); break;
                        case 31: m_rs232.send_REV_SCAN_SLOW(); break;
                        case 32: m_rs232.send_FWD_SCAN_SLOW(); break;
                        case 33: m_rs232.send_CLEAR(); break;
                        case 34: m_rs232.send_TEST(); break;
                        // send_POWER_SET uses only the lowest bit of opt1, so 2 behaves like 0 and
                        // 3 behaves like 1.
                        case 35: m_rs232.send_POWER_SET(opt1); break;
                        // opt4 is cast to byte here and masked to its lowest bit inside
                        // send_DISC_DIRECT_SET, so any odd number means play.
                        case 36: m_rs232.send_DISC_DIRECT_SET(opt1, opt2, opt3, (byte)opt4); break;
                    }

                    // The bool returned by the send method is not checked, so this message only
                    // reports that the port opened.
                    m_rs232.close_sony();
                    System.Console.Write ("init successful\r\n");
                } else {
                    // Close is called here too, after init_sony has reported that Open threw.
                    m_rs232.close_sony();
                    System.Console.Write ("Failed to open port " + RS232Comm.portname + "\r\n");
                }
            }
        }

        /// <summary>
        /// Prints the help text under a fixed program name. The command numbers and option meanings
        /// it lists are what the switch in Main carries out.
        /// </summary>
        static void usage (string loc)
        {
            loc = "MivoRia";
            System.Console.Write("Usage:\r\n");
            System.Console.Write(loc + " port command options\r\n\r\n");
            System.Console.Write(" port = COM1, COM2, etc\r\n");
            System.Console.Write(" Command List \r\n");
            System.Console.Write("   0  - send_NUMERIC_KEY_0\r\n");
            System.Console.Write("   1  - send_NUMERIC_KEY_1\r\n");
            System.Console.Write("   2  - send_NUMERIC_KEY_2\r\n");
            System.Console.Write("   3  - send_NUMERIC_KEY_3\r\n");
            System.Console.Write("   4  - send_NUMERIC_KEY_4\r\n");
            System.Console.Write("   5  - send_NUMERIC_KEY_5\r\n");
            System.Console.Write("   6  - send_NUMERIC_KEY_6\r\n");
            System.Console.Write("   7  - send_NUMERIC_KEY_7\r\n");
            System.Console.Write("   8  - send_NUMERIC_KEY_8\r\n");
            System.Console.Write("   9  - send_NUMERIC_KEY_9\r\n");
            System.Console.Write("   10 - send_DISK_PLUS\r\n");
            System.Console.Write("   11 - send_DISK_MINUS\r\n");
            System.Console.Write("   12 - send_FOLDER\r\n");
            System.Console.Write("   13 - send_AUDIO\r\n");
            System.Console.Write("   14 - send_SUBTITLE\r\n");
            System.Console.Write("   15 - send_ANGLE\r\n");
            System.Console.Write("   16 - send_PREVIOUS\r\n");
            System.Console.Write("   17 - send_NEXT\r\n");
            System.Console.Write("   18 - send_PLAY\r\n");
            System.Console.Write("   19 - send_PAUSE\r\n");
            System.Console.Write("   20 - send_STOP\r\n");
            System.Console.Write("   21 - send_CURSOR_UP\r\n");
            System.Console.Write("   22 - send_CURSOR_LEFT\r\n");
            System.Console.Write("   23 - send_ENTER\r\n");
            System.Console.Write("   24 - send_CURSOR_RIGHT\r\n");
            System.Console.Write("   25 - send_CURSOR_DOWN\r\n");
            System.Console.Write("   26 - send_TOP_MENU\r\n");
            System.Console.Write("   27 - send_MENU\r\n");
            System.Console.Write("   28 - send_RETURN\r\n");
            System.Console.Write("   29 - send_TIME_TEXT\r\n");
            System.Console.Write("   30 - send_ONE_ALL_DISCS\r\n");
            System.Console.Write("   31 - send_REV_SCAN_SLOW\r\n");
            System.Console.Write("   32 - send_FWD_SCAN_SLOW\r\n");
            System.Console.Write("   33 - send_CLEAR\r\n");
            System.Console.Write("   34 - send_TEST\r\n");
            System.Console.Write("   35 - send_POWER_SET\r\n");
            System.Console.Write("        option1 - 1=on, 0=off\r\n");
            System.Console.Write("   36 - send_DISC_DIRECT_SET\r\n");
            System.Console.Write("        option1 - disc number\r\n");
            System.Console.Write("        option2 - track number (0 for default)\r\n");
            System.Console.Write("        option3 - chapter number (0 for default)\r\n");
            System.Console.Write("        option4 - 1=play 0=pause\r\n\r\n");

            System.Console.Write("Examples\r\n\r\n");
            System.Console.Write("Select disc 234 and start playing it\r\n");
            // In this example disc 234 becomes the BCD bytes 0x02 0x34 in the frame, while track 0
            // and chapter 0 stay 0x00 0x00.
            System.Console.Write(loc + " COM1 36 234 0 0 1\r\n\r\n");
            System.Console.Write("Send STOP command\r\n");
            System.Console.Write (loc + " COM1 20\r\n\r\n");

        }

    }
}
