using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// IMeldeToMediaDeliveryMethod components.h interface
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("7C70FD61-5094-4a9c-9B79-4BAE5D84E652"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaDeliveryMethod
    {
        /// <summary>
        /// MethodId method - return the method ID of this media delivery method instance. This must return an identifier that matches the value of the mediaDeliveryMethodId parameter of the MediaSource.StartMediaDelivery and StopMediaDelivery methods refered to by the Media Source that created this IMeldeToMediaDeliveryMethod instance.
        /// </summary>
        String MethodId { get; }
        /// <summary>
        /// ContainsDataItem method - Indicate if the list of data items for this media delivery method contains an item with the specified name. If the specified name matches the name of a data item already in the list of data items, this method must return MELDETO_TRUE, otherwise it must return MELDETO_FALSE.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean ContainsDataItem(String name);
        /// <summary>
        /// This[name] property - get or set the data item for a specified name
        /// </summary>
        String this[String name] { get; set; }
        /// <summary>
        /// DataItemNames property - return a list of the names of the data items
        /// </summary>
        IMeldeToStringList DataItemNames { get; }
        /// <summary>
        /// Clone method - return a new instance of this interface with its property values copied from this instance
        /// </summary>
        IMeldeToMediaDeliveryMethod Clone();
    }
}
