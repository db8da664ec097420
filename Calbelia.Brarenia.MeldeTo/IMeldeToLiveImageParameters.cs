/*
 * Read-only COM description of a requested still image: its resolution, quality, MIME type and the
 * rectangle bounding the image.
 */
using System.Runtime.InteropServices;
using Calbelia.Brarenia.MeldeTo.Util;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("DD8CA745-ED06-46b5-A527-7130BFD8DEDD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToLiveImageParameters
    {
        MeldeToSize Resolution { get; }
        int Quality { get; }
        string MimeType { get; }
        MeldeToRectangle ImageBounds { get; }
    }
}
