/*
 * Keeps a process-wide set of MAC-address strings, plus a counter that, while not zero, lets
 * IsDefaultPasswordDeviceAllowed accept every address. AddDevice, RemoveDevice, the lookup and
 * both persistence methods share one lock. SaveState and RestoreState write and read the set as
 * text lines.
 */
using System;

using System.IO;



using System.Collections.Generic;
using System.Threading;

using System.Windows.Forms;
using System.Globalization;

namespace SyriRen.Werks
{

    public class FirmwareDevicesNeedingNewSoftwarePassword
    {
        /// <summary>
        /// Each true call adds one and each false call removes one, e.g. two trues and one false
        /// leave 1, so all addresses are still accepted.
        /// </summary>
        private static int m_acceptAllDevicesRefCount = 0;
        /// <summary>
        /// Used as a set: only the keys matter, every value is 1, and keys compare
        /// case-sensitively, so differently cased forms of one address are separate entries.
        /// </summary>
        private static Dictionary<string, int> s_devicesNeedingNewSoftwarePassword;
        private static object s_lock = new object();


        static FirmwareDevicesNeedingNewSoftwarePassword()
        {
            s_devicesNeedingNewSoftwarePassword = new Dictionary<string, int>();
        }



        public static bool AreAllDefaultPasswordDevicesAccepted()
        {
            return m_acceptAllDevicesRefCount != 0;
        }

        public static void AcceptAllDefaultPasswordDevices(bool accept)
        {
            if (accept)
            {
                Interlocked.Increment(ref m_acceptAllDevicesRefCount);
            }
            else
            {
                Interlocked.Decrement(ref m_acceptAllDevicesRefCount);
            }
        }

        public static void AddDevice(string macAddress)
        {
            lock (s_lock)
            {
                // The indexer overwrites, so adding an address twice keeps one entry.
                s_devicesNeedingNewSoftwarePassword[macAddress] = 1;
            }
        }

        public static void RemoveDevice(string macAddress)
        {
            lock (s_lock)
            {
                if (s_devicesNeedingNewSoftwarePassword.ContainsKey(macAddress))
                {
                    s_devicesNeedingNewSoftwarePassword.Remove(macAddress);
                }
            }
        }

        public static bool IsDefaultPasswordDeviceAllowed(string macAddress)
        {
            bool allowed;
            lock (s_lock)
            {
                // The counter is read inside the lock but changed outside it with Interlocked.
                allowed = (AreAllDefaultPasswordDevicesAccepted()) ||
                    s_devicesNeedingNewSoftwarePassword.ContainsKey(macAddress);
            }
            return allowed;
        }

        public static void RestoreState(StreamReader sr)
        {
            string sType;
            string sInstance;
            string sItemName;
            string sValue;
            int s32NumOfItems;

            lock (s_lock)
            {
                // For files older than 2.0.14 nothing is read from the stream and the set is
                // unchanged.
                if (CPers.CompareFileVersionToVersion(2, 0, 14) >= 0)
                {
                    // get number of persistent entries
                    s32NumOfItems = 0;
                    if (CPers.GetParamsFromNextLine(sr, out sType, out sInstance, out sItemName, out sValue))
                    {
                        try
                        {
                            // An unreadable count stays 0, so no item lines are consumed.
                            s32NumOfItems = Convert.ToInt32(sValue, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    for (int s32i = 0; s32i < s32NumOfItems; s32i++)
                    {
                        string macAddress = null;

                        if (CPers.GetParamsFromNextLine(sr, out sType, out sInstance, out sItemName, out sValue))
                        {
                            macAddress = sValue;
                        }

                        // Unreadable lines or addresses failing G.IsValidMA are skipped but still
                        // count toward the expected number; AddDevice re-enters the same lock,
                        // which Monitor allows.
                        if (macAddress != null && G.IsValidMA(macAddress))
                        {
                            AddDevice(macAddress);
                        }
                    }
                }
            }
        }

        public static void SaveState(StreamWriter sw)
        {
            string s;
            int count;

            lock (s_lock)
            {
                // save out the number of expected persistent entries
                s = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", 
                    PersObj.DefaultDevicesToAllow, 1, "Count", s_devicesNeedingNewSoftwarePassword.Count);
                sw.WriteLine(s);

                count = 0;
                foreach (string macAddress in s_devicesNeedingNewSoftwarePassword.Keys)
                {
                    s = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                        PersObj.DefaultDevicesToAllow, count, "Item", macAddress);
                    sw.WriteLine(s);
                    count++;
                }


                // write out terminator
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "/"));
            }
        }
    }
}
