// Stand-in for the Telerik WinForms controls: the element tree a control lays out, paints and hit-tests.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    /// <summary>
    /// A part of a control's surface. BoundingRectangle is relative to the parent element,
    /// ControlBoundingRectangle to the control.
    /// </summary>
    public class RadElement
    {
        public RadElement()
        {
            Children = new RadElementCollection(this);
            LayoutEngine = new RadLayoutEngine(this);
        }

        public RadElement Parent { get; internal set; }

        public RadElementCollection Children { get; private set; }

        public RadLayoutEngine LayoutEngine { get; private set; }

        public Padding Padding { get; set; }

        public Rectangle BoundingRectangle { get; set; }

        public Rectangle ControlBoundingRectangle
        {
            get
            {
                Rectangle bounds = BoundingRectangle;
                if (Parent != null)
                {
                    bounds.Offset(Parent.ControlBoundingRectangle.Location);
                }
                return bounds;
            }
        }
    }

    public class RadElementCollection : Collection<RadElement>
    {
        private readonly RadElement owner;

        internal RadElementCollection(RadElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, RadElement item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class RadLayoutEngine
    {
        private readonly RadElement element;

        internal RadLayoutEngine(RadElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// The size the element was last laid out in.
        /// </summary>
        public Size AvailableSize
        {
            get { return element.BoundingRectangle.Size; }
        }
    }

    /// <summary>
    /// The element standing for the whole control.
    /// </summary>
    public class RootRadElement : RadElement
    {
        private readonly Control control;

        internal RootRadElement(Control control)
        {
            this.control = control;
        }

        public Rectangle ControlBounds
        {
            get { return control.Bounds; }
            set { control.Bounds = value; }
        }
    }
}
