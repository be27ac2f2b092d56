/*
 * Starts a disc on one of several changers by one of two routes. PlayBDPChgr replays fixed code
 * strings through PlayKey in a set order for player 1, 2 or 3, with delay calls between them, and
 * steps a count up to the chosen disc. PlaySerialChgr instead drives a serial link on a
 * BackgroundWorker, while the calling thread pumps Windows messages so that a WinForms timer can
 * end the wait. The worker and the caller share one object array: slot 0 carries the result back,
 * and slots 1 to 3 carry the device byte, port name and disc number. Both routes return 0 on
 * success and -1 on any failure.
 */
using System;
using System.Windows.Forms;
using Valsafen.DVDProfilerPlugin;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Threading;
using System.ComponentModel;

namespace LoadDVD
{
    #region "Class LoadDVD"

    /// <summary> 
    /// Sony CD/DVD changer remote
    /// </summary>

    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        #region "Class Members"

        /// <summary>
        /// Returns 0 once the whole sequence for player chgr has gone out. Returns -1 when disc is
        /// outside 1 to 400, when chgr is not 1, 2 or 3, or as soon as any PlayKey call gives a
        /// negative result; after a failed send the later codes are not sent.
        /// </summary>
        public int PlayBDPChgr(int disc, int chgr)
        {
            // The range check runs before any code is sent, so a disc of 0 or 401 sends nothing at
            // all.
            if (disc > 400 || disc < 1)
                return -1;
            // All three cases keep the same order: a first code then delay(500); an optional code
            // then delay(30000); a code then delay(6000); a code then delay(20000); the stepping
            // loop; and a final code then delay(10). Only the strings and the object whose delay
            // is called differ.
            switch (chgr)
            {
                case 1: //CX960 BDP1
                    if (PlayKey("0000 0067 0000 0015 0060 0019 0030 0019 0018 0019 0018" +
                        " 0019 0030 0019 0030 0019 0018 0019 0018 0019 0018 " +
                        "0019 0030 0019 0018 0019 0030 0019 0030 0019 0018 " +
                        "0019 0030 0019 0018 0019 0018 0019 0018 0019 0030 0019 0030 " +
                        "0019 0030 01FC") < 0)
                        return -1;
                    CX960BDP1.delay(500);
                    // With AssumeOn set, this code and its delay(30000) are skipped. Without it
                    // they run on every call.
                    if (!config.AssumeOn)
                    {
                        if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0030 0018 0030" +
                            " 0018 0030 0018 0018 0018 0030 0018 0018 0018 0018" +
                            " 0018 0030 0018 0018 0018 0030 0018 0030 0018 0018" +
                            " 0018 0030 0018 0018 0018 0018 0018 0018 0018 0030 0018 0030" +
                            " 0018 0030 0240") < 0)
                            return -1;
                        CX960BDP1.delay(30000);
                    }
                    if (PlayKey("0000 0068 0000 0015 005F 0018 0018 0018 0018 0018 0018" +
                    " 0018 0030 0018 0030 0018 0018 0018 0018 0018 0018" +
                    " 0018 0030 0018 0018 0018 0030 0019 0030 0018 0018" +
                    " 0018 0030 0018 0018 0018 0018 0018 0018 0018 0030 0018 0030" +
                    " 0018 0030 020C") < 0)
                        return -1;
                    CX960BDP1.delay(6000);
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0018" +
                        " 0018 0018 0018 0030 0018 0030 0018 0030 0018" +
                        " 0030 0018 0018 0018 0030 0018 0018 0018 0030" +
                        " 0018 0030 0018 0018 0018 0030 0018 0018 0018" +
                        " 0018 0018 0018 0018 0030 0018 0030 0018 0030" +
                        " 0228") < 0)
                        return -1;
                    CX960BDP1.delay(20000);
                    // Starting at 1 and stopping below disc sends the stepping code disc - 1
                    // times. Disc 1 sends it none, disc 3 sends it twice with a delay(50) after
                    // each, and disc 400 sends it 399 times.
                    for (int i = 1; i < disc; i++)
                    {
                        if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0030 0018" +
                        " 0030 0018 0018 0018 0030 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                        " 0030 0018 0018 0018 0030 0018 0018 0018 0018" +
                        " 0018 0018 0018 0030 0018 0030 0018 0030" +
                        " 0210") < 0)
                            return -1;
                        CX960BDP1.delay(50);
                    }
                    // This code is sent once, after the last step, however many steps were made.
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0030 0018" +
                    " 0018 0018 0030 0018 0030 0018 0018 0018 0018" +
                    " 0018 0018 0018 0030 0019 0018 0018 0030 0018" +
                    " 0030 0018 0018 0018 0030 0018 0018 0018 0018" +
                    " 0018 0018 0018 0030 0018 0030 0019 0030" +
                    " 01F6") < 0)
                        return -1;
                    CX960BDP1.delay(10);
                    // Each case returns from inside its own block, so control never falls through
                    // to the next case.
                    return 0;
                // Same order as case 1, with its own code strings and delays called on CX960BDP2.
                case 2: //CX960 BDP2
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0018 0018 0018 0018" +
                        " 0030 0018 0030 0018 0018 0018 0018 0018 0018 0018" +
                        " 0030 0018 0018 0018 0030 0018 0030 0018 0018 0018" +
                        " 0030 0018 0018 0018 0030 0018 0018 0018 0030 0018 0030 0018" +
                        " 0030 0240") < 0)
                        return -1;
                    CX960BDP2.delay(500);
                    if (!config.AssumeOn)
                    {
                        if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0030 0018" +
                            " 0030 0018 0030 0018 0018 0018 0030 0018 0018" +
                            " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                            " 0030 0018 0018 0018 0030 0018 0018 0018 0030" +
                            " 0018 0018 0018 0030 0018 0030 0018 0030" +
                            " 0228") < 0)
                            return -1;
                        CX960BDP2.delay(30000);
                    }
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0018 0018 0018" +
                        " 0018 0030 0018 0030 0018 0018 0018 0018 0018" +
                        " 0018 0018 0030 0018 0018 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                        " 0018 0018 0030 0018 0030 0018 0030" +
                        " 0258") < 0)
                        return -1;
                    CX960BDP2.delay(6000);
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0018 0018 0018" +
                        " 0018 0030 0018 0030 0018 0030 0018 0030 0018" +
                        " 0018 0018 0030 0018 0018 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                        " 0018 0018 0030 0018 0030 0018 0030" +
                        " 0210") < 0)
                        return -1;
                    CX960BDP2.delay(20000);
                    // Same count as case 1: disc - 1 sends of this branch's stepping code.
                    for (int i = 1; i < disc; i++)
                    {
                        if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0030 0018" +
                        " 0030 0018 0018 0018 0030 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                        " 0030 0018 0018 0018 0030 0018 0018 0018 0030" +
                        " 0018 0018 0018 0030 0018 0030 0018 0030" +
                        " 01F8") < 0)
                            return -1;
                        CX960BDP2.delay(50);
                    }
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0030 0018" +
                    " 0018 0018 0030 0018 0030 0018 0018 0018 0018" +
                    " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                    " 0030 0018 0018 0018 0030 0018 0018 0018 0030" +
                    " 0018 0018 0018 0030 0018 0030 0018 0030" +
                    " 0240") < 0)
                        return -1;
                    CX960BDP2.delay(10);
                    return 0;
                // Same order again, with this branch's strings and delays called on CX960BDP3.
                case 3://CX960 BDP3
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0018 0018 0018" +
                        " 0018 0030 0018 0030 0018 0018 0018 0018 0018" +
                        " 0018 0018 0030 0018 0018 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0018 0018" +
                        " 0030 0018 0030 0018 0030 0018 0030" +
                        " 0240") < 0)
                        return -1;
                    CX960BDP3.delay(500);
                    if (!config.AssumeOn)
                    {
                        if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0030 0018 0030" +
                            " 0018 0030 0018 0018 0018 0030 0018 0018 0018" +
                            " 0018 0018 0030 0018 0018 0018 0030 0018 0030" +
                            " 0018 0018 0018 0030 0018 0018 0018 0018 0018" +
                            " 0030 0018 0030 0018 0030 0018 0030" +
                            " 0228") < 0)
                            return -1;
                        CX960BDP3.delay(30000);
                    }
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0018 0018 0018" +
                        " 0018 0030 0018 0030 0018 0018 0018 0018 0018" +
                        " 0018 0018 0030 0018 0018 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0018 0018" +
                        " 0030 0018 0030 0018 0030 0018 0030" +
                        " 0258") < 0)
                        return -1;
                    CX960BDP3.delay(6000);
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0018 0018 0018" +
                        " 0018 0030 0018 0030 0018 0030 0018 0030 0018" +
                        " 0018 0018 0030 0018 0018 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0018 0018" +
                        " 0030 0018 0030 0018 0030 0018 0030" +
                        " 0210") < 0)
                        return -1;
                    CX960BDP3.delay(20000);
                    for (int i = 1; i < disc; i++)
                    {
                        if (PlayKey("0000 0067 0000 0015 0060 0018 0030 0018 0030 0018" +
                        " 0030 0018 0018 0018 0030 0018 0030 0018 0030" +
                        " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                        " 0030 0018 0018 0018 0030 0018 0018 0018 0018" +
                        " 0018 0030 0018 0030 0018 0030 0018 0030" +
                        " 01F8") < 0)
                            return -1;
                        CX960BDP3.delay(50);
                    }
                    if (PlayKey("0000 0067 0000 0015 0060 0018 0018 0018 0030 0018" +
                    " 0018 0018 0030 0018 0030 0018 0018 0018 0018" +
                    " 0018 0018 0018 0030 0018 0018 0018 0030 0018" +
                    " 0030 0018 0018 0018 0030 0018 0018 0018 0018" +
                    " 0018 0030 0018 0030 0018 0030 0018 0030" +
                    " 0240") < 0)
                        return -1;
                    CX960BDP3.delay(10);
                    return 0;
            }
            // Reached only when chgr matched no case.
            return -1;
        }

        /// <summary>
        /// Runs the serial disc load on a background worker while this thread keeps the UI
        /// responsive. It returns -1 when the time limit expires first or the changer fails.
        /// </summary>
        public int PlaySerialChgr(int disc, byte changerDev, string port)
        {
            int retVal = 0;
            // The using block disposes the worker when the wait ends.
            using (BackgroundWorker playLongWorker = new BackgroundWorker())
            {
                playLongWorker.DoWork += new DoWorkEventHandler(playdisc_DoWork);
                playLongWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(playdisc_RunWorkerCompleted);

                playLongWorker.WorkerReportsProgress = false;
                playLongWorker.WorkerSupportsCancellation = true;
                // A WinForms timer raises Tick on this thread through the message loop. That is
                // why the wait below keeps calling DoEvents; without it the tick could not fire
                // and the limit would never apply.
                System.Windows.Forms.Timer toLongTimer = new System.Windows.Forms.Timer();
                toLongTimer.Tick += new EventHandler(toolong_Tick);
                // 45000 ms is the longest this call waits for the background serial work, counted
                // from just before the worker starts: longer than the worker's 35 s power-on wait
                // and the exchanges around it.
                toLongTimer.Interval = 45000;
                toLongTimer.Start();
                // playdisc_DoWork unpacks these slots by index, so this order must match it. Its
                // unboxing casts need these exact types: an int in slots 0 and 3 and a byte in
                // slot 1.
                object[] args = new object[] { retVal, changerDev, port, disc };
                playLongWorker.RunWorkerAsync(args);
                // Polls until the worker finishes. DoEvents lets the timer tick and other UI
                // messages run between checks.
                while (playLongWorker.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                    // The tick handler stops the timer, so Enabled turning false means the 45
                    // second limit ran out. That is reported as -1.
                    if (!toLongTimer.Enabled)
                    {
                        retVal = -1;
                        break;
                    }
                }
                // retVal is still 0 only when the loop ended because the worker finished, so the
                // worker's result is read from slot 0. After a timeout the -1 stands.
                if (retVal == 0) retVal = (int)args[0];
            }
            return retVal;
        }

        /// <summary>
        /// Left empty: the result reaches the caller through the shared argument array, not
        /// e.Result.
        /// </summary>
        private void playdisc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        #endregion "Class Members"
        /// <summary>
        /// Runs on the worker thread, so its long sleeps do not stall the UI. It opens the port at
        /// 9600 baud, 8 data bits, no parity and one stop bit. It then picks one of two paths from
        /// the model-name reply before it asks for the disc.
        /// </summary>
        private void playdisc_DoWork(object sender, DoWorkEventArgs e)
        {
            // Every path below assigns result, so this seed is always replaced before it is
            // written back.
            int result = (int)((object[])e.Argument)[0];
            MelvoVan.RS232Comm rs232comm = new MelvoVan.RS232Comm();
            rs232comm.changerDev = (byte)((object[])e.Argument)[1];
            rs232comm.baudrate = 9600;
            rs232comm.databits = 8;
            rs232comm.parity = System.IO.Ports.Parity.None;
            rs232comm.portname = (string)((object[])e.Argument)[2];
            rs232comm.stopbits = System.IO.Ports.StopBits.One;
            string modelnum = "";
            // If init_sony reports failure, nothing is sent and the result is -1.
            if (rs232comm.init_sony())
            {
                modelnum = rs232comm.send_GET_MODEL_NAME();
                // An empty model name leads to POWER_SET(1) and a 35 second sleep before the name
                // is asked for again. That second reply is not checked, and the disc request goes
                // ahead either way.
                if (modelnum == "")
                {
                    rs232comm.send_POWER_SET(1);
                    Thread.Sleep(35000);
                    modelnum = rs232comm.send_GET_MODEL_NAME();
                }
                else
                {
                    // A non-empty reply takes the other path: STOP, then a 6 second wait before
                    // the disc request.
                    rs232comm.send_STOP();
                    Thread.Sleep(6000);
                }
                // Slot 3 must hold a boxed int, or this cast throws.
                int discnum = (int)((object[])e.Argument)[3];
                // Only the disc number varies here; the other three arguments are always 0.
                if (rs232comm.send_DISC_DIRECT_SET(discnum, 0, 0, 0))
                {
                    result = 0;
                }
                else
                {
                    result = -1;
                    // The notification is shown only for this failure, not when init_sony fails.
                    LoadDVD.DVDProfilerAPI.ShowNotification("Sony Changer Not Available", "I/O Error");
                }
            }
            else result = -1;
            // The result goes back in the seed's slot, where PlaySerialChgr reads it.
            ((object[])e.Argument)[0] = result;
        }
        /// <summary>
        /// Stopping the timer in its first tick makes it fire at most once. It also turns Enabled
        /// false, which is the signal PlaySerialChgr polls for.
        /// </summary>
        private void toolong_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer tt = (System.Windows.Forms.Timer)sender;
            tt.Stop();
        }

    }

    #endregion "Class LoadDVD"
}
