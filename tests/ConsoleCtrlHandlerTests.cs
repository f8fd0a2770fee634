/*
 * Checks that a handler registered with Win32ConsoleCtrlHandler gets CTRL_C_EVENT when the process
 * receives SIGINT from kill, and that it can be removed once but not twice.
 */
using System.Diagnostics;
using System.Threading;
using Xunit;

public class ConsoleCtrlHandlerTests
{
	[Fact]
	public void RegisteredHandlerGetsCtrlCOnSigint()
	{
		ManualResetEvent called = new ManualResetEvent(false);
		// Starts at CTRL_BREAK_EVENT so the final check passes only if the handler overwrote it.
		Win32ConsoleCtrlHandler.CtrlTypes received = Win32ConsoleCtrlHandler.CtrlTypes.CTRL_BREAK_EVENT;
		Win32ConsoleCtrlHandler.HandlerRoutine handler = ctrlType =>
		{
			received = ctrlType;
			called.Set();
			return true;
		};

		Assert.True(Win32ConsoleCtrlHandler.SetConsoleCtrlHandler(handler, true));
		Process.Start("kill", "-INT " + Process.GetCurrentProcess().Id).WaitForExit();
		Assert.True(called.WaitOne(5000));
		Assert.Equal(Win32ConsoleCtrlHandler.CtrlTypes.CTRL_C_EVENT, received);

		Assert.True(Win32ConsoleCtrlHandler.SetConsoleCtrlHandler(handler, false));
		Assert.False(Win32ConsoleCtrlHandler.SetConsoleCtrlHandler(handler, false));
	}
}
