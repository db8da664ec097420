using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for IMeldeToStringToInterfaceMap_IMeldeToCamera.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("C1EAA530-10A8-434a-8D61-8BD73764F2DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStringToInterfaceMap_IMeldeToCamera
    {
        /// <summary>
        /// Count.
        /// </summary>
        int Count
        {
            // The map interfaces in this file are declared with the same member order.
            get;
        }

        /// <summary>
        /// this[key].
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>item at key</returns>
        IMeldeToCamera this[string key]
        {
            // The value is a camera interface reached by string key.
            get;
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
        /// AllItemsAsList
        /// </summary>
        /// <returns>IMeldeToInterfaceList_IMeldeToCamera</returns>
        IMeldeToInterfaceList_IMeldeToCamera AllItemsAsList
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

        /// <summary>
        /// AllKeysAsList
        /// </summary>
        /// <returns>IMeldeToStringList</returns>
        IMeldeToStringList AllKeysAsList
        {
            // AllKeysAsList comes after Clear here, unlike in IMeldeToStringMap. The native
            // layout for this interface depends on that order.
            get;
        }
    }

    /// <summary>
    /// Interface for IMeldeToStringToInterfaceMap_IMeldeToDevice.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("C1EAA530-10A8-434a-8D61-8BD73764F2DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStringToInterfaceMap_IMeldeToDevice
    {
        /// <summary>
        /// Count.
        /// </summary>
        int Count
        {
            // The member layout is the same as the camera map, with device values in place of
            // cameras.
            get;
        }

        /// <summary>
        /// this[key].
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>item at key</returns>
        IMeldeToDevice this[string key]
        {
            get;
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
        /// AllItemsAsList
        /// </summary>
        /// <returns>IMeldeToInterfaceList_IMeldeToDevice</returns>
        IMeldeToInterfaceList_IMeldeToDevice AllItemsAsList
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

        /// <summary>
        /// AllKeysAsList
        /// </summary>
        /// <returns>IMeldeToStringList</returns>
        IMeldeToStringList AllKeysAsList
        {
            // AllKeysAsList is last here too.
            get;
        }
    }

    /// <summary>
    /// Interface for MeldeToStringToMeldeToMediaDeliveryMethodMap.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("C1EAA530-10A8-434a-8D61-8BD73764F2DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod
    {
        /// <summary>
        /// Count.
        /// </summary>
        int Count
        {
            // The same layout, with media delivery method values.
            get;
        }

        /// <summary>
        /// this[key].
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>item at key</returns>
        IMeldeToMediaDeliveryMethod this[string key]
        {
            get;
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
        /// AllItemsAsList
        /// </summary>
        /// <returns>IMeldeToInterfaceList_IMeldeToMediaDeliveryMethod</returns>
        IMeldeToInterfaceList_IMeldeToMediaDeliveryMethod AllItemsAsList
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

        /// <summary>
        /// AllKeysAsList
        /// </summary>
        /// <returns>IMeldeToStringList</returns>
        IMeldeToStringList AllKeysAsList
        {
            // AllKeysAsList is last here too.
            get;
        }
    }


    /// <summary>
    /// Interface for IMeldeToStringToInterfaceMap_IMeldeToMediaFormat.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("C1EAA530-10A8-434a-8D61-8BD73764F2DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStringToInterfaceMap_IMeldeToMediaFormat
    {
        /// <summary>
        /// Count.
        /// </summary>
        int Count
        {
            // The same layout, with media format values.
            get;
        }

        /// <summary>
        /// this[key].
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>item at key</returns>
        IMeldeToMediaFormat this[string key]
        {
            get;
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
        /// AllItemsAsList
        /// </summary>
        /// <returns>IMeldeToInterfaceList_IMeldeToMediaFormat</returns>
        IMeldeToInterfaceList_IMeldeToMediaFormat AllItemsAsList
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

        /// <summary>
        /// AllKeysAsList
        /// </summary>
        /// <returns>IMeldeToStringList</returns>
        IMeldeToStringList AllKeysAsList
        {
            // AllKeysAsList is last here too.
            get;
        }
    }
}
