using System;
using System.Drawing;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// Interface to construct file system directories and file names.
    /// </summary>
    public interface IVideoFileManager
    {
        event EventHandler EnabledChanged;                // Triggered when enabled state changes.
        /// <summary>
        /// The event args carry the directory change; paths built earlier may point at the old
        /// root.
        /// </summary>
        event EventHandler<DirectoryChangedEventArgs> RootVideoDirectoryChanged;
        event EventHandler IsRootVideoDirectoryValidChanged;

        bool Enabled { get; set; }
        bool IsRootVideoDirectoryValid { get; }

        /// <summary>
        /// The path depends on the current root video directory, so do not cache it across
        /// RootVideoDirectoryChanged.
        /// </summary>
        string GetFullFilePathForVideoSegment(ICamera camera, VideoSegment segment);                         // Get full path for the given video segment.
        /// <summary>
        /// Defaults give a 320 by 240 image; callers may pass other sizes.
        /// </summary>
        Image GetThumbnailForVideoSegment(ICamera camera, VideoSegment segment, int imageWidth = 320, int imageHeight = 240);       // Get thumbnail for the given video segment.
    }
}
