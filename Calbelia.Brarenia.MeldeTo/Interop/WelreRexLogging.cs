using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo.Interop
{
	public class WelreRexLogging
	{
		/// <summary>
		/// From this call on the native side asks the factory for a log per category and writes to
		/// it, so the factory must stay alive as long as the library is loaded.
		/// </summary>
		[DllImport("WelreRexLogging.dll", EntryPoint = "SetMeldeToLogFactory")]
		public static extern LNRESULT SetMeldeToLogFactory(
			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToLogFactory logFactory
		);
	}
}
