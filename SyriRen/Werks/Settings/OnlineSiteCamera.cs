/*
 * Observable view model for one camera of an online site, identified by its MAC address. MAC
 * address is fixed at construction, and Name changes only through Refresh. The other properties
 * notify through CheckAndNotifyIfValueChanged, also naming the negated companion property where
 * one exists. Assigning Schedules merges the incoming schedules into the existing collection by
 * schedule ID instead of replacing it. ID and Equals both use the MAC address.
 */
using System;
using System.Collections.Generic;
using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings
{
    public class OnlineSiteCamera : ObservableObjectErrorInfo, IItemViewModel, IEquatable<IItemViewModel>
    {
        public OnlineSiteCamera(string name, string macAddress, bool isEnabled, bool isOnline, Guid scheduleId, bool isEditable, ScheduleCollection schedules)
        {
            _name = name;
            _macAddress = macAddress;
            _isEnabled = isEnabled;
            _isOnline = isOnline;
            _scheduleId = scheduleId;
            _isEditable = isEditable;
            _schedules = schedules;
        }
        /// <summary>
        /// The copy shares the same ScheduleCollection instance as the source.
        /// </summary>
        public OnlineSiteCamera(OnlineSiteCamera cam)
             : this(cam.Name, cam.MacAddress, cam.IsEnabled, cam.IsOnline, cam.ScheduleId, cam._isEditable, cam.Schedules) { }


        private String _name;
        private readonly String _macAddress;
        private Boolean _isEnabled;
        private Boolean _isOnline;
        private Guid _scheduleId;
        private Boolean _isEditable;
        private ScheduleCollection _schedules;

        public String Name
        {
            get { return _name; }
        }
        public String MacAddress
        {
            get { return _macAddress; }
        }
        public Boolean IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                CheckAndNotifyIfValueChanged(ref _isEnabled, value, "IsEnabled");
            }
        }
        public Boolean IsOnline
        {
            get { return _isOnline; }
            set
            {
                // IsNotOnline is named too, so bindings to the negated property refresh as well.
                CheckAndNotifyIfValueChanged(ref _isOnline, value, "IsOnline", "IsNotOnline");
            }
        }
        public Boolean IsNotOnline
        {
            get { return !_isOnline; }
        }
        public Guid ScheduleId
        {
            get { return _scheduleId; }
            set
            {
                CheckAndNotifyIfValueChanged(ref _scheduleId, value, "ScheduleId");
            }
        }
        public Boolean IsEditable
        {
            get { return _isEditable; }
            set
            {
                // IsNotEditable is notified alongside, as with IsOnline.
                CheckAndNotifyIfValueChanged(ref _isEditable, value, "IsEditable", "IsNotEditable");
            }
        }
        public Boolean IsNotEditable
        {
            get { return !_isEditable; }
        }
        public ScheduleCollection Schedules
        {
            get { return _schedules; }
            set
            {
                // Edits _schedules in place, so its reference never changes. Example: current IDs
                // {A, B} and incoming {B, C} remove A and append C, giving {B, C}.
                if (!ReferenceEquals(value, _schedules))
                {
                    // Logic here is to remove all schedules that exist in our current list
                    // but not in the incoming list. Then to add schedules that exist in the
                    // incoming list but not in our current list.
                    var idx = _schedules.Count - 1;
                    // Walks backwards so removing an entry does not shift the ones not yet
                    // visited.
                    for (var c = idx; c >= 0; --c)
                    {
                        var schInfo = _schedules[c];
                        if (!ContainsInfo(value, schInfo))
                        {
                            _schedules.Remove(schInfo);
                        }
                    }

                    // New schedules are appended, so existing ones keep their positions and the
                    // order can differ from the incoming list.
                    for (var c = 0; c < value.Count; ++c)
                    {
                        var schInfo = value[c];
                        if (!ContainsInfo(_schedules, schInfo))
                        {
                            _schedules.Add(schInfo);
                        }
                    }

                    // Raised whenever a different collection is assigned, even if nothing was
                    // added or removed.
                    RaisePropertyChangedEvent("Schedules");
                }
            }
        }

        /// <summary>
        /// The argument must be an OnlineSiteCamera. The MAC address is not copied, and Name, which
        /// has no public setter, is updated here through the helper. Assigning Schedules goes
        /// through the merge.
        /// </summary>
        public void Refresh(IItemViewModel other, bool fullRefresh = false)
        {
            OnlineSiteCamera cam = (OnlineSiteCamera)other;
            CheckAndNotifyIfValueChanged(ref _name, cam.Name, "Name");
            IsEnabled = cam.IsEnabled;
            IsOnline = cam.IsOnline;
            ScheduleId = cam.ScheduleId;
            IsEditable = cam.IsEditable;
            Schedules = cam.Schedules;
        }

        public string ID { get { return _macAddress; } }

        public bool Equals(IItemViewModel other)
        {
            // Two view models are equal when the other's ID matches this MAC address; no other
            // field is compared.
            return _macAddress == other.ID;
        }

        IItemViewModel IItemViewModel.Clone()
        {
            // The clone shares the same ScheduleCollection instance.
            return new OnlineSiteCamera(_name, _macAddress, _isEnabled, _isOnline, _scheduleId, _isEditable, _schedules);
        }

        public override string ToString()
        {
            return string.Format("[SiteCamera: '{0}' Mac:{1} Enabled:{2} Online:{3} Schedule:{4} Schedules:[{5}]]",
                _name, _macAddress, _isEnabled.ToString(), _isOnline.ToString(), _scheduleId.ToString(), CollectionExtensions.DumpToString(_schedules));
        }

        /// <summary>
        /// Linear search by ID, so the Schedules merge costs current count times incoming count
        /// comparisons.
        /// </summary>
        private Boolean ContainsInfo(ScheduleCollection collection, ScheduleInfo schInfo)
        {
            foreach (var item in collection)
            {
                if (item.ID == schInfo.ID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
