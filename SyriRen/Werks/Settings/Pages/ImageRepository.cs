/*
 * Hands out status icons for camera action states from one cache shared by all instances, loading
 * each state's bitmap the first time it is requested. Each instance counts as one reference in
 * s_refCount. When the last one is disposed, the cached bitmaps are disposed and the cache is
 * dropped, so a later GetImage starts a fresh cache. Both item templates create one repository per
 * row and dispose it with the row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Threading;

using SyriRen.Logging;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.Settings.Pages
{
    public class ImageRepository : IDisposable
    {
        /// <summary>
        /// Stores the class-level images for the different states.
        /// </summary>
        private static Dictionary<CameraActionState, Bitmap> s_stateImages = null;

        /// <summary>
        /// Counts live repositories: the constructor increments it and Dispose decrements it.
        /// Example: two rows give a count of 2. Disposing one row leaves the images cached, and
        /// disposing the second frees them.
        /// </summary>
        private static int s_refCount = 0;
        /// <summary>
        /// Guards the creation, filling and teardown of s_stateImages.
        /// </summary>
        private static Object s_lock = new Object();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ImageRepository()
        {
            Interlocked.Increment(ref s_refCount);
        }

        /// <summary>
        /// Returns the image for the given state.
        /// Creates the dictionary of images if it doesn't already exist.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public Bitmap GetImage(CameraActionState state)
        {
            lock (s_lock)
            {
                if (s_stateImages == null)
                {
                    s_stateImages = new Dictionary<CameraActionState, Bitmap>(5);
                }

                // A state whose load yields null is still stored. It is therefore looked up only
                // once, and later requests return the cached null.
                if (!s_stateImages.ContainsKey(state))
                {
                    s_stateImages[state] = LoadImage(state);
                }
            }
            return s_stateImages[state];
        }

        /// <summary>
        /// Returns the icon image for the given state.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private Bitmap LoadImage(CameraActionState state)
        {
            switch (state)
            {
                case CameraActionState.Running:
                    return Resources.BusySmall;
                case CameraActionState.Error:
                    return Resources.Error_16x16;
                case CameraActionState.Warning:
                    return Resources.WarningHS;
                case CameraActionState.Info:
                    return Resources.Info_16x16;
                case CameraActionState.Question:
                    return Resources.Help_16x16;
                default:
                    // Default, Disabled and any other unlisted state have no icon, and callers
                    // hide the picture box when they get null.
                    return null;
            }
        }

        public void Dispose()
        {
            if (Interlocked.Decrement(ref s_refCount) == 0)
            {
                lock (s_lock)
                {
                    if (s_stateImages != null)
                    {
                        // Bitmaps that callers received from GetImage are disposed here.
                        foreach (KeyValuePair<CameraActionState, Bitmap> kvp in s_stateImages)
                        {
                            if (kvp.Value != null)
                            {
                                kvp.Value.Dispose();
                            }
                            else
                            {
                                // Null entries are the states without an icon. They are logged at
                                // Info level and written to trace, not treated as errors.
                                string messageText = string.Format(CultureInfo.InvariantCulture, "Someone requested image for state {0} but it is Null! ", kvp.Key.ToString());
                                G.WerksEventLog.Write(LogLevel.Info, messageText);
                                Trace.WriteLine(messageText);
                            }
                        }
                        s_stateImages.Clear();
                        s_stateImages = null;
                    }
                }
            }
        }
    }
}
