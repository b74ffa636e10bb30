/*
 * Stand-in for the modem lines (RTS, DTR, ...), the parity and the 5, 6 and 7 bit character
 * sizes that a Linux pseudo-terminal does not have. Loaded with LD_PRELOAD. It wraps ioctl: only when the real
 * TIOCMGET or TIOCMSET fails with ENOTTY does it answer from a value remembered per file
 * descriptor, so SerialPort.Open and RtsEnable work on a virtual port. It wraps tcsetattr: only
 * when the real call refuses a character size or parity with EINVAL does it set the line to 8 bits
 * and no parity, so choosing data bits and parity works there too. Real serial ports are untouched.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

static int lines[1024];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && fd >= 0 && fd < 1024
        && (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = lines[fd];
        else
            lines[fd] = *(int *)arg;
        return 0;
    }
    return result;
}

int tcsetattr(int fd, int action, const struct termios *attributes)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct termios plain;
    int result;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    result = real_tcsetattr(fd, action, attributes);
    if (result == -1 && errno == EINVAL) {
        plain = *attributes;
        plain.c_cflag = (plain.c_cflag & ~(CSIZE | PARENB | PARODD)) | CS8;
        result = real_tcsetattr(fd, action, &plain);
    }
    return result;
}
