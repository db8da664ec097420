/*
 * Wraps a Windows Media synchronous reader COM object behind a lock so that one file at a time can
 * be opened, queried for its output formats and closed. Open closes any reader it already holds
 * before creating a new one. Close clears the reference, so Dispose and repeated Close calls do
 * nothing more. GetOutputMediaTypes needs an open file and copies each output's native media type
 * into managed structures, adding a video or wave header when the format type names one.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using SyriRen.WindowsMedia.Common;
using SyriRen.Logging;
using System.Globalization;
using System.IO;
using SyriRen.WindowsMedia.MediaTypes;

namespace SyriRen.WindowsMedia.Readers
{
    public class WMFSDKSyncReader:IDisposable
    {
        private IWMSyncReader _syncReader;
        /// <summary>
        /// Open, Close and GetOutputMediaTypes all take this lock. Open calls Close while already
        /// holding it, which works because C# locks are re-entrant on the same thread.
        /// </summary>
        private object _lock = new object(); //Used to lock calls from multiple threads. 

        #region Constructors
        public WMFSDKSyncReader()
        {

        }

        public WMFSDKSyncReader(string FileToOpen)
        {
            Open(FileToOpen);
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Close();
        }

        #endregion

        public void Open(string FileToOpen)
        {
            lock (_lock) 
            {
                // The path is checked before the current reader is closed, so a missing file
                // leaves any already open file usable.
                if (!File.Exists(FileToOpen))
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "The requested file does not exist!"));
                if (_syncReader != null)
                {
                    Close();
                }
                _syncReader = WMFSDKFunctions.CreateSyncReader(WMT_RIGHTS.WMT_RIGHT_NO_DRM);
                _syncReader.Open(FileToOpen);
            }

        }

        public void Close()
        {
            lock (_lock) 
            {
                if (_syncReader != null)
                {
                    try
                    {
                        // If the native Close throws, the exception is swallowed and _syncReader
                        // keeps its reference, so the next Open or Close calls Close on it again.
                        _syncReader.Close();
                        _syncReader = null;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #region Get output media types

        public WindowsMediaType[] GetOutputMediaTypes()
        {
            lock (_lock) 
            {
                if (_syncReader == null)
                    throw new Exception("No file is currently open.");

                uint outputCount;

                _syncReader.GetOutputCount(out outputCount);
                // An open file with zero outputs yields null rather than an empty array.
                if (outputCount < 1)
                {
                    return null;
                }

                WindowsMediaType[] mediaTypes = new WindowsMediaType[outputCount];

                for (uint i = 0; i < outputCount; i++)
                {
                    IWMOutputMediaProps props = null;
                    _syncReader.GetOutputProps(i, out props);
             

                    // The first GetMediaType call, given a null buffer, only writes the needed
                    // byte count into propsLength; the second call fills a buffer allocated at
                    // that size.
                    uint propsLength = 0;

                    // Determine the correct size of the newly created structure.
                    props.GetMediaType(IntPtr.Zero, ref propsLength);

                    IntPtr pointerMediaType = Marshal.AllocCoTaskMem((int)propsLength);

                    try
                    {


                        WM_MEDIA_TYPE structMediaType = new WM_MEDIA_TYPE();
                        props.GetMediaType(pointerMediaType, ref propsLength);
                        Marshal.PtrToStructure(pointerMediaType, structMediaType);
                      
                        // pbFormat is dereferenced here, while the unmanaged buffer is still
                        // allocated and before the finally block frees it.
                        if (structMediaType.formattype==MediaTypes.MediaTypes.WMFORMAT_VideoInfo)
                        {
                            WMVIDEOINFOHEADER VideoInfoHeader = new WMVIDEOINFOHEADER();
                            Marshal.PtrToStructure(structMediaType.pbFormat, VideoInfoHeader);
                            mediaTypes[i] = new WindowsMediaType ( structMediaType,VideoInfoHeader);
                        }
                        else
                            if (structMediaType.formattype==MediaTypes.MediaTypes.WMFORMAT_WaveFormatEx)
                            {
                                WAVEFORMATEX WaveFormatEx= new WAVEFORMATEX();
                                Marshal.PtrToStructure(structMediaType.pbFormat, WaveFormatEx);
                                mediaTypes[i] = new WindowsMediaType(structMediaType,WaveFormatEx);

                            }
                            else
                            {
                                // Other format types keep only the base media type, with no format
                                // header.
                                mediaTypes[i]= new WindowsMediaType(structMediaType);
                            }
                       
                    }
                    finally
                    {
                        // Runs even when marshalling throws, so the buffer is freed on every path.
                        Marshal.FreeCoTaskMem(pointerMediaType);
                        props = null;
                    }

                }
                return mediaTypes;
            }
        }
        #endregion


    }
}
