/*
 * Carries the parent and category XML elements, plus a culture, for a category-change
 * notification. Unless one is passed in, the culture is the current thread's UI culture, read when
 * the object is built.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Threading;

namespace SyriRen.Werks.Diagnostics
{
    public class CategoryChangedEventArgs : EventArgs
    {
        protected XmlElement _parent;
        protected XmlElement _category;
        protected CultureInfo _culture;


        public CategoryChangedEventArgs(XmlElement category)
        {
            _category = category;
            // The parent is taken from the category's parent node. It stays null when category is
            // null or when that node is not an element, such as the document node.
            if (_category != null)
                _parent = category.ParentNode as XmlElement;

            _culture = Thread.CurrentThread.CurrentUICulture;

        }

        public CategoryChangedEventArgs(XmlElement parent, XmlElement category)
        {
            _parent = parent;
            _category = category;
            _culture = Thread.CurrentThread.CurrentUICulture;
        }

        public CategoryChangedEventArgs(CultureInfo culture, XmlElement parent, XmlElement category)
        {
            _parent = parent;
            _category = category;
            _culture = culture;
        }

        public XmlElement Parent
        {
            get { return _parent; }
        }

        public XmlElement Category
        {
            get { return _category; }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
        }
    }
}
