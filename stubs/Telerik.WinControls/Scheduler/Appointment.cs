// Stand-in for the Telerik WinForms controls: scheduler appointments and their collection.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using Telerik.WinControls.Data;

namespace Telerik.WinControls.UI
{
    public interface IEvent
    {
        DateTime Start { get; set; }

        DateTime End { get; set; }

        TimeSpan Duration { get; }
    }

    public enum AppointmentStatus
    {
        Free,
        Tentative,
        Busy,
        Unavailable
    }

    /// <summary>
    /// Changing Start or End raises PropertyChanged for it, and for Duration when the length changes.
    /// </summary>
    public class Appointment : IEvent, INotifyPropertyChanged
    {
        /// <summary>
        /// Telerik's appointment also holds a summary, description, location, resources and
        /// recurrence; this stub keeps only the times, status and background Id.
        /// </summary>
        private DateTime start;
        private DateTime end;

        public Appointment(DateTime start, DateTime end)
        {
            this.start = start;
            this.end = end;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Start
        {
            get { return start; }
            set { SetTimes(value, end, "Start"); }
        }

        public DateTime End
        {
            get { return end; }
            set { SetTimes(start, value, "End"); }
        }

        public TimeSpan Duration
        {
            get { return end - start; }
        }

        public AppointmentStatus Status { get; set; }

        /// <summary>
        /// The Id of the scheduler background the appointment is filled with.
        /// </summary>
        public int BackgroundId { get; set; }

        private void SetTimes(DateTime newStart, DateTime newEnd, string propertyName)
        {
            if (newStart == start && newEnd == end)
            {
                return;
            }
            TimeSpan duration = Duration;
            start = newStart;
            end = newEnd;
            OnPropertyChanged(propertyName);
            if (Duration != duration)
            {
                OnPropertyChanged("Duration");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class AppointmentBackgroundInfo
    {
        public AppointmentBackgroundInfo(int id, Color backColor, Color backColor2)
        {
            Id = id;
            BackColor = backColor;
            BackColor2 = backColor2;
        }

        public int Id { get; private set; }

        /// <summary>
        /// Top colour of the fill; it shades to BackColor2 at the bottom.
        /// </summary>
        public Color BackColor { get; set; }

        public Color BackColor2 { get; set; }
    }

    /// <summary>
    /// Raises CollectionChanged on add, remove and clear, and ItemChanged when a property of an
    /// appointment in it changes.
    /// </summary>
    public class SchedulerAppointmentCollection : Collection<Appointment>
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void InsertItem(int index, Appointment item)
        {
            base.InsertItem(index, item);
            item.PropertyChanged += ItemPropertyChanged;
            OnCollectionChanged(NotifyCollectionChangedAction.Add, new[] { item }, new Appointment[0], null);
        }

        protected override void RemoveItem(int index)
        {
            Appointment item = this[index];
            item.PropertyChanged -= ItemPropertyChanged;
            base.RemoveItem(index);
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, new Appointment[0], new[] { item }, null);
        }

        protected override void ClearItems()
        {
            foreach (Appointment item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
            OnCollectionChanged(NotifyCollectionChangedAction.Reset, new Appointment[0], new Appointment[0], null);
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCollectionChanged(NotifyCollectionChangedAction.ItemChanged, new[] { sender }, new object[0], e.PropertyName);
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, Array newItems, Array oldItems, string propertyName)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, newItems, oldItems, propertyName));
            }
        }
    }
}
