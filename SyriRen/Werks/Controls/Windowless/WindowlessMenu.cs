using System;
using System.Collections.Generic;
using System.Drawing;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// A vertical menu composed of <see cref="WindowlessButton"/>s.
    /// </summary>
    public class WindowlessMenu : System.Collections.CollectionBase, IList<WindowlessButton>
    {
        #region Nested Types

        /// <summary>
        /// A delegate representing an operation on a <see cref="WindowlessButton"/>.
        /// </summary>
        /// <param name="button"></param>
        private delegate void ButtonDelegate(WindowlessButton button);

        #endregion

        #region Fields

        /// <summary>
        /// A value indicating whether this menu and its buttons are visible.
        /// </summary>
        private bool m_visible;

        /// <summary>
        /// The image that is displayed when the items in this menu are disabled.
        /// </summary>
        private Bitmap m_imageDisabled;

        /// <summary>
        /// The image the is displayed when the cursor is over an item in this menu.
        /// </summary>
        private Bitmap m_imageHot;

        /// <summary>
        /// The image that is displayed when the items in this menu are in their normal state.
        /// </summary>
        private Bitmap m_imageNormal;

        /// <summary>
        /// The image that is displayed when an item in this menu is pressed.
        /// </summary>
        private Bitmap m_imagePressed;

        /// <summary>
        /// The color of text that is displayed over menu items when they are disabled.
        /// </summary>
        private Color m_textDisabledColor;

        /// <summary>
        /// The color of text that is displayed over a menu item when the cursor is over it.
        /// </summary>
        private Color m_textHotColor;

        /// <summary>
        /// The color of text that is displayed over a menu item when it is in its normal state.
        /// </summary>
        private Color m_textNormalColor;

        /// <summary>
        /// The color of text that is displayed over a menu item when it is pressed.
        /// </summary>
        private Color m_textPressedColor;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowlessMenu"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="IWindowlessHost"/> that owns this <see cref="WindowlessMenu"/>.</param>
        public WindowlessMenu(IWindowlessHost owner)
        {
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="WindowlessMenu"/> is visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_visible;
            }
            set
            {
                if (m_visible != value)
                {
                    m_visible = value;
                    // Each setter pushes to the buttons only when the value differs from the
                    // stored one, so reassigning the same value leaves buttons that were changed
                    // one by one untouched.
                    Foreach(delegate(WindowlessButton b) { b.Visible = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the image that is displayed when the items in this menu are disabled.
        /// </summary>
        public Bitmap ImageDisabled
        {
            get
            {
                return m_imageDisabled;
            }
            set
            {
                // Bitmap comparison here is by reference. A different Bitmap with identical pixels
                // still counts as a change and is pushed to every button.
                if (m_imageDisabled != value)
                {
                    m_imageDisabled = value;
                    Foreach(delegate(WindowlessButton b) { b.ImageDisabled = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the image the is displayed when the cursor is over an item in this menu.
        /// </summary>
        public Bitmap ImageHot
        {
            get
            {
                return m_imageHot;
            }
            set
            {
                if (m_imageHot != value)
                {
                    m_imageHot = value;
                    Foreach(delegate(WindowlessButton b) { b.ImageHot = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the image that is displayed when the items in this menu are in their normal state.
        /// </summary>
        public Bitmap ImageNormal
        {
            get
            {
                return m_imageNormal;
            }
            set
            {
                if (m_imageNormal != value)
                {
                    m_imageNormal = value;
                    Foreach(delegate(WindowlessButton b) { b.ImageNormal = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the image that is displayed when an item in this menu is pressed.
        /// </summary>
        public Bitmap ImagePressed
        {
            get
            {
                return m_imagePressed;
            }
            set
            {
                if (m_imagePressed != value)
                {
                    m_imagePressed = value;
                    Foreach(delegate(WindowlessButton b) { b.ImagePressed = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of text that is displayed over menu items when they are disabled.
        /// </summary>
        public Color TextDisabledColor
        {
            get
            {
                return m_textDisabledColor;
            }
            set
            {
                // Color equality also compares whether a colour is named. Color.Red and
                // Color.FromArgb(255, 0, 0) therefore differ, and setting one over the other
                // pushes again.
                if (m_textDisabledColor != value)
                {
                    m_textDisabledColor = value;
                    Foreach(delegate(WindowlessButton b) { b.TextDisabledColor = value; });
                }
            }
        }

        /// <summary>
        /// Get sor sets the color of text that is displayed over a menu item when the cursor is over it.
        /// </summary>
        public Color TextHotColor
        {
            get
            {
                return m_textHotColor;
            }
            set
            {
                if (m_textHotColor != value)
                {
                    m_textHotColor = value;
                    Foreach(delegate(WindowlessButton b) { b.TextHotColor = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of text that is displayed over a menu item when it is in its normal state.
        /// </summary>
        public Color TextNormalColor
        {
            get
            {
                return m_textNormalColor;
            }
            set
            {
                if (m_textNormalColor != value)
                {
                    m_textNormalColor = value;
                    Foreach(delegate(WindowlessButton b) { b.TextNormalColor = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of text that is displayed over a menu item when it is pressed.
        /// </summary>
        public Color TextPressedColor
        {
            get
            {
                return m_textPressedColor;
            }
            set
            {
                if (m_textPressedColor != value)
                {
                    m_textPressedColor = value;
                    Foreach(delegate(WindowlessButton b) { b.TextPressedColor = value; });
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Layouts the buttons in this menu for the top-right.
        /// </summary>
        /// <param name="topRight">The upper-right point where the menu should be layed out to.</param>
        /// <param name="deltaHeight">The change in height of the menu.</param>
        public void LayoutForTopRight(Point topRight, int deltaHeight)
        {
            // An empty menu is left alone, since this[0] would throw.
            if (Count > 0)
            {
                // All items take the first button's normal image size. Shifting left by that width
                // puts the right edge on topRight: topRight (300, 10) with a 40x20 image gives a
                // first button at (260, 10) and the next at (260, 30).
                Rectangle topItemBounds = new Rectangle(topRight, this[0].ImageNormal.Size);
                topItemBounds.Offset(-topItemBounds.Width, 0);
                LayoutButtons(topItemBounds, deltaHeight);
            }
        }

        /// <summary>
        /// Layouts the buttons in this menu for the top-left.
        /// </summary>
        /// <param name="topLeft">The upper-left point where the menu should be layed out to.</param>
        /// <param name="deltaHeight">The change in height of the menu.</param>
        public void LayoutForTopLeft(Point topLeft, int deltaHeight)
        {
            if (Count > 0)
            {
                // Same as the top-right layout, but the left edge sits on topLeft.
                LayoutButtons(new Rectangle(topLeft, this[0].ImageNormal.Size), deltaHeight);
            }
        }

        /// <summary>
        /// Performs the specified <see cref="ButtonDelegate"/> operation.
        /// </summary>
        /// <param name="operation">The operation to perform.</param>
        private void Foreach(ButtonDelegate operation)
        {
            // The operation must not add or remove buttons, because the underlying ArrayList
            // enumerator throws InvalidOperationException when the list changes during iteration.
            foreach (WindowlessButton button in this)
            {
                operation(button);
            }
        }

        /// <summary>
        /// Calculates the width of this menu.
        /// </summary>
        /// <returns>The width.</returns>
        public int CalcMenuWidth()
        {
            if (Count <= 0)
            {
                return 0;
            }

            // The width comes from the first button only; buttons are assumed to share one image
            // size.
            return this[0].ImageNormal.Width;
        }

        /// <summary>
        /// Calculates the height of this menu.
        /// </summary>
        /// <returns>The height.</returns>
        public int CalcMenuHeight()
        {
            if (Count <= 0)
            {
                return 0;
            }

            // The height assumes every button is as tall as the first: 4 buttons with 20-pixel
            // images give 80.
            return Count * this[0].ImageNormal.Height;
        }

        /// <summary>
        /// Layouts the buttons in this menu.
        /// </summary>
        /// <param name="topItemBounds">The bounds of the top item.</param>
        /// <param name="deltaHeight">The change in height from because of a layout change.</param>
        private void LayoutButtons(Rectangle topItemBounds, int deltaHeight)
        {
            // Only a negative deltaHeight changes item height, splitting the reduced total evenly
            // and truncating. With 4 items of 20 and a deltaHeight of -10, 70 / 4 = 17.5, so each
            // gets 17 and the total is 68. Zero or positive keeps the image height.
            if (deltaHeight < 0)
            {
                topItemBounds.Size = new Size(topItemBounds.Width, (int)((CalcMenuHeight() + deltaHeight) / (float)Count));
            }

            foreach (WindowlessButton button in this)
            {
                // Buttons are stacked in list order with no gap, all at the same x and the same
                // size.
                button.Bounds = topItemBounds;
                topItemBounds.Offset(0, topItemBounds.Height);
            }
        }

        #endregion

        #region IList<WindowlessButton> Members

        /// <summary>
        /// Gets the index of the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The index.</returns>
        public int IndexOf(WindowlessButton item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// Inserts the item at the specified index.
        /// </summary>
        /// <param name="index">The index to insert at.</param>
        /// <param name="item">The item to insert.</param>
        public void Insert(int index, WindowlessButton item)
        {
            // Insert and the indexer store the button as is; only Add copies the shared images,
            // colours and visibility onto it. CollectionBase rejects null with
            // ArgumentNullException.
            List.Insert(index, item);
        }

        /// <summary>
        /// Gets or sets the <see cref="WindowlessButton"/> at the specified index.
        /// </summary>
        /// <value></value>
        public WindowlessButton this[int index]
        {
            get
            {
                // Out-of-range indexes throw ArgumentOutOfRangeException from CollectionBase.
                return (WindowlessButton)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        #endregion

        #region ICollection<WindowlessButton> Members

        /// <summary>
        /// Adds an item to the <see cref="ICollection&lt;WindowlessButton&gt;"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="ICollection&lt;WindowlessButton&gt;"/>.</param>
        /// <exception cref="NotSupportedException">
        /// The <see cref="ICollection&lt;WindowlessButton&gt;"/> is read-only.
        /// </exception>
        public void Add(WindowlessButton item)
        {
            // The menu's current settings overwrite whatever the button had. A new menu is not
            // visible, so buttons added before Visible is set to true are hidden.
            item.Visible = Visible;
            item.ImageDisabled = ImageDisabled;
            item.ImageHot = ImageHot;
            item.ImageNormal = ImageNormal;
            item.ImagePressed = ImagePressed;
            item.TextDisabledColor = TextDisabledColor;
            item.TextHotColor = TextHotColor;
            item.TextNormalColor = TextNormalColor;
            item.TextPressedColor = TextPressedColor;

            List.Add(item);
        }

        /// <summary>
        /// Determines whether the <see cref="ICollection&lt;WindowlessButton&gt;"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="ICollection&lt;WindowlessButton&gt;"/>.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="item"/> is found in the <see cref="ICollection&lt;WindowlessButton&gt;"/>;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(WindowlessButton item)
        {
            return List.Contains(item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">The array index.</param>
        public void CopyTo(WindowlessButton[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ICollection&lt;WindowlessButton&gt;"/> is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="ICollection&lt;WindowlessButton&gt;"/> is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly
        {
            get
            {
                return List.IsReadOnly;
            }
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>True if removed; otherwise, false.</returns>
        public bool Remove(WindowlessButton item)
        {
            // Checked first because CollectionBase throws ArgumentException when removing a
            // missing item. This way a missing item returns false, as ICollection<T>.Remove
            // expects.
            bool contains = Contains(item);
            if (contains)
            {
                List.Remove(item);
            }

            return contains;
        }

        #endregion

        #region IEnumerable<WindowlessButton> Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The <see cref="IEnumerator&lt;WindowlessButton&gt;"/>.</returns>
        public new IEnumerator<WindowlessButton> GetEnumerator()
        {
            // Hides CollectionBase's non-generic enumerator, so foreach over the menu, as in
            // Foreach, yields typed buttons; each item is cast.
            foreach (object item in List)
            {
                yield return (WindowlessButton)item;
            }
        }

        #endregion
    }
}
