using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Settings group interface.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("753A5374-20B8-4269-9025-54B56C0C9E95")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSettingsGroup
    {
        #region group presence
        /// <summary>
        /// The name of this group.  Except for the root group,
        /// a groups name will be its path and name with forward
        /// slash separator.  E.g. /Settings/Common/MyGroup.
        /// </summary>
        string Name
        {
            // Group names are full paths with forward slashes, apart from the root.
            get;
        }

        /// <summary>
        /// Returns the settings object which contains this group.
        /// </summary>
        IMeldeToSettings OwnerSettings
        {
            // Use this to reach the settings root that absolute names are resolved from.
            get;
        }

        /// <summary>
        /// Returns the owning group of this group.
        /// </summary>
        IMeldeToSettingsGroup ParentGroup
        {
            get;
        }

        /// <summary>
        /// Returns an interface list of MeldeToSettingsGroup
        /// objects that are the immediate child
        /// groups of this group.
        /// </summary>
        IMeldeToInterfaceList_IMeldeToSettingsGroup SubGroups
        {
            // Only direct children are listed. Deeper groups are reached through their parents or
            // by path names.
            get;
        }

        /// <summary>
        /// Returns an interface list of MeldeToSettingsGroup items
        /// in this group with a name which matches the given name.
        /// </summary>
        /// <param name="groupName">The group name of the group which should be found.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a root group name in this group.  If absolute,
        /// the group will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)</param>
        /// <returns>Settings group found matching</returns>
        IMeldeToInterfaceList_IMeldeToSettingsGroup FindSubGroups(
            string groupName);

        /// <summary>
        /// Returns an interface handle to a named child
        /// MeldeToSettingsGroup of this group if found.  If not found
        /// and addIfMissing is false, null is returned.  If not found
        /// and addIfMissing is true, a new MeldeToSettingsGroup
        /// with that name is added to this group and returned.
        /// </summary>
        /// <param name="groupName">The group name of the group which should be found.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a root group name in this group.  If absolute,
        /// the group will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)</param>
        /// <param name="position">The position where the group should be added
        /// if it is missing.</param>
        /// <param name="addIfMissing">If true and the item is not found, it
        /// will be created.</param>
        /// <returns>Settings group found or created.</returns>
        IMeldeToSettingsGroup FindSubGroup(
            string groupName,
            int    position,
            [MarshalAs(UnmanagedType.U1)]
            bool   addIfMissing);

        /// <summary>
        /// Create a new named sub-group.  If the groupName is simple
        /// (non-compound), the group will be inserted directly in
        /// this settings group // not the root of the settings object.
        /// </summary>
        /// <param name="groupName">The group name of the group which should be inserted.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a root group name in this group.  If absolute,
        /// the group will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)</param>
        /// <param name="position">The position where the group should be added.</param>
        /// <returns>Settings group that was just added.</returns>
        IMeldeToSettingsGroup InsertNewSubGroup(
            string groupName,
            int    position);

        /// <summary>
        /// Removes child group with given name.  The search
        /// is the same as FindItem.  Returns an empty interface
        /// list if no such group is found.
        /// </summary>
        /// <param name="groupName">The group name of the group which should be removed.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a root group name in this group.  If absolute,
        /// the group will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)</param>
        /// <returns>List of subgroups removed.</returns>
        IMeldeToInterfaceList_IMeldeToSettingsGroup RemoveSubGroups(
            string groupName);

        /// <summary>
        /// Removes child group with given name and position.
        /// If no such group is found, returns null.  The search
        /// is the same as FindItem.
        /// </summary>
        /// <param name="groupName">The group name of the group which should be removed.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a root group name in this group.  If absolute,
        /// the group will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)</param>
        /// <param name="position">The position of the group to be removed.</param>
        /// <returns>The subgroup removed.</returns>
        IMeldeToSettingsGroup RemoveSubGroup(
            string groupName,
            int    position);

        /// <summary>
        /// Remove all child groups of this group.
        /// </summary>
        void ClearGroups();
        #endregion

        #region item presence
        /// <summary>
        /// Returns an interface list of MeldeToSettingsItem objects that are the immediate child
        /// items of this group.
        /// </summary>
        IMeldeToInterfaceList_IMeldeToSettingsItem Items
        {
            // Only direct child items of this group, not those in subgroups.
            get;
        }

        /// <summary>
        /// Returns the MeldeToSettingsItem object
        /// in this group with a name which matches the given name.
        /// </summary>
        /// <param name="itemName">The item name of the item which should be found.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a simple item name in this group.  If absolute,
        /// the item will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)
        /// 
        /// If this item name is to be matched in the simple form, it 
        /// should contain no forward slashes (or the group separator
        /// character as used for this
        /// </param>
        /// <param name="addIfMissing">If true and the item is not found, it
        /// will be created.</param>
        /// <returns>Settings item found.</returns>
        IMeldeToSettingsItem FindItem(
            string itemName,
            [MarshalAs(UnmanagedType.U1)]
            bool   addIfMissing);

        /// <summary>
        /// Find the value of an item by name.  The search
        /// is the same as FindItem.  Returns an empty string
        /// if no such item is found.
        /// </summary>
        /// <param name="itemName">The item name of the item which should be found.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a simple item name in this group.  If absolute,
        /// the item will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)
        /// 
        /// If this item name is to be matched in the simple form, it 
        /// should contain no forward slashes (or the group separator
        /// character as used for this
        /// </param>
        /// <returns>Value of item found.</returns>
        string FindItemValue(
            string itemName);

        /// <summary>
        /// Find the values of a list-valued item by name.
        /// The search is the same as FindItem.  Returns an empty
        /// list if no such item is found.
        /// </summary>
        /// <param name="itemName">The item name of the item which should be found.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a simple item name in this group.  If absolute,
        /// the item will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)
        /// 
        /// If this item name is to be matched in the simple form, it 
        /// should contain no forward slashes (or the group separator
        /// character as used for this
        /// </param>
        /// <returns>Value of list of items found.</returns>
        IMeldeToStringList FindItemValues(
            string itemName);

        /// <summary>
        /// Set the value of an item by name.  If no settings item 
        /// exists or the item contains multiple values, the existing item
        /// will be reset to contain only the supplied value as a single-valued
        /// item.
        /// 
        /// The search is the same as FindItem.  If an item
        /// does not already exist, it will be created in this
        /// settings group (or within the absolute group specified
        /// with the name), or at the root of the settings if
        /// no group is specified.
        /// </summary>
        /// <param name="itemName">The item name of the item which should be set.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a simple item name in this group.  If absolute,
        /// the item will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)
        /// 
        /// If this item name is to be matched in the simple form, it 
        /// should contain no forward slashes (or the group separator
        /// character as used for this
        /// </param>
        /// <param name="value">Value of item to set.</param>
        void SetItemValue(
            string itemName,
            string value);

        /// <summary>
        /// Set the values of an item in this group by name.
        /// If no settings item exists the existing item will be reset
        /// to contain only the supplied value(s) in the list. This method
        /// is only supported for list-valued settings items.
        /// 
        /// The search is the same as FindItem.  If an item
        /// does not already exist, it will be created in this
        /// settings group (or within the absolute group specified
        /// with the name), or at the root of the settings if
        /// no group is specified.
        /// </summary>
        /// <param name="itemName">The item name of the item which should be set.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a simple item name in this group.  If absolute,
        /// the item will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)
        /// 
        /// If this item name is to be matched in the simple form, it 
        /// should contain no forward slashes (or the group separator
        /// character as used for this
        /// </param>
        /// <param name="values">Value of item to set.</param>
        void SetItemValues(
            string itemName,
            IMeldeToStringList values);

        /// <summary>
        /// Find the MeldeToSettingsItem objects in this settings group
        /// with a name which matches that specified in the query string.
        /// 
        /// This can be useful to find all the items in a particular
        /// settings group if you don’t already know their name(s).
        /// 
        /// The default implementation of this method implements
        /// a simple query language, where each matching item must
        /// have each containing item in its name.  To specify
        /// individual words which are not necessarily contiguous,
        /// you may specify multiple space-separated words, like "foo bar".
        /// 
        /// Optionally, a smart implement of this method could implement
        /// more complex Boolean query logic, but this implementation is
        /// intended to be simple and vanilla.
        /// 
        /// Please note that query processing will probably be significantly
        /// slower than straight-up item name lookup by simple name.
        /// </summary>
        /// <param name="queryString">
        /// Query string to find items.</param>
        /// <returns>Items found.</returns>
        IMeldeToInterfaceList_IMeldeToSettingsItem QueryItems(
            string queryString);

        /// <summary>
        /// Find the values of the MeldeToSettingsItem objects in
        /// this settings group with a name which matches that specified in the
        /// query string.
        /// This can be useful to find all the items in a particular
        /// settings group if you don’t already know their name(s).
        /// 
        /// The default implementation of this method implements
        /// a simple query language, where each matching item must
        /// have each containing item in its name.  To specify
        /// individual words which are not necessarily contiguous,
        /// you may specify multiple space-separated words, like "foo bar".
        /// 
        /// Optionally, a smart implement of this method could implement
        /// more complex Boolean query logic, but this implementation is
        /// intended to be simple and vanilla.
        /// 
        /// Please note that query processing will probably be significantly
        /// slower than straight-up item name lookup by simple name.
        /// </summary>
        /// <param name="queryString">
        /// Query string to find items.</param>
        /// <returns>Items found.</returns>
        IMeldeToStringList QueryItemValues(
            string queryString);

        /// <summary>
        /// Create a new named item in this group with an empty value.
        /// If the itemName is simple (non-compound), the item will
        /// be inserted directly in
        /// this settings group // not the root of the settings object.
        /// </summary>
        /// <param name="itemName">The item name of the item which should be inserted.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a simple item name in this group.  If absolute,
        /// the item will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)
        /// 
        /// If this item name is to be matched in the simple form, it 
        /// should contain no forward slashes (or the group separator
        /// character as used for this
        /// </param>
        /// <param name="index">Position at which new item should be inserted.</param>
        /// <returns>The item that was just inserted.</returns>
        IMeldeToSettingsItem InsertNewItem(
            string itemName,
            int    index);

        /// <summary>
        /// Remove a MeldeToSettingsItem with a given name.
        /// The search for the item follows the same path name
        /// rules as FindItem.  If the name does not match an item,
        /// null is returned.
        /// </summary>
        /// <param name="itemName">The item name of the item which should be removed.
        /// This string may contain relative or absolute
        /// nesting names separated by the group separator character,
        /// or may simply be a simple item name in this group.  If absolute,
        /// the item will be searched from the caller's settings root
        /// without matching this group (or other roots used as a
        /// compound-search path)
        /// 
        /// If this item name is to be matched in the simple form, it 
        /// should contain no forward slashes (or the group separator
        /// character as used for this
        /// </param>
        /// <returns>The item which was removed.</returns>
        IMeldeToSettingsItem RemoveItem(
            string itemName);

        /// <summary>
        /// Remove all items of this group.
        /// </summary>
        void ClearItems();
        #endregion
    }
}
