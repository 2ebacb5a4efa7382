/*
 * Preload library for the BUD01 device stand-in: Mono's SerialPort sets the modem lines (DTR, RTS) when it opens
 * a port, and a pseudo-terminal refuses those ioctls with ENOTTY on this kernel. For a pseudo-terminal, this answers
 * TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC itself, keeping the lines in one value; every other call goes on to the
 * real ioctl.
 * Build: gcc -shared -fPIC -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl    Use: LD_PRELOAD=$PWD/stubs/ptyioctl.so
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int lines = TIOCM_DTR | TIOCM_RTS;

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pseudo-terminal slaves have the major numbers 136 to 143. */
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    int *arg = va_arg(args, int *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *)) dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && is_pty(fd)) {
        switch (request) {
        case TIOCMGET: *arg = lines; return 0;
        case TIOCMSET: lines = *arg; return 0;
        case TIOCMBIS: lines |= *arg; return 0;
        case TIOCMBIC: lines &= ~*arg; return 0;
        }
    }
    return result;
}
