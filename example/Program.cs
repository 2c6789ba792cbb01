/*
 * Sends one line of text plus a newline to a network printer given by address, port and text
 * arguments, then cuts the paper, going through init, connect, write, instruction, close and
 * service shutdown in that order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace JsPrinter.Example
{
    // Prints a line on a network printer: example ADDRESS PORT TEXT.
    class Program
    {
        static void Main(string[] args)
        {
            Wrapper.SOCKADDR_IN addr = new Wrapper.SOCKADDR_IN { sin_family = (byte)AddressFamily.InterNetwork, sin_zero = new byte[8] };
            // The port must be in network byte order, so on a little-endian host 9100 (0x238C) is
            // stored as 0x8C23.
            addr.sin_port = (ushort)IPAddress.HostToNetworkOrder((short)ushort.Parse(args[1]));
            // Reading the address bytes in machine order leaves them in network order in memory.
            addr.sin_addr = BitConverter.ToUInt32(IPAddress.Parse(args[0]).GetAddressBytes());
            IntPtr socket = IntPtr.Zero;
            string text = args[2] + "\n";
            Wrapper.InitNetSev();
            if (Wrapper.ConnectNetPort(ref socket, addr, new Wrapper.TIMEVAL { tv_sec = 3 }) != 0)
            {
                Console.WriteLine("Not printed: the connect failed");
            }
            else
            {
                Wrapper.WriteToNetPort(ref socket, new StringBuilder(text), (uint)Encoding.UTF8.GetByteCount(text));
                // The test's bytes show that cut mode 66 emits GS V 66 followed by the second
                // value, which is 0 here.
                Wrapper.SendInstruction(EnPrinterPort.PP_NET, socket, EnPrinterInstruction.PI_SeletCutModeAndCutPaper, 66, 0, 0, 0);
                Wrapper.CloseNetPor(ref socket);
                Console.WriteLine("Printed");
            }
            Wrapper.CloseNetServ();
        }
    }
}
