using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Settings interface.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("EF147CE8-C13C-403c-A9A8-61273969E7D8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSettings
    {
        /// <summary>
        /// Id of settings to be returned.
        /// </summary>
        string Id
        {
            // Id names the settings set.
            get;
        }

        /// <summary>
        /// Schema version of settings to be retrieved.
        /// </summary>
        MeldeToVersion SchemaVersion
        {
            get;
            // Writable, unlike InitialSchemaVersion, which keeps the version first loaded.
            set;
        }

        /// <summary>
        /// Initial schema version of settings to be returned.
        /// </summary>
        MeldeToVersion InitialSchemaVersion
        {
            get;
        }

        /// <summary>
        /// Revision of these settings.
        /// </summary>
        uint Revision
        {
            // An unsigned revision number.
            get;
        }

        /// <summary>
        /// IsReadOnly.
        /// </summary>
        bool IsReadOnly
        {
            [return : MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// AutoSaveEnabled.
        /// </summary>
        bool AutoSaveEnabled
        {
            [return : MarshalAs(UnmanagedType.U1)]
            get;
            // The setter also needs U1, so the native side receives a one-byte bool.
            [param : MarshalAs(UnmanagedType.U1)]
            set;
        }

        /// <summary>
        /// Groups.
        /// </summary>
        IMeldeToInterfaceList_IMeldeToSettingsGroup Groups
        {
            get;
        }

        /// <summary>
        /// Find Group.
        /// </summary>
        /// <param name="groupUniqueName">groupUniqueName</param>
        /// <param name="addIfMissing">addIfMissing</param>
        /// <returns>IMeldeToSettingsGroup</returns>
        IMeldeToSettingsGroup FindGroup(
            string groupUniqueName,
            [MarshalAs(UnmanagedType.U1)]
            bool addIfMissing);

        /// <summary>
        /// Insert new group.
        /// </summary>
        /// <param name="groupUniqueName">groupUniqueName</param>
        /// <param name="position">position</param>
        /// <returns>IMeldeToSettingsGroup</returns>
        IMeldeToSettingsGroup InsertNewGroup(
            string groupUniqueName,
            int    position);

        /// <summary>
        /// Remove group.
        /// </summary>
        /// <param name="groupUniqueName">groupUniqueName</param>
        /// <returns>IMeldeToSettingsGroup</returns>
        IMeldeToSettingsGroup RemoveGroup(
            string groupUniqueName);

        /// <summary>
        /// A plain string goes in and a string comes out.
        /// </summary>
        string EncryptString(
            string input);

        /// <summary>
        /// The reverse of EncryptString on the same settings object.
        /// </summary>
        string DecryptString(
            string input);
    }
}
