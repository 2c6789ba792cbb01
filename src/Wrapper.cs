/*
 * Declares P/Invoke bindings into the native JsPrinterDll.dll library for printer connections over
 * a network socket, USB, a parallel (LPT) port and a serial (COM) port. Each transport has open,
 * write and close calls, and all but LPT also have a read call. The handle or socket from the open
 * step is passed to that transport's write, read and close calls. SendInstruction takes the same
 * handle together with an EnPrinterPort value and issues one EnPrinterInstruction command with up
 * to four integer arguments.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace JsPrinter
{
    public class Wrapper
    {
       [DllImport("JsPrinterDll.dll")]
        public static extern bool InitNetSev();

       [DllImport("JsPrinterDll.dll")]
       public static extern int ConnectNetPort(ref IntPtr lpSocket, SOCKADDR_IN pPrinterAddr, TIMEVAL lpTimeout);

       /// <summary>
       /// CharSet.Ansi marshals the StringBuilder as a single-byte ANSI buffer, and the size
       /// argument is passed separately rather than taken from the builder.
       /// </summary>
       [DllImport("JsPrinterDll.dll", CharSet = CharSet.Ansi)]
       public static extern int WriteToNetPort(ref IntPtr lpSocket, StringBuilder SendBuf,uint SendBufSize);

       /// <summary>
       /// The marshaller sizes the native receive buffer from the StringBuilder's capacity and
       /// copies the text written there back into the builder after the call.
       /// </summary>
       [DllImport("JsPrinterDll.dll", CharSet = CharSet.Ansi)]
       public static extern int ReadFromNetPort(ref IntPtr lpSocket, StringBuilder RecvBuf, uint RecvBufSize);

       [DllImport("JsPrinterDll.dll")]
       public static extern bool CloseNetPor(ref IntPtr lpSocket);

       [DllImport("JsPrinterDll.dll")]
       public static extern bool CloseNetServ();

     

       [DllImport("JsPrinterDll.dll")]
       public static extern IntPtr OpenUsb();

       [DllImport("JsPrinterDll.dll", CharSet = CharSet.Ansi)]
       public static extern bool WriteUsb( IntPtr hUsb, StringBuilder SendBuf, uint SendBufSize, ref uint lpNumberOfBytesWriten);

       [DllImport("JsPrinterDll.dll", CharSet = CharSet.Ansi)]
       public static extern bool ReadUsb(IntPtr hUsb, StringBuilder ReadBuf, uint ReadBufSize, ref uint lpNumberOfBytesRead);

       [DllImport("JsPrinterDll.dll")]
       public static extern bool CloseUsb(IntPtr hUsb);



       /// <summary>
       /// The W variant marshals the port name as UTF-16 (LPWStr), while the A variant below
       /// marshals it as ANSI (LPStr).
       /// </summary>
       [DllImport("JsPrinterDll.dll")]
       public static extern IntPtr OpenLptW([MarshalAs(UnmanagedType.LPWStr)] [In] string lpLptName);

       [DllImport("JsPrinterDll.dll")]
       public static extern IntPtr OpenLptA([MarshalAs(UnmanagedType.LPStr)] [In] string lpLptName);

       [DllImport("JsPrinterDll.dll", CharSet = CharSet.Ansi)]
       public static extern bool WriteLpt(IntPtr hLpt, StringBuilder SendBuf,uint SendBufSize, ref uint BytesWritten);

       [DllImport("JsPrinterDll.dll")]
       public static extern bool CloseLpt(IntPtr hLpt);


       [DllImport("JsPrinterDll.dll")]
       public static extern IntPtr OpenComW([MarshalAs(UnmanagedType.LPWStr)] [In] string lpCom, uint BaudRate);

       [DllImport("JsPrinterDll.dll")]
       public static extern IntPtr OpenComA([MarshalAs(UnmanagedType.LPStr)] [In] string lpCom, uint BaudRate);

       [DllImport("JsPrinterDll.dll", CharSet = CharSet.Ansi)]
       public static extern bool ReadCom(IntPtr hCom, StringBuilder ReadBuf, uint ReadBufSize, ref uint lpNumberOfBytesRead);

       [DllImport("JsPrinterDll.dll", CharSet = CharSet.Ansi)]
       public static extern bool WriteCom(IntPtr hCom, StringBuilder SendBuf,uint SendBufSize, ref uint BytesWritten);

       [DllImport("JsPrinterDll.dll")]
       public static extern bool CloseCom(IntPtr hCom);

       /// <summary>
       /// The EnPrinterPort value passed here must match the kind of handle given in portHandle.
       /// </summary>
       [DllImport("JsPrinterDll.dll")]
       public static extern EnStateFlag SendInstruction(EnPrinterPort pPort, IntPtr portHandle, EnPrinterInstruction pInstr, int parameter1, int parameter2, int parameter3, int parameter4);

    
       /// <summary>
       /// Struct fields marshal in declaration order because structs default to sequential layout.
       /// </summary>
       public struct SOCKADDR_IN
        { 
	        public byte sin_len; 
	        public   byte sin_family; 
	        public  ushort sin_port; 
	        public uint sin_addr; 
	        /// <summary>
	        /// sin_zero is marshalled inline as a fixed eight-byte array.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValArray,SizeConst=8)]
            public byte[] sin_zero;
        }

       public struct TIMEVAL
       {
           /// <summary>
           /// The timeout is split into whole seconds plus microseconds, both as 32-bit ints.
           /// </summary>
           public int tv_sec;
           public int tv_usec;
       }
     


    }

    /// <summary>
    /// The members take the implicit values 0 to 3, which cross to native code as plain integers.
    /// </summary>
    public enum EnPrinterPort
{
	PP_COM,
	PP_LPT,
	PP_USB,
	PP_NET
};

    /// <summary>
    /// The native side receives each command's ordinal (0 to 5), so reordering these members
    /// changes which command is sent.
    /// </summary>
    public enum EnPrinterInstruction
{
        PI_SeletCutModeAndCutPaper,                                                                       //-切纸控制函数
        PI_SelectPrintMode,                                       //-打印模式控制函数
        PI_PrintDownLoadedBMP,                                            //-打印下载位图指令
        PI_GenerateDrawerPlse,                                           //-打印钱箱指令
        PI_PrintSingleBeeper,                                           //-打印蜂鸣器指令
        PI_PrintSingleBeeperAndAlarmLightFlashes                        //-打印三色灯及蜂鸣器指令
};

    /// <summary>
    /// The explicit values 0 and 1 map the native integer result onto failure and success.
    /// </summary>
    public enum EnStateFlag
    {
        SF_Failed = 0,
        SF_Success = 1
    };

}
