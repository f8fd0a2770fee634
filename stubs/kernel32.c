/*
 * Stand-in for the Windows system library Kernel32, which this platform does not have.
 * Built into libKernel32.so, where Mono finds it for [DllImport("Kernel32")].
 * It holds SetConsoleCtrlHandler only. Console control events come from signals: SIGINT is
 * CTRL_C_EVENT (0), SIGHUP CTRL_CLOSE_EVENT (2) and SIGTERM CTRL_SHUTDOWN_EVENT (6).
 * The signal handler only writes the signal to a pipe; a thread of this library reads it and,
 * on a thread of its own that then ends, calls the registered handlers, the last registered
 * first, until one returns nonzero. When none does, the signal gets the action it had before,
 * so the process ends as it would have without handlers.
 * Mono's console replaces the SIGINT action when it starts reading a terminal; the thread puts
 * its own action back, keeping Mono's as the one before.
 */
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef int (*HandlerRoutine)(unsigned int ctrlType);

#define MAX_HANDLERS 64
#define SIGNAL_COUNT 3

static const int signals[SIGNAL_COUNT] = { SIGINT, SIGHUP, SIGTERM };
static const unsigned int ctrlTypes[SIGNAL_COUNT] = { 0, 2, 6 };
static struct sigaction previousActions[SIGNAL_COUNT];

static HandlerRoutine handlers[MAX_HANDLERS];
static int handlerCount;
static pthread_mutex_t handlersLock = PTHREAD_MUTEX_INITIALIZER;
static int eventPipe[2] = { -1, -1 };

static void on_signal(int sig)
{
	unsigned char code = (unsigned char)sig;
	int savedErrno = errno;
	ssize_t written = write(eventPipe[1], &code, 1);
	(void)written;
	errno = savedErrno;
}

/* Puts this library's action on each signal whose action is another, keeping that one. */
static void catch_signals(void)
{
	struct sigaction action;
	int i;
	memset(&action, 0, sizeof action);
	action.sa_handler = on_signal;
	action.sa_flags = SA_RESTART;
	sigemptyset(&action.sa_mask);
	for (i = 0; i < SIGNAL_COUNT; i++)
	{
		struct sigaction current;
		sigaction(signals[i], NULL, &current);
		if (current.sa_handler != on_signal)
			sigaction(signals[i], &action, &previousActions[i]);
	}
}

/* Calls the handlers for one signal, on a thread that ends after, so that Mono does not keep it. */
static void *call_handlers(void *signalIndex)
{
	HandlerRoutine called[MAX_HANDLERS];
	int i = (int)(intptr_t)signalIndex, count, handled = 0;

	pthread_mutex_lock(&handlersLock);
	count = handlerCount;
	memcpy(called, handlers, count * sizeof called[0]);
	pthread_mutex_unlock(&handlersLock);

	while (!handled && count > 0)
		handled = called[--count](ctrlTypes[i]);
	if (!handled)
	{
		sigaction(signals[i], &previousActions[i], NULL);
		kill(getpid(), signals[i]);
	}
	return NULL;
}

static void *dispatch_events(void *unused)
{
	unsigned char sig;
	struct pollfd events = { 0, POLLIN, 0 };
	(void)unused;
	events.fd = eventPipe[0];
	for (;;)
	{
		pthread_t thread;
		int i;
		ssize_t n;
		if (poll(&events, 1, 200) == 0)
		{
			catch_signals();
			continue;
		}
		n = read(eventPipe[0], &sig, 1);
		if (n < 0 && errno == EINTR)
			continue;
		if (n != 1)
			return NULL;

		for (i = 0; i < SIGNAL_COUNT - 1 && signals[i] != sig; i++)
			;
		if (pthread_create(&thread, NULL, call_handlers, (void *)(intptr_t)i) == 0)
			pthread_join(thread, NULL);
	}
}

/* Starts the event thread and catches the signals; called once, under handlersLock. */
static int start_events(void)
{
	pthread_t thread;
	if (pipe(eventPipe) != 0)
		return 0;
	catch_signals();
	if (pthread_create(&thread, NULL, dispatch_events, NULL) != 0)
		return 0;
	pthread_detach(thread);
	return 1;
}

int SetConsoleCtrlHandler(HandlerRoutine handler, int add)
{
	int ok = 0, i;
	pthread_mutex_lock(&handlersLock);
	if (add)
	{
		if ((eventPipe[0] >= 0 || start_events()) && handlerCount < MAX_HANDLERS)
		{
			handlers[handlerCount++] = handler;
			ok = 1;
		}
	}
	else
	{
		for (i = handlerCount - 1; i >= 0 && !ok; i--)
		{
			if (handlers[i] == handler)
			{
				memmove(&handlers[i], &handlers[i + 1], (handlerCount - i - 1) * sizeof handlers[0]);
				handlerCount--;
				ok = 1;
			}
		}
	}
	pthread_mutex_unlock(&handlersLock);
	return ok;
}
