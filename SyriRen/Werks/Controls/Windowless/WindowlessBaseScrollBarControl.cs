/*
 * Base for scroll bars drawn inside a windowless scrollable host. The constructor subscribes to
 * the host's container-size, content-size and scroll events. Each handler caches the new value,
 * recomputes the visible-to-total height ratio and then calls a virtual hook, so a subclass hook
 * already sees the updated sizes and Ratio. Scroll events also repaint the bar's bounds after the
 * hook has run.
 */
using System.Drawing;

namespace SyriRen.Werks.Controls.Windowless
{
   public abstract class WindowlessBaseScrollBarControl : WindowlessControl
   {
      private Size m_containerSize;
      private Size m_contentSize;
      private readonly IWindowlessScrollableHost m_owner;
      /// <summary>
      /// Container height divided by content height; 1 until a non-empty content size arrives.
      /// </summary>
      private float  m_ratio = 1;

      protected float Ratio { get { return m_ratio; } }

      protected Size ContainerSize
      {
         get { return m_containerSize; }
      }

      protected Size ContentSize
      {
         get { return m_contentSize; }
      }

      protected IWindowlessScrollableHost Owner
      {
         get { return m_owner; }
      }

      protected WindowlessBaseScrollBarControl(IWindowlessScrollableHost owner)
         : base(owner)
      {
         m_owner = owner;
         m_owner.ContainerSizeChanged += OnContainerBoundsChanged;
         m_owner.ContentSizeChanged += OnContentSizeChanged;
         m_owner.ContentScrolled += OnContentScrolled;
      }

      protected virtual void OnContainerSizeChanged(Size m_containerSize) { }

      protected virtual void OnContentSizeChanged(Size contentSize) { }

      protected virtual void OnContentScrolled(Point scrollPos) { }

      private void OnContainerBoundsChanged(object sender, PropertyValueChangedEventArgs<Size> e)
      {
         m_containerSize = e.NewValue;
         ResetRatio();
         OnContainerSizeChanged(m_containerSize);
      }

      private void OnContentSizeChanged(object sender, PropertyValueChangedEventArgs<Size> e)
      {
         m_contentSize = e.NewValue;
         ResetRatio();
         OnContentSizeChanged(m_contentSize);
      }

      private void OnContentScrolled(object sender, PropertyValueChangedEventArgs<Point> e)
      {
         OnContentScrolled(e.NewValue);
         // Repaints after the hook so the subclass can first update any position it draws from.
         Invalidate(Bounds);
      }

      private void ResetRatio()
      {
         // With no content the ratio falls back to 1 and Visible is left as it was.
         if(m_contentSize.IsEmpty)
         {
            m_ratio = 1;
            return;
         }

         // Example: container 200 high and content 800 high gives 0.25, so the bar is shown;
         // content 150 high gives about 1.33, so it is hidden because everything fits.
         m_ratio = (float)m_containerSize.Height/m_contentSize.Height;
         Visible = 0 < m_ratio && m_ratio < 1;
      }
   }
}
