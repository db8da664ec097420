/*
 * Models a schedule as a name, a Guid, an editability flag and a collection of integer start/stop
 * spans. Each property setter stores the new value and raises a change notification with the
 * property's name only when the value actually differs, so assigning an equal value raises
 * nothing.
 */
using System;

namespace SyriRen.Werks.Scheduler
{
    public class ScheduleInfo : SyriRen.Werks.Utilities.ObservableObjectErrorInfo
    {
        private string _name;
        private Guid _id;
        private bool _isEditable;
        private SpanCollection _spans;

        /// <summary>
        /// Creates an empty span collection so Spans is never null for default-built schedules; the
        /// other constructor stores whatever collection it is given, including null, and raises no
        /// notifications.
        /// </summary>
        public ScheduleInfo()
        {
            _spans = new SpanCollection();
        }
        public ScheduleInfo(string name, Guid id, bool isEditable, SpanCollection spans)
        {
            _name = name;
            _id = id;
            _isEditable = isEditable;
            _spans = spans;
        }

        public String Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; RaisePropertyChangedEvent("Name"); } }
        }
        public Guid ID
        {
            get { return _id; }
            set { if (_id != value) { _id = value; RaisePropertyChangedEvent("ID"); } }
        }
        public bool IsEditable
        {
            get { return _isEditable; }
            set { if (_isEditable != value) { _isEditable = value; RaisePropertyChangedEvent("IsEditable"); } }
        }
        public SpanCollection Spans
        {
            get { return _spans; }
            // Compares references, so assigning a different collection with identical spans still
            // notifies, while adding or removing spans inside the current collection raises
            // nothing here.
            set { if (_spans != value) { _spans = value; RaisePropertyChangedEvent("Spans"); } }
        }

        public override string ToString()
        {
            // Spans are left out of the text.
            return String.Format("<Schedule:{0} Id:{1} Editable:{2}>", _name, _id.ToString(), _isEditable.ToString());
        }
    }

    public class SpanCollection : System.Collections.ObjectModel.Collection<ScheduleSpanInfo>, ISpanCollection
    {
        public SpanCollection() { }
    }

    public class ScheduleSpanInfo : SyriRen.Werks.Utilities.ObservableObjectErrorInfo
    {
        private int _start;
        private int _stop;

        /// <summary>
        /// Start and Stop both default to 0.
        /// </summary>
        public ScheduleSpanInfo() { }
        public ScheduleSpanInfo(int start, int stop)
        {
            _start = start;
            _stop = stop;
        }
        public Int32 Start
        {
            get { return _start; }
            set { if (_start != value) { _start = value; RaisePropertyChangedEvent("Start"); } }
        }
        public Int32 Stop
        {
            get { return _stop; }
            set { if (_stop != value) { _stop = value; RaisePropertyChangedEvent("Stop"); } }
        }
    }
}
