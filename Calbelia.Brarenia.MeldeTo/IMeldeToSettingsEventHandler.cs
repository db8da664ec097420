using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for handler of events coming from a MeldeToSettings stream.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("03735C8F-99F5-46be-A744-74DE045A63DC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSettingsEventHandler
    {
        /// <summary>
        /// SettingsSaving.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="cancel">cancel</param>
        /// <returns>true/false.</returns>
        [return : MarshalAs(UnmanagedType.U1)]
        bool SettingsSaving(
            IMeldeToSettings settings,
            [MarshalAs(UnmanagedType.U1)]
            ref bool cancel);

        /// <summary>
        /// SettingsSaved.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="saveResult">saveResult</param>
        void SettingsSaved(
            IMeldeToSettings settings,
            LNRESULT saveResult);

        /// <summary>
        /// SettingsGroupAdded.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="group">group</param>
        void SettingsGroupAdded(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToSettingsGroup group);

        /// <summary>
        /// SettingsGroupRemoved.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="group">group</param>
        void SettingsGroupRemoved(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToSettingsGroup group);

        /// <summary>
        /// SettingsGroupsRemoved.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="groups">groups</param>
        void SettingsGroupsRemoved(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToInterfaceList_IMeldeToSettingsGroup groups);

        /// <summary>
        /// SettingsGroupsCleared.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        void SettingsGroupsCleared(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup);

        /// <summary>
        /// SettingsItemAdded.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="item">item</param>
        void SettingsItemAdded(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToSettingsItem item);

        /// <summary>
        /// SettingsItemRemoved.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="item">item</param>
        void SettingsItemRemoved(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToSettingsItem item);

        /// <summary>
        /// SettingsItemsCleared.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        void SettingsItemsCleared(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup);

        /// <summary>
        /// SettingsItemValueChanged.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="item">item</param>
        /// <param name="oldValues">oldValues</param>
        /// <param name="newValue">newValue</param>
        void SettingsItemValueChanged(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToSettingsItem item,
            IMeldeToStringList oldValues,
            string newValue);

        /// <summary>
        /// SettingsItemValuesChanged.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="item">item</param>
        /// <param name="oldValues">oldValues</param>
        /// <param name="newValues">newValues</param>
        void SettingsItemValuesChanged(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToSettingsItem item,
            IMeldeToStringList oldValues,
            IMeldeToStringList  newValues);

        /// <summary>
        /// SettingsItemValuesCleared.
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="parentGroup">parentGroup</param>
        /// <param name="item">item</param>
        /// <param name="oldValues">oldValues</param>
        void SettingsItemValuesCleared(
            IMeldeToSettings settings,
            IMeldeToSettingsGroup parentGroup,
            IMeldeToSettingsItem item,
            IMeldeToStringList oldValues);
    }
}
