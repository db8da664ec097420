using System;
using System.Collections.ObjectModel;
using Syriren.Core.Types.RemoteViewing;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// The videos stored online for this site.
	/// </summary>
	public class VideoCollectionEventArgs : EventArgs
	{
		private Collection<VideoFile> m_files;

		public VideoCollectionEventArgs(Collection<VideoFile> files)
		{
			m_files = files;
		}

		public Collection<VideoFile> Files
		{
			get { return m_files; }
		}
	}
}
