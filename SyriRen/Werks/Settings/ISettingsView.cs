/*
 * Settings dialog view for SettingsPresenter. It shows modally, exposes its accordion sections and
 * the current item, carries Busy and Dirty flags, and prompts about unsaved changes and errors.
 * Through ISynchronizeInvoke, worker threads can marshal calls onto its UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Settings.Pages;

namespace SyriRen.Werks.Settings
{
    /// <summary>
    /// Settings view interface implemented by models to provide the list of general settings.
    /// </summary>
    public interface ISettingsView : ISynchronizeInvoke, IDisposable
    {
        SettingsPresenter Presenter { get; set; }

        DialogResult ShowDialog();
        void Close();

        bool Visible { get; set; }

        bool Busy { get; set; }
        bool Dirty { get; set; }

        Point Location { get; set; }

        string Title { get; set; }
        string Description { get; set; }

        IList<AccordionSection> Sections { get; set; }

        AccordionSection CurrentSection { get; set; }
        AccordionSectionItem CurrentSectionItem { get; set; }

        /// <summary>
        /// Declared as a non-generic IList, so callers must cast its items.
        /// </summary>
        IList Controls { get; }

        DialogResult PromptToSaveChanges();

        DialogResult ReportError(string message);

        SettingsPage NullPage { get; }
    }
}
