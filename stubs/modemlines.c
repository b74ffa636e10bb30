/*
 * Stand-in for the modem lines (RTS, DTR, ...) that a Linux pseudo-terminal does not have.
 * Loaded with LD_PRELOAD. It wraps ioctl: only when the real TIOCMGET or TIOCMSET fails with
 * ENOTTY does it answer from a value remembered per file descriptor, so SerialPort.Open and
 * RtsEnable work on a virtual port. Real serial ports are untouched.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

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
