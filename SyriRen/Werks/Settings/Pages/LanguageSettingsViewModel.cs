/*
 * Backs the language settings page. CultureSettingsInfo takes a snapshot of the available UI
 * cultures, sorted by native name, along with the pending UI culture name and the current format
 * culture. LoadFromModelCompleted copies the cultures into a bindable list and picks the one to
 * select, falling back to the parent culture when there is no exact match. SaveToModel turns the
 * selected name back into a culture and sets it as pending on the main form's thread. Only
 * changing CurrentUICultureName marks the model dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
	/// <summary>
	/// Presentation model for the LanguageSettingsPage class.
	/// </summary>
    internal class LanguageSettingsViewModel : SettingsViewModel
	{
         // local fields
        private BindingList<CultureInfo> m_uiCultures;
        /// <summary>
        /// Holds a culture Name such as "de-AT", matched against the Name of each entry in
        /// UICultures.
        /// </summary>
        private string m_currentUICultureName;
        /// <summary>
        /// Holds a NativeName, not a Name, and is only shown; it is never saved.
        /// </summary>
        private string m_currentFormatCultureName;

        public LanguageSettingsViewModel()
		{
            UICultures = new BindingList<CultureInfo>();
		}

        protected override object LoadFromModel()
        {
            return new CultureSettingsInfo();
        }

        protected override void LoadFromModelCompleted(object operationState)
        {
            // The Info object is the CultureSettingsInfo returned by LoadFromModel above.
            var e = operationState as SettingsLoadedEventArgs;
            var loadInfo = e.Info as CultureSettingsInfo;
            if (e.Error == null)
            {
                UICultures.Clear();
                // Stays empty until a listed culture matches the pending name exactly.
                string foundCurrentUICultureName = string.Empty;
                foreach (var cultureInfo in loadInfo.UICultures)
                {
                    UICultures.Add(cultureInfo);
                    if (loadInfo.CurrentUICultureName == cultureInfo.Name)
					{
                        foundCurrentUICultureName = loadInfo.CurrentUICultureName;
					}
                }

                // if we didn't match exactly, is there a neutral match
                if (string.IsNullOrEmpty(foundCurrentUICultureName))
                {
                	// Example: the pending culture is "de-AT" and the list has "de" and "en"; its
                	// Parent is "de", so "de" is selected. If nothing matches, the selection stays
                	// empty. An unknown culture name makes the CultureInfo constructor throw
                	// CultureNotFoundException.
                	var neutralCultureInfo = new CultureInfo(loadInfo.CurrentUICultureName).Parent;
					if (neutralCultureInfo != null)
					{
                        foreach (var cultureInfo in UICultures)
                        {
                            if (neutralCultureInfo.Name == cultureInfo.Name)
                            {
                                foundCurrentUICultureName = cultureInfo.Name;
                            }
                        }
					}
                    else
                    {
                        foundCurrentUICultureName = loadInfo.CurrentUICultureName;
                    }
                }

                // When the chosen name differs from the current one, the setter sets IsDirty.
                CurrentUICultureName = foundCurrentUICultureName;
                CurrentFormatCultureName = loadInfo.CurrentFormatCultureName;
            }

            base.LoadFromModelCompleted(operationState);
        }

        protected override void SaveToModel()
        {
            // Do this on the UI thread so that we don't have to worry about setting 'CultureInfo.CurrentUICulture' 
            // on various worker threads.
            G.MainForm.Invoke(new Action(() =>
            {
                // Converts the selected name back to a CultureInfo; the culture manager holds it
                // as pending and the running threads' cultures are not changed here.
                SyriRenCultureManager.PendingUICulture = CultureInfo.GetCultureInfoByIetfLanguageTag(CurrentUICultureName);
            }));
        }
       
        public BindingList<CultureInfo> UICultures
        {
            get { return m_uiCultures; }
            set
            {
                // Compared by reference, so assigning the same list again raises no change
                // notification.
                if (!ReferenceEquals(m_uiCultures, value))
                {
                    m_uiCultures = value;
                    RaisePropertyChangedEvent("UICultures");
                }
            }
        }

        public string CurrentUICultureName
        {
            get { return m_currentUICultureName; }
            set
            {
                // Compared as strings; the change event fires only on a real change, and so does
                // the dirty flag that triggers a save.
                if (m_currentUICultureName != value)
                {
                    m_currentUICultureName = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("CurrentUICultureName");
                }
            }
        }
       
       public string CurrentFormatCultureName
        {
            get { return m_currentFormatCultureName; }
            set
            {
                if (m_currentFormatCultureName != value)
                {
                    m_currentFormatCultureName = value;
                    RaisePropertyChangedEvent("CurrentFormatCultureName");
                }
            }
        }
    }

    internal class CultureSettingsInfo
    {
        public CultureSettingsInfo()
        {
            // Sort UICultures
            UICultures = new List<CultureInfo>(SyriRenCultureManager.AvailableUICultures);
            // Sorted by NativeName with a case-insensitive invariant comparison, so the list order
            // does not depend on the current culture.
            UICultures.Sort((lhs, rhs) => string.Compare(lhs.NativeName, rhs.NativeName, StringComparison.InvariantCultureIgnoreCase));

            // Uses the pending culture rather than the current one, so reopening the page after an
            // unapplied change shows that choice.
            CurrentUICultureName = SyriRenCultureManager.PendingUICulture.Name;
            CurrentFormatCultureName = CultureInfo.CurrentCulture.NativeName;
        }

        public List<CultureInfo> UICultures { get; set; }
        public string CurrentUICultureName { get; set; }
        public string CurrentFormatCultureName { get; set; }
    }
}
