/*
 * Carries a storage space result as completed-async event data. The constructor always reports no
 * error, no cancellation and no user state, and wraps the three byte counts in a StorageSpace.
 */
using System.ComponentModel;
using Syriren.Core.Types;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// The gateway's answer to a storage space request.
	/// </summary>
	public class GetStorageSpaceEventArgs : AsyncCompletedEventArgs
	{
		private StorageSpace m_availableStorageSpace;
		private byte[] m_authChallenge;

		public GetStorageSpaceEventArgs(long totalBytes, long protectedBytes, long unprotectedBytes, byte[] authChallenge)
			: base(null, false, null)
		{
			m_availableStorageSpace = new StorageSpace(totalBytes, protectedBytes, unprotectedBytes);
			// The challenge array is kept by reference, as passed.
			m_authChallenge = authChallenge;
		}

		public StorageSpace AvailableStorageSpace
		{
			get { return m_availableStorageSpace; }
		}

		public byte[] AuthChallenge
		{
			get { return m_authChallenge; }
		}
	}
}
