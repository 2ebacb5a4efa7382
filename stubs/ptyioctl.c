/*
 * Preload library for the BUD01 device stand-in: Mono's SerialPort sets the modem lines (DTR, RTS) when it opens
 * a port, and a pseudo-terminal refuses those ioctls with ENOTTY on this kernel. For a pseudo-terminal, this answers
 * TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC itself, keeping the lines in one value; every other call goes on to the
 * real ioctl. A poll() that waits with no timeout on one pseudo-terminal answers POLLNVAL once that descriptor has
 * been closed, as closing a port ends a pending read on Windows; Mono's SerialPort.Read then ends with a
 * TimeoutException. Every other call passes through.
 * Build: gcc -shared -fPIC -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl    Use: LD_PRELOAD=$PWD/stubs/ptyioctl.so
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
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

/* close() calls per descriptor: a reconnect may reuse the number of the descriptor that a read still waits on. */
#define MAX_FD 65536
static unsigned closes[MAX_FD];

int close(int fd)
{
    static int (*real_close)(int);
    if (!real_close)
        real_close = (int (*)(int)) dlsym(RTLD_NEXT, "close");
    if (fd >= 0 && fd < MAX_FD)
        __atomic_add_fetch(&closes[fd], 1, __ATOMIC_SEQ_CST);
    return real_close(fd);
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    if (!real_poll)
        real_poll = (int (*)(struct pollfd *, nfds_t, int)) dlsym(RTLD_NEXT, "poll");
    if (nfds != 1 || timeout >= 0 || fds->fd < 0 || fds->fd >= MAX_FD || !is_pty(fds->fd))
        return real_poll(fds, nfds, timeout);

    unsigned count = __atomic_load_n(&closes[fds->fd], __ATOMIC_SEQ_CST);
    int result;
    while ((result = real_poll(fds, 1, 100)) == 0) {
        if (__atomic_load_n(&closes[fds->fd], __ATOMIC_SEQ_CST) != count) {
            fds->revents = POLLNVAL;
            return 1;
        }
    }
    return result;
}
