using System;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Settings.Pages;

namespace SyriRen.Werks.Settings.Controls
{
    /// <summary>
    /// Settings sidebar entry for one camera; its identity is the camera ID, not the text or the
    /// page.
    /// </summary>
    public class AccordionSectionCameraItem : AccordionSectionItem, IItemViewModel, IEquatable<IItemViewModel>
    {
        readonly CameraInfo  m_cameraInfo;

        public AccordionSectionCameraItem(string text, SettingsPage page, int pageIndex, CameraInfo cameraInfo)
            : base(text, page, null, null, null, pageIndex)
        {
            m_cameraInfo = cameraInfo;
        }

        /// <summary>
        /// The shared NullCameraInfo never renames the item, so its text stays as given to the
        /// constructor.
        /// </summary>
        public void Refresh(IItemViewModel other, bool fullRefresh = false)
        {
            if(m_cameraInfo != NullCameraInfo.Instance)
            {
                Text = m_cameraInfo.Name;
            }
        }

        public string ID { get { return m_cameraInfo.ID; } }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(IItemViewModel other)
        {
            return m_cameraInfo.ID == other.ID;
        }

        public CameraInfo CameraInfo { get { return m_cameraInfo; } }

        public override string ToString()
        {
            return string.Format("AccordionSectionCameraItem Text:{0} Index:{1} <{2}>", Text, PageIndex, m_cameraInfo);
        }

        /// <summary>
        /// The clone shares the same page and CameraInfo instance, so disposing either item
        /// disposes the shared page.
        /// </summary>
        IItemViewModel IItemViewModel.Clone()
        {
            return new AccordionSectionCameraItem(Text, Page, PageIndex, m_cameraInfo);
        }
    }
}
