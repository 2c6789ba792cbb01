/* Stand-in for the printer maker's JsPrinterDll.dll: the calls src/Wrapper.cs declares, done with
 * POSIX sockets and files. A port handle is the file descriptor. */
#include <fcntl.h>
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/socket.h>
#include <netinet/in.h>
#include <termios.h>
#include <unistd.h>

typedef struct { unsigned char sin_len, sin_family; unsigned short sin_port; unsigned int sin_addr; unsigned char sin_zero[8]; } SOCKADDR_IN;
typedef struct { int tv_sec, tv_usec; } TIMEVAL;

/* No socket service to start or stop on POSIX. */
int InitNetSev(void) { return 1; }
int CloseNetServ(void) { return 1; }

int ConnectNetPort(intptr_t *lpSocket, SOCKADDR_IN a, TIMEVAL t)
{
    struct sockaddr_in sa = { .sin_family = AF_INET, .sin_port = a.sin_port, .sin_addr.s_addr = a.sin_addr };
    struct timeval tv = { t.tv_sec, t.tv_usec };
    int s = socket(AF_INET, SOCK_STREAM, 0);
    if (s < 0) return -1;
    /* Linux bounds connect(), and later sends, by the send timeout. */
    setsockopt(s, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
    if (connect(s, (struct sockaddr *)&sa, sizeof sa) < 0) { close(s); return -1; }
    *lpSocket = s;
    return 0;
}

int WriteToNetPort(intptr_t *lpSocket, const char *buf, unsigned size) { return write(*lpSocket, buf, size); }

/* One write, read and close for every port's handle, exported below under each port's names. */
static int put(intptr_t h, const char *buf, unsigned size, unsigned *done)
{
    ssize_t n = write(h, buf, size);
    if (n >= 0) *done = n;
    return n >= 0;
}

static int get(intptr_t h, char *buf, unsigned size, unsigned *done)
{
    ssize_t n = read(h, buf, size);
    if (n >= 0) buf[n] = 0, *done = n;
    return n >= 0;
}

static int shut(intptr_t h) { return close(h) == 0; }

#define AS(helper) __attribute__((alias(#helper)))
__typeof__(put) WriteUsb AS(put), WriteLpt AS(put), WriteCom AS(put);
__typeof__(get) ReadUsb AS(get), ReadCom AS(get);
__typeof__(shut) CloseUsb AS(shut), CloseLpt AS(shut), CloseCom AS(shut);

int ReadFromNetPort(intptr_t *lpSocket, char *buf, unsigned size) { unsigned n; return get(*lpSocket, buf, size, &n) ? (int)n : -1; }
int CloseNetPor(intptr_t *lpSocket) { return shut(*lpSocket); }

/* The W forms get UTF-16, as .NET marshals LPWStr. */
static void narrow(const unsigned short *w, char *name, size_t size)
{
    char *in = (char *)w;
    size_t left = 0, room = size - 1;
    while (w[left / 2]) left += 2;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    iconv(cd, &in, &left, &name, &room);
    iconv_close(cd);
    *name = 0;
}

intptr_t OpenUsb(void)
{
    const char *path = getenv("JSPRINTER_USB");
    return open(path ? path : "/dev/usb/lp0", O_RDWR);
}

intptr_t OpenLptA(const char *name) { return open(name, O_WRONLY); }

intptr_t OpenLptW(const unsigned short *name) { char s[4096]; narrow(name, s, sizeof s); return OpenLptA(s); }

intptr_t OpenComA(const char *name, unsigned baudRate)
{
    struct termios t;
    int fd = open(name, O_RDWR | O_NOCTTY);
    if (fd >= 0 && isatty(fd) && tcgetattr(fd, &t) == 0)
    {
        cfmakeraw(&t);
        cfsetspeed(&t, baudRate);
        tcsetattr(fd, TCSANOW, &t);
    }
    return fd;
}

intptr_t OpenComW(const unsigned short *name, unsigned baudRate) { char s[4096]; narrow(name, s, sizeof s); return OpenComA(s, baudRate); }

/* ESC/POS command per EnPrinterInstruction, in its order, and how many parameters follow. */
static const unsigned char commands[][3] = {
    { 0x1D, 'V', 2 }, { 0x1B, '!', 1 }, { 0x1D, '/', 1 }, { 0x1B, 'p', 3 }, { 0x1B, 'B', 2 }, { 0x1B, 'C', 3 }
};

int SendInstruction(int port, intptr_t h, int instr, int p1, int p2, int p3, int p4)
{
    if (instr < 0 || instr > 5) return 0;
    unsigned char cmd[5] = { commands[instr][0], commands[instr][1], p1, p2, p3 };
    /* GS V takes n only in modes 65 and 66. */
    int n = 2 + commands[instr][2] - (instr == 0 && p1 != 65 && p1 != 66);
    return write(h, cmd, n) == n;
}
