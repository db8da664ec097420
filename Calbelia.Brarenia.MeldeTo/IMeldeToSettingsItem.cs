using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Settings item interface.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("D28A1FEC-96C4-4db4-A180-5BB5288274BB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSettingsItem
    {
        /// <summary>
        /// Name of the settings item.
        /// </summary>
        string Name
        {
            // The owner and parent below let a caller walk from an item back to its group and
            // root.
            get;
        }

        /// <summary>
        /// Settings object that owns this item.
        /// </summary>
        IMeldeToSettings OwnerSettings
        {
            get;
        }

        /// <summary>
        /// Group which contains this item.
        /// </summary>
        IMeldeToSettingsGroup ParentGroup
        {
            get;
        }

        /// <summary>
        /// Single value of this item. If item contains multiple values,
        /// then this returns the concatenation of all of them.
        /// </summary>
        string Value
        {
            get;
            // Reading a multi-valued item gives its values concatenated, so read Values to keep
            // them apart.
            set;
        }

        /// <summary>
        /// Multiple values, for list-value items.
        /// </summary>
        IMeldeToStringList Values
        {
            get;
            // The setter replaces the whole list of values.
            set;
        }

        /// <summary>
        /// Remove all values from this item.
        /// </summary>
        void ClearValues();
    }
}
