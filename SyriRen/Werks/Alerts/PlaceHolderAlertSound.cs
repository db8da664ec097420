using System.Media;
using System.Windows.Forms;

namespace SyriRen.Werks.Alerts
{
	/// <summary>
	/// An alert sound that can't be played
	/// </summary>
	public class PlaceHolderAlertSound: AlertSound
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PlaceHolderAlertSound"/> class.
		/// </summary>
		/// <param name="soundId">The sound id.</param>
		/// <param name="soundDisplayName">Display name of the sound.</param>
		public PlaceHolderAlertSound(string soundId, string soundDisplayName): base(soundId, soundDisplayName)
		{
		}

		/// <summary>
		/// Always returns false
		/// </summary>
		public override bool CanPlaySound
		{
			// The base class leaves playability to each subclass; this one is listed for selection
			// but reports false so callers can tell it apart from sounds that actually play.
			get
			{
				// Constant on purpose, since the Play methods below do nothing.
				return false;
			}
		}

		/// <summary>
		/// Does nothing
		/// </summary>
		public override void PlaySync()
		{
			//Do nothing
		}
		
		/// <summary>
		/// Does nothing
		/// </summary>
		public override void PlayAsync()
		{
			//Do nothing
		}
	}
}
