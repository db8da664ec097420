// Stand-in for WelreRexMedia.dll and WelreRexUtil.dll: the factories of the media objects, lists and maps the
// program asks for, and the file extension of each media recording type.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    internal static class Media
    {
        private static readonly Dictionary<MediaRecordingType, IntPtr> s_extensions = new Dictionary<MediaRecordingType, IntPtr>();

        public static LNRESULT CreateMeldeToStringList(bool threadSafe, out IntPtr list)
        {
            list = Stand.Pointer(new ItemList(null, "IMeldeToStringList").Com);
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT CreateMeldeToStringMap(bool threadSafe, out IntPtr map)
        {
            map = Stand.Pointer(Stand.For(new Map(null), "IMeldeToStringMap"));
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT CreateMeldeToLiveImageParameters(MeldeToSize resolution, int quality, string mimeType, MeldeToRectangle ptzPosition, out IntPtr parameters)
        {
            parameters = Stand.Pointer(new ImageParameters(resolution, quality, mimeType, ptzPosition).Com);
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT CreateMeldeToMediaRecordingSearchResultSet(out IntPtr resultSet)
        {
            resultSet = Stand.Pointer(new Camera.ResultSet().Com);
            return LNRESULT.LNR_S_OK;
        }

        public static LNRESULT CreateMeldeToMediaRecordingSearchFieldCollection(out IntPtr searchFields)
        {
            searchFields = Stand.Pointer(new FieldCollection().Com);
            return LNRESULT.LNR_S_OK;
        }

        /// <summary>
        /// The extension (UTF-16, kept for good) files of the type have; "media" for an unknown type.
        /// </summary>
        public static IntPtr GetMediaRecordingFileExtensionW(MediaRecordingType mediaRecordingType)
        {
            lock (s_extensions)
            {
                IntPtr extension;
                if (!s_extensions.TryGetValue(mediaRecordingType, out extension))
                {
                    s_extensions[mediaRecordingType] = extension = Marshal.StringToHGlobalUni(Extension(mediaRecordingType));
                }
                return extension;
            }
        }

        private static string Extension(MediaRecordingType type)
        {
            switch (type)
            {
                case MediaRecordingType.WMV: return "wmv";
                case MediaRecordingType.H264InMP4:
                case MediaRecordingType.MPEG4: return "mp4";
                case MediaRecordingType.QuickTime:
                case MediaRecordingType.MJPEGInMOV: return "mov";
                case MediaRecordingType.MPEG2: return "mp2";
                case MediaRecordingType.MJPEGInAVI: return "avi";
                case MediaRecordingType.H264Raw: return "h264";
                case MediaRecordingType.MJPEGRaw: return "mjpeg";
                case MediaRecordingType.TestOutput: return "txt";
                case MediaRecordingType.TS: return "ts";
            }
            return "media";
        }
    }
}
