using System;
using System.Runtime.InteropServices;

/// <summary>
/// This class wraps the Win32 SetConsoleCtrlHandler call and allows a delegate
/// to be given which will be called whenever a Console control is performed.
/// This allows you to cleanly shutdown a console application at the users request.
/// </summary>
public class Win32ConsoleCtrlHandler
{
	/// <summary>
	/// Console control event types.
	/// </summary>
	public enum CtrlTypes:int
	{		
        /// <summary>
        /// Values follow the Win32 console control codes; 3 and 4 are not used, so logoff is set to
        /// 5 explicitly.
        /// </summary>
        CTRL_C_EVENT = 0,
        CTRL_BREAK_EVENT,
        CTRL_CLOSE_EVENT,
        CTRL_LOGOFF_EVENT = 5,
        CTRL_SHUTDOWN_EVENT
	}

    /// <summary>
    /// Callback invoked for a console control event.
    /// </summary>
    public delegate bool HandlerRoutine(CtrlTypes CtrlType);
    /// <summary>
    /// The delegate passed here must stay referenced for as long as it is registered, or the
    /// garbage collector may free it while native code still calls it.
    /// </summary>
    [DllImport("Kernel32")]
    public static extern bool SetConsoleCtrlHandler(
        HandlerRoutine Handler,
        bool Add);
}
