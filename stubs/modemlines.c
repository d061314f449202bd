/*
 * Stand-in for a serial device's modem lines, for the socat pty pair (not used on a real port).
 * An LD_PRELOAD library: where the kernel refuses a modem-line ioctl (TIOCMGET, TIOCMSET,
 * TIOCMBIS, TIOCMBIC) with ENOTTY, as it does on a pty, it keeps the DTR and RTS lines that were
 * set per descriptor and reports them with the wiring of a loopback plug: CD and DSR are held
 * while DTR is raised, CTS while RTS is raised. Every other call goes to the real ioctl.
 * Built by serial-pair.sh.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

#define MAX_FD 4096

static int lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	int *bits;
	int result;

	va_start(ap, request);
	bits = va_arg(ap, int *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, bits);
	if (result != -1 || errno != ENOTTY || fd < 0 || fd >= MAX_FD)
		return result;

	switch (request) {
	case TIOCMGET:
		*bits = lines[fd];
		if (lines[fd] & TIOCM_DTR)
			*bits |= TIOCM_CD | TIOCM_DSR;
		if (lines[fd] & TIOCM_RTS)
			*bits |= TIOCM_CTS;
		return 0;
	case TIOCMSET:
		lines[fd] = *bits & (TIOCM_DTR | TIOCM_RTS);
		return 0;
	case TIOCMBIS:
		lines[fd] |= *bits & (TIOCM_DTR | TIOCM_RTS);
		return 0;
	case TIOCMBIC:
		lines[fd] &= ~*bits;
		return 0;
	}
	return result;
}
