namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	/// This is the common interface that all server shells will inherit from.
	/// Any server (LVServer, OTE_Server, TRE_Server) that implements the interface
	/// IServerHost must be housed within an instance of a shell that inherits from
	/// this interface.
	/// The server must also inherit from IServerHost.
	/// </summary>
	public interface IServerHostShell
	{
		/// <summary>
		/// Called to shut down the shell that houses a server.
		/// </summary>
		void StopShell();
	}
}
