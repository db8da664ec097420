/*
 * Index-based COM list of IPv4 address entries belonging to a network interface. It uses the same
 * IID as the other list interfaces, so its methods and properties must stay in this exact order.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToNetworkInterfaceIPV4Address
    {
        Int32 Count { get; }
        IMeldeToNetworkInterfaceIPV4Address this[Int32 index] { get; set; }
        void Add(IMeldeToNetworkInterfaceIPV4Address interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToNetworkInterfaceIPV4Address list);
        void Insert(Int32 index, IMeldeToNetworkInterfaceIPV4Address interfacePointer);
        void Remove(IMeldeToNetworkInterfaceIPV4Address interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
