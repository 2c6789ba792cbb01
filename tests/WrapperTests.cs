/*
 * Drives the Wrapper's network, USB, COM and LPT calls against a loopback TCP listener and
 * temporary files, checking the bytes that arrive on the far side and the replies read back. The
 * USB test chooses its file through the JSPRINTER_USB environment variable, which it sets with
 * libc's setenv.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;
using static JsPrinter.EnPrinterInstruction;
using static JsPrinter.Wrapper;

namespace JsPrinter.Tests
{
    public class WrapperTests
    {
        // .NET's SetEnvironmentVariable does not reach the native getenv on Linux.
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Receives the byte-count argument of the USB, COM and LPT reads and writes; the tests
        /// never check its value.
        /// </summary>
        uint count;

        /// <summary>
        /// Sends through the LPT port type and gives true only for SF_Success.
        /// </summary>
        static bool Send(IntPtr port, EnPrinterInstruction instr, int p1, int p2 = 0, int p3 = 0)
        {
            return SendInstruction(EnPrinterPort.PP_LPT, port, instr, p1, p2, p3, 0) == EnStateFlag.SF_Success;
        }

        [Fact]
        public void NetworkPrinterGetsDataAndAnswersUntilItStops()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SOCKADDR_IN addr = new SOCKADDR_IN { sin_family = (byte)AddressFamily.InterNetwork, sin_zero = new byte[8], sin_addr = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes()) };
            addr.sin_port = (ushort)IPAddress.HostToNetworkOrder((short)((IPEndPoint)listener.LocalEndpoint).Port);
            IntPtr socket = IntPtr.Zero;
            Assert.True(InitNetSev());
            Assert.Equal(0, ConnectNetPort(ref socket, addr, new TIMEVAL { tv_sec = 2 }));
            // ConnectNetPort can return before this accept because the listener's backlog
            // completes the connection.
            Socket peer = listener.AcceptSocket();
            Assert.Equal(3, WriteToNetPort(ref socket, new StringBuilder("ab "), 3));
            Assert.Equal(2, WriteToNetPort(ref socket, new StringBuilder("cd"), 2));
            Assert.Equal(EnStateFlag.SF_Success, SendInstruction(EnPrinterPort.PP_NET, socket, PI_SelectPrintMode, 8, 0, 0, 0));
            byte[] got = new byte[8];
            // The eight bytes are the five data bytes followed by ESC ! 8 for print mode 8.
            new NetworkStream(peer).ReadExactly(got);
            Assert.Equal("ab cd\x1B!\x08", Encoding.ASCII.GetString(got));
            peer.Send(got, 2, SocketFlags.None);
            StringBuilder reply = new StringBuilder(8);
            // The peer sent back only two bytes, so the read returns 2 even though the buffer
            // holds 8.
            Assert.Equal(2, ReadFromNetPort(ref socket, reply, 8));
            Assert.Equal("ab", reply.ToString());
            Assert.True(CloseNetPor(ref socket) && CloseNetServ());
            listener.Stop();
            // With the listener stopped, nothing accepts the connection, so the connect reports
            // -1.
            Assert.Equal(-1, ConnectNetPort(ref socket, addr, new TIMEVAL { tv_sec = 2 }));
        }

        [Fact]
        public void UsbReadsWhatTheFileHeldAndWritesAfterIt()
        {
            setenv("JSPRINTER_USB", "/nonexistent/usb", 1);
            // A path that cannot be opened makes OpenUsb return -1.
            Assert.Equal(-1, OpenUsb());
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "R");
            setenv("JSPRINTER_USB", path, 1);
            IntPtr usb = OpenUsb();
            StringBuilder reply = new StringBuilder(8);
            Assert.True(ReadUsb(usb, reply, 8, ref count));
            Assert.Equal("R", reply.ToString());
            Assert.True(WriteUsb(usb, new StringBuilder("ab"), 2, ref count) && WriteUsb(usb, new StringBuilder("cd"), 2, ref count) && CloseUsb(usb));
            // The read consumed "R", so both writes land after it.
            Assert.Equal("Rabcd", File.ReadAllText(path));
        }

        [Fact]
        public void ComReadsTheReplyAndWritesAfterIt()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "OK");
            IntPtr com = OpenComA(path, 9600);
            StringBuilder reply = new StringBuilder(8);
            Assert.True(ReadCom(com, reply, 8, ref count));
            Assert.Equal("OK", reply.ToString());
            Assert.True(WriteCom(com, new StringBuilder("go"), 2, ref count) && CloseCom(com));
            Assert.Equal("OKgo", File.ReadAllText(path));
        }

        [Fact]
        public void LptTakesDataAndInstructionsAsEscPosBytes()
        {
            string path = Path.GetTempFileName();
            IntPtr lpt = OpenLptW(path);
            Assert.True(WriteLpt(lpt, new StringBuilder("xyz"), 3, ref count) && Send(lpt, PI_SeletCutModeAndCutPaper, 66, 5) && Send(lpt, PI_SeletCutModeAndCutPaper, 1, 5)
                && Send(lpt, PI_SelectPrintMode, 8) && Send(lpt, PI_PrintDownLoadedBMP, 3) && Send(lpt, PI_GenerateDrawerPlse, 0, 25, 250)
                && Send(lpt, PI_PrintSingleBeeper, 2, 4) && Send(lpt, PI_PrintSingleBeeperAndAlarmLightFlashes, 1, 2, 3));
            // Instruction value 6 fails and, as the hex below shows, writes nothing.
            Assert.False(Send(lpt, (EnPrinterInstruction)6, 0));
            Assert.True(CloseLpt(lpt));
            Assert.False(Send(lpt, PI_SelectPrintMode, 0));
            // In the hex, 78797A is "xyz"; cut mode 66 with 5 gives 1D564205, while mode 1 drops
            // the 5; 1D2F03 is bitmap 3; drawer 0,25,250 gives 1B700019FA; the beepers give
            // 1B420204 and 1B43010203.
            Assert.Equal("78797A1D5642051D56011B21081D2F031B700019FA1B4202041B43010203", Convert.ToHexString(File.ReadAllBytes(path)));
        }
    }
}
