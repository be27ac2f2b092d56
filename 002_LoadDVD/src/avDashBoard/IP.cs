/*
 * Runs a one-line request and reply TCP server on the loopback address and a matching sender.
 * StartServer first calls StopServer, then binds a listener and starts the service threads; each
 * thread accepts a connection, reads one line, passes it with the DVD currently shown in the
 * profiler to the engine's button-code handler, writes back that handler's answer or ERR, and
 * closes the connection. The listener, the threads and the running flag are static and shared, so
 * a server restart has to go through StopServer. Send is the client side: it opens a connection
 * when needed, writes one line, and closes the connection.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using avDashBoard;
using LoadDVD;

namespace avDashBoard
{
    class IP
    {
        /// <summary>
        /// Sizes the thread array; with 1, requests are served one after another.
        /// </summary>
        private const int LIMIT = 1; //Set the number of threads

        private static TcpListener listener;
        private static TcpClient client;
        /// <summary>
        /// Never assigned in this class, so every request is handled with disc 0.
        /// </summary>
        private static int disc = 0;

        /// <summary>
        /// Read by each service loop and cleared by StopServer; the loop checks it only between
        /// connections.
        /// </summary>
        public static bool running = false;
        private static Valsafen.DVDProfilerPlugin.IDVDInfo dvdid;

        private static Thread[] threads = new Thread[LIMIT];

        private static RunLog runlog = new RunLog();

        /// <summary>
        /// Bound to loopback, so only programs on the same machine can connect.
        /// </summary>
        public static IPAddress ipaddress = new IPAddress(new byte[] { 127, 0, 0, 1 });

        internal static void StartServer(int port)
        {
            // Releases any earlier listener and threads before binding, so calling StartServer
            // twice does not leave two servers.
            StopServer();
            listener = new TcpListener(ipaddress, port);
            listener.Start();
            running = true;
            for (int i = 0; i < LIMIT; i++) //Create the service threads.
            {
                Thread t = new Thread(new ThreadStart(Service));
                t.Start();
                threads[i] = t;
            }
        }

        /// <summary>
        /// The stored client is reused by the next Send.
        /// </summary>
        internal static void StartClient(string server, int port)
        {
            client = new TcpClient(server, port);
        }

        internal static void StopServer()
        {
            // Interrupt only affects a thread that is sleeping or waiting; a thread blocked in
            // AcceptSocket is ended by the listener.Stop below.
            foreach (Object o in threads)
            { 
                Thread t = (Thread)o;
                if ( t != null)
                        if (t.IsAlive)
                        {
                            try
                            {
                                t.Interrupt(); // Stop accepting connections
                                running = false;
                                Thread.Sleep(100);
                            }
                            catch (ThreadInterruptedException) { }
                        }
                        else
                        {
                            running = false;
                            Thread.Sleep(100);
                        }
            }
            if (listener != null)
            {
                // Makes a pending AcceptSocket throw; the service loop's empty catch takes it,
                // sees running false and ends.
                listener.Stop(); // Stop listening for connections
                listener = null;
            }
            // Waits for that, or a StartServer right after would set running again and leave the
            // old thread serving the new listener with its interrupt still pending.
            foreach (Thread t in threads) if (t != null) t.Join(1000);
        }

        internal static void Service()
        {
            // If the read or the engine call throws, the reply is ERR.
            string message = "";
            string response = "OK";
            while (running)
            {
                Socket soc = null;
                try
                {
                    // Blocks until a client connects.
                    soc = listener.AcceptSocket();

                    // Configure the socket.
                    soc.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 2000); // 2 second timeout
                    soc.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true); // Reuse the address

                    // Grab a stream of the request data.
                    Stream stream = new NetworkStream(soc);
                    // Reader and writer share one stream; AutoFlush sends each reply at once
                    // instead of holding it in the buffer.
                    StreamReader sr = new StreamReader(stream);
                    StreamWriter sw = new StreamWriter(stream);
                    sw.AutoFlush = true;
                    // Receive the message from the client.
                    try
                    {
                        // With the 2 second timeout, a client that connects and sends nothing
                        // makes this throw, and it is answered ERR.
                        message = sr.ReadLine();
                        avEngine.PluginMode = true;
                        dvdid = LoadDVD.LoadDVD.DVDProfilerAPI.GetDisplayedDVD();
                        LoadDVD.LoadDVD.avengine.dvdid = dvdid;
                        // Set before processing and cleared after the catch, so it is cleared
                        // whether processing succeeded or failed.
                        LoadDVD.LoadDVD.FromExternal = true;
                        LoadDVD.LoadDVD.avengine.ProcessButtonCodes(message, dvdid, disc, out response);
                    }
                    catch (Exception ex)
                    {
                        runlog.LogMsg("Server error: " + ex.Message, true);
                        response = "ERR";
                    }
                    LoadDVD.LoadDVD.FromExternal = false;
                    // If the client has already gone, this throws and the outer catch drops the
                    // connection.
                    sw.WriteLine(response);
                }
                catch
                {
                }
                // The connection carries one line each way, so it is closed once answered.
                if (soc != null) soc.Close();
            }
        }

        internal static void Send(string message, string server, int port)
        {
            try
            {
                // Opens the connection on first use; if that fails, it logs and returns without
                // sending.
                if (client == null)
                {
                    try
                    {
                        client = new TcpClient(server, port);
                    }
                    catch (Exception)
                    {
                        runlog.LogMsg("Server not found.", true);
                        return;
                    }
                }
                // A client that is no longer connected, such as one closed by an earlier Send, is
                // replaced; a failure here goes to the outer catch.
                if (!client.Connected)
                {
                    client = new TcpClient(server, port);
                }

                try
                {
                    Stream stream = client.GetStream();
                    StreamWriter sw = new StreamWriter(stream);
                    sw.AutoFlush = true;
                    sw.WriteLine(message);
                    // Only writes; the server's reply line is never read.
                    sw.Close();
                    stream.Close();
                }
                catch (Exception ex)
                {
                    runlog.LogMsg("Can't connect: " + ex.Message, true);
                }
                // Closed after every message, matching the server, which answers one line per
                // connection.
                client.Close();
            }
            catch (Exception ex)
            {
                runlog.LogMsg("Send error: " + ex.Message, true);
            }

        }
    }
}
