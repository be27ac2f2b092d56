using System;
using System.Net.Sockets;

namespace MelvoVan
{
    /// <summary>
    /// The Sony CX7000ES reached over TCP/IP: RS232Comm's commands and frames, sent to portname,
    /// the changer list's connect value "host:port", instead of a serial port. Like a serial
    /// frame, each frame opens its own connection and waits up to a second for the acknowledgement.
    /// </summary>
    public class CISIP : RS232Comm
    {
        private TcpClient Connect()
        {
            int colon = portname.IndexOf(":");
            TcpClient client = new TcpClient(portname.Substring(0, colon), Int32.Parse(portname.Substring(colon + 1)));
            client.ReceiveTimeout = 1000;
            return client;
        }

        /// <summary>
        /// Reports whether the changer accepts a connection.
        /// </summary>
        internal override Boolean init_sony()
        {
            try
            {
                using (Connect()) return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends one frame, its last byte set to the checksum as on the serial line, and returns
        /// true only if the reply starts with the acknowledgement 0xFD.
        /// </summary>
        internal override Boolean simple_send_ack(byte[] buf)
        {
            int crc = 0;
            for (int i = 1; i < buf[1] + 2; i++) crc += buf[i];
            buf[buf[1] + 2] = (byte)-crc;
            try
            {
                using (TcpClient client = Connect())
                {
                    NetworkStream stream = client.GetStream();
                    stream.Write(buf, 0, buf.Length);
                    return stream.ReadByte() == 0xfd;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
