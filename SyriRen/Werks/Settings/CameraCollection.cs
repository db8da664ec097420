/*
 * Keeps a bindable list of per-camera info objects in step with the camera manager. Each manager
 * event calls Refresh, which, under m_monitor, fills a scratch list by probing every camera number
 * through the factory. It then sends CopyFromTemp to the synchronization context, which merges the
 * scratch list into this list by position. Both steps share m_tempCameras and the lock.
 * m_disposeRequests goes from 0 to 1 once in Dispose, after which refreshes stop. List-change
 * events are muted during a merge and replaced by a single reset afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using SyriRen.Logging;

namespace SyriRen.Werks.Settings
{
    public class CameraCollection<T> : BindingList<T>, ICameraCollection<T>, IDisposable
        where T: CameraInfo
    {
        /// <summary>
        /// Builds the info object for a camera; a null factory passed to the constructor falls back
        /// to DefaultFactory.
        /// </summary>
        public delegate T CameraInfoFactory(CCamera camera);

        private CameraInfoFactory m_factory;
        /// <summary>
        /// Scratch list written by Refresh and read by CopyFromTemp, both under m_monitor.
        /// </summary>
        private List<T> m_tempCameras = new List<T>(16);
        private Object m_monitor = new Object();
        /// <summary>
        /// When none is supplied, a plain SynchronizationContext is used, whose Send runs the
        /// callback inline on the calling thread.
        /// </summary>
        private SynchronizationContext m_syncContext;
        /// <summary>
        /// 0 while live and 1 after Dispose; Int64 so it can be used with Interlocked.Read and
        /// CompareExchange.
        /// </summary>
        private Int64 m_disposeRequests;
        private ICameraManager m_cameraManager;

        public CameraCollection(CameraInfoFactory factory, SynchronizationContext syncContext, Boolean deferLoad,
            ICameraManager cameraMgr = null)
        {
            m_factory = factory ?? DefaultFactory;
            m_syncContext = syncContext ?? new SynchronizationContext();
            m_cameraManager = cameraMgr ?? G.CameraMgr;
            m_cameraManager.OnAnyCameraNameChanged += CameraMgr_StateChanged;
            m_cameraManager.OnAnyCameraNumberChanged += CameraMgr_StateChanged;
            m_cameraManager.OnAnyCameraRemoved += CameraMgr_StateChanged;
            m_cameraManager.OnCameraObjectCreated += CameraMgr_StateChanged;
            m_cameraManager.OnAnyCameraDiscoveryStatusChanged += CameraMgr_StateChanged;

            // With deferLoad true, the list stays empty until Refresh is called or a manager event
            // arrives.
            if (!deferLoad)
            {
                Refresh(true);
            }
        }

        private static T DefaultFactory(CCamera camera)
        {
            // The "as T" cast gives a non-null result only when T is CameraInfo itself; subclasses
            // need a factory.
            return new CameraInfo(camera) as T;
        }

        private void CameraMgr_StateChanged(Object sender, EventArgs e)
        {
            // Every manager event leads to a non-full refresh.
            Refresh(false);
        }

        public void Refresh(bool fullRefresh)
        {
            // Stops refreshing once the app is terminating or Dispose has run.
            if (G.bAppTerminating || Interlocked.Read(ref m_disposeRequests) == 1)
            {
                return;
            }

            try
            {
                lock (m_monitor)
                {
                    m_tempCameras.Clear();
                    // Camera numbers run from 1 to C.s8MaxSyriRenCams inclusive, so the scratch
                    // list is in ascending camera-number order.
                    for (sbyte camNum = 1; camNum <= C.s8MaxSyriRenCams; ++camNum)
                    {
                        // Reads from m_cameraManager, the same manager whose events are observed.
                        CCamera camera = m_cameraManager.CameraNumber2Camera(camNum) as CCamera;
                        if (camera != null)
                        {
                            m_tempCameras.Add(m_factory(camera));
                            G.WerksEventLog.Write(Logging.LogLevel.Debug, string.Format("Camera added to CameraCollection: {0} {1}", camera.s8CameraNumber.ToString(), camera.strCamNameNotNullOrEmpty));
                        }
                    }
                }

                // Send waits until CopyFromTemp has finished; fullRefresh travels as the boxed
                // state argument.
                m_syncContext.Send(CopyFromTemp, fullRefresh);
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException is only logged when disposal has happened, for example
                // after Dispose has set m_syncContext to null; otherwise it is rethrown.
                if (Interlocked.Read(ref m_disposeRequests) == 1)
                {
                    G.WerksEventLog.WriteInvariant(Logging.LogLevel.Warning, "{0} already disposed!{1}{2}", this.ToString(), Environment.NewLine, ex.ToString());
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Merges by position. Example: with 4 items held and 3 scanned, the first 3 are refreshed
        /// from the scan and the 4th is removed and disposed. With 2 held and 3 scanned, 2 are
        /// refreshed and the 3rd is added.
        /// </summary>
        private void CopyFromTemp(Object state)
        {
            if (Interlocked.Read(ref m_disposeRequests) == 1)
            {
                return;
            }

            Boolean fullRefresh = (Boolean)state;

            try
            {
                lock (m_monitor)
                {
                    // Mutes per-item ListChanged events; the finally block turns them back on and
                    // raises one reset through ResetBindings.
                    RaiseListChangedEvents = false;

                    for (int c = 0; c < m_tempCameras.Count; ++c)
                    {
                        if (c < Count)
                        {
                            T camera = this[c];
                            camera.Refresh(m_tempCameras[c], fullRefresh);
                        }
                        else
                        {
                            Add(m_tempCameras[c]);
                        }
                    }

                    Int32 removeCount = Count - m_tempCameras.Count;
                    if (removeCount > 0)
                    {
                        List<T> removedCameras = new List<T>(removeCount);
                        // Removes from the end, and the Count check ends the loop if the list
                        // empties first.
                        while (0 < removeCount-- && Count > 0)
                        {
                            int lastIdx = Count - 1;
                            removedCameras.Add(this[lastIdx]);
                            RemoveAt(lastIdx);
                        }

                        // Items are disposed only after they have left the list.
                        foreach (var item in removedCameras)
                        {
                            item.Dispose();
                        }
                        removedCameras.Clear();
                        removedCameras = null;
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                if (Interlocked.Read(ref m_disposeRequests) == 1)
                {
                    G.WerksEventLog.WriteInvariant(Logging.LogLevel.Warning, "{0} already disposed!{1}{2}", this.ToString(), Environment.NewLine, ex.ToString());
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                RaiseListChangedEvents = true;
                ResetBindings();
            }
        }

        /// <summary>
        /// Returns the first entry with the same camera number, or null (default) when the camera
        /// is null or not found.
        /// </summary>
        public T FindCameraInfo(CCamera camera)
        {
            if (camera != null)
            {
                lock (m_monitor)
                {
                    foreach (T cameraInfo in this)
                    {
                        if (cameraInfo.Number == camera.s8CameraNumber)
                        {
                            return cameraInfo;
                        }
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// Copies the list under the same lock the merge uses, so callers can enumerate the copy
        /// without holding the lock.
        /// </summary>
        public List<T> TakeSnapshot()
        {
            lock (m_monitor)
            {
                var list = new List<T>();
                list.AddRange(this);
                return list;
            }
        }

        public void Dispose()
        {
            // CompareExchange lets only the first call set the flag and do the teardown.
            if (0L == Interlocked.CompareExchange(ref m_disposeRequests, 1L, 0L))
            {
                m_cameraManager.OnAnyCameraNameChanged -= CameraMgr_StateChanged;
                m_cameraManager.OnAnyCameraNumberChanged -= CameraMgr_StateChanged;
                m_cameraManager.OnAnyCameraRemoved -= CameraMgr_StateChanged;
                m_cameraManager.OnCameraObjectCreated -= CameraMgr_StateChanged;
                m_cameraManager.OnAnyCameraDiscoveryStatusChanged -= CameraMgr_StateChanged;

                lock (m_monitor)
                {
                    m_tempCameras.Clear();
                    // Clears under the lock so a merge in progress cannot interleave with the
                    // clear.
                    this.ClearItems();
                }
                m_factory = null;
                m_syncContext = null;
            }
        }
    }
}
