using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo.Interop
{
	/// <summary>
	/// Native factories for the string collections that the other calls take and return.
	/// </summary>
	public class WelreRexUtil
	{
		[DllImport("WelreRexUtil.dll", EntryPoint = "CreateMeldeToStringList")]
		public static extern LNRESULT CreateMeldeToStringList(
			[MarshalAs(UnmanagedType.U1), In()]
				bool threadSafe,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToStringList stringList
		);

		[DllImport("WelreRexUtil.dll", EntryPoint = "CreateMeldeToStringMap")]
		public static extern LNRESULT CreateMeldeToStringMap(
			[MarshalAs(UnmanagedType.U1), In()]
				bool threadSafe,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToStringMap stringMap
		);
	}
}
