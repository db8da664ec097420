/*
 * Holds one problem found by a check as a title, subtitle and help text for display in a list of
 * item view models. Identity comes from ID, built from Title and Subtitle only, so Equals treats
 * two problems with the same title and subtitle as the same item even when their help differs.
 */
using System;
using System.Globalization;

using SyriRen.Werks.Controls;

namespace SyriRen.Werks.FirstRunWizard
{
    public class TaskProblem : IItemViewModel, IEquatable<IItemViewModel>
    {
        public TaskProblem(string title, string subtitle, string help)
        {
            Title = title;
            Subtitle = subtitle;
            Help = help;
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Help { get; set; }

        /// <summary>
        /// The other item must be a TaskProblem, or the cast throws InvalidCastException; all three
        /// texts are copied over.
        /// </summary>
        public void Refresh(IItemViewModel other, bool fullRefresh = false)
        {
            TaskProblem otherProblem = (TaskProblem)other;
            Title = otherProblem.Title;
            Subtitle = otherProblem.Subtitle;
            Help = otherProblem.Help;
        }

        public string ID
        {
            get
            {
                // For Title "Disk" and Subtitle "Full" this gives "Disk_Full"; a null part becomes
                // an empty segment.
                return string.Format(CultureInfo.InvariantCulture, "{0}_{1}", Title, Subtitle);
            }
        }

        #region IEquatable<IItemViewModel> Members

        public bool Equals(IItemViewModel other)
        {
            return this.ID == other.ID;
        }

        #endregion

        #region IItemViewModel Members

        /// <summary>
        /// The three members are strings, so the new object shares them with this one.
        /// </summary>
        IItemViewModel IItemViewModel.Clone()
        {
            // A shallow copy is all we need.
            return new TaskProblem(Title, Subtitle, Help);
        }

        #endregion
    }
}
