/*
 * Holds string constants for creating and identifying COM+ Event System objects: ProgIDs for the
 * event system, its publishers, classes, subscriptions, subsystem and their collections, plus two
 * braced GUID strings.
 */
using System.Security;
using System.Security.Principal;


namespace SyriRen.Interop
{
    public class ComPlusEvents
    {
        public const string PROGID_EventSystem = "EventSystem.EventSystem";
        public const string PROGID_EventPublisher = "EventSystem.EventPublisher";
        public const string PROGID_EventClass = "EventSystem.EventClass";
        public const string PROGID_EventSubscription = "EventSystem.EventSubscription";
        public const string PROGID_EventPublisherCollection = "EventSystem.EventPublisherCollection";
        public const string PROGID_EventClassCollection = "EventSystem.EventClassCollection";
        public const string PROGID_EventSubscriptionCollection = "EventSystem.EventSubscriptionCollection";
        public const string PROGID_EventSubsystem = "EventSystem.EventSubsystem";

        public const string EVENTSYSTEM_PUBLISHER_ID = "{D0564C30-9DF4-11D1-A281-00C04FCA0AA7}";
        public const string EVENTSYSTEM_SUBSYSTEM_CLSID = "{503C1FD8-B605-11D2-A92D-006008C60E24}";

        /// <summary>
        /// Private constructor, so the class only carries constants and cannot be instantiated from
        /// outside.
        /// </summary>
        private ComPlusEvents() { }
    }
}
