// Stand-in for the COM+ Event System type library (EventSystemLib, es.dll): the event system and subscription
// interfaces and classes the program uses, with Windows' class and interface IDs. Slots before the last used
// member that the program never calls are kept as vtable gaps.
using System.Runtime.InteropServices;

namespace EventSystemLib
{
    [ComImport, Guid("4E14FB9F-2E22-11D1-9964-00C04FBBB345"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEventSystem
    {
        /// <summary>
        /// Skips Query.
        /// </summary>
        void _VtblGap1_1();

        void Store(string ProgID, [MarshalAs(UnmanagedType.IUnknown)] object pInterface);

        void Remove(string progID, string queryCriteria, out int errorIndex);
    }

    [ComImport, Guid("4A6B0E15-2E38-11D1-9965-00C04FBBB345"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEventSubscription
    {
        string SubscriptionID { get; set; }

        string SubscriptionName { get; set; }

        string PublisherID { get; set; }

        string EventClassID { get; set; }

        string methodName { get; set; }

        /// <summary>
        /// Skips SubscriberCLSID (get and put).
        /// </summary>
        void _VtblGap1_2();

        object SubscriberInterface { [return: MarshalAs(UnmanagedType.IUnknown)] get; [param: MarshalAs(UnmanagedType.IUnknown)] set; }
    }

    /// <summary>
    /// The COM+ event system object (CEventSystem).
    /// </summary>
    [ComImport, Guid("4E14FBA2-2E22-11D1-9964-00C04FBBB345")]
    public class EventSystem
    {
    }

    /// <summary>
    /// A COM+ event subscription object (CEventSubscription).
    /// </summary>
    [ComImport, Guid("7542E960-79C7-11D1-88F9-0080C7D771BF")]
    public class EventSubscription
    {
    }
}
