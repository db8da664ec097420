using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToStringMap.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("9457D541-803E-4f80-BD6C-211D40EF8280")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStringMap
    {
        /// <summary>
        /// Count.
        /// </summary>
        int Count
        {
            // The number of keys in the map.
            get;
        }

        /// <summary>
        /// this[key].
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>item at key</returns>
        string this[string key]
        {
            get;
            // The setter stores a value under the key.
            set;
        }

        /// <summary>
        /// Contains.
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>true if contains, false otherwise.</returns>
        [return : MarshalAs(UnmanagedType.U1)]
        bool Contains(
            string key);

        /// <summary>
        /// AllKeysAsList
        /// </summary>
        /// <returns>IMeldeToStringList</returns>
        IMeldeToStringList AllKeysAsList
        {
            // The keys are returned as a new string list.
            get;
        }

        /// <summary>
        /// AllItemsAsList
        /// </summary>
        /// <returns>IMeldeToStringList</returns>
        IMeldeToStringList AllItemsAsList
        {
            get;
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="key">key</param>
        void Remove(
            string key);

        /// <summary>
        /// Clear.
        /// </summary>
        void Clear();
    }
}
