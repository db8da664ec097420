// Stand-in for the vendor device host: the small objects its calls hand out (lists, maps, motion zones, live
// image parameters and media samples), with the members the program calls on them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    /// <summary>
    /// A list of strings, structures or interfaces (IMeldeToStringList, IMeldeToInterfaceList_*, IMeldeToStructList_*).
    /// </summary>
    internal class ItemList
    {
        public readonly List<object> Items;
        public readonly object Com;

        public ItemList(IEnumerable<object> items, params string[] interfaces)
        {
            Items = new List<object>(items ?? Enumerable.Empty<object>());
            Com = Stand.For(this, interfaces);
        }

        /// <summary>
        /// The strings of an IMeldeToStringList the program passes in; none for null.
        /// </summary>
        public static List<string> Strings(object list)
        {
            IMeldeToStringList strings = list as IMeldeToStringList;
            List<string> result = new List<string>();
            for (int i = 0; strings != null && i < strings.Count; i++)
            {
                result.Add(strings[i]);
            }
            return result;
        }

        public int Count
        {
            get
            {
                lock (Items)
                {
                    return Items.Count;
                }
            }
        }

        public object this[int index]
        {
            get
            {
                lock (Items)
                {
                    return Items[index];
                }
            }
            set
            {
                lock (Items)
                {
                    Items[index] = value;
                }
            }
        }

        public void Add(object item)
        {
            lock (Items)
            {
                Items.Add(item);
            }
        }
    }

    /// <summary>
    /// A map from names to strings or interfaces (IMeldeToStringMap, IMeldeToStringToInterfaceMap_*), also used
    /// for a media delivery method and its data items.
    /// </summary>
    internal sealed class Map
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

        public Map(string methodId)
        {
            MethodId = methodId;
        }

        public string MethodId { get; private set; }

        public int Count
        {
            get
            {
                lock (m_items)
                {
                    return m_items.Count;
                }
            }
        }

        public object this[string key]
        {
            get
            {
                object value;
                lock (m_items)
                {
                    return m_items.TryGetValue(key, out value) ? value : null;
                }
            }
            set
            {
                lock (m_items)
                {
                    m_items[key] = value;
                }
            }
        }

        public bool Contains(string key)
        {
            lock (m_items)
            {
                return m_items.ContainsKey(key);
            }
        }

        public bool ContainsDataItem(string name)
        {
            return Contains(name);
        }
    }

    internal sealed class ZoneList : ItemList
    {
        public ZoneList()
            : base(null, "IMeldeToCameraVideoMotionZoneList")
        {
        }

        public object CreateNewRectangleMotionZone(MeldeToRectangle rectangle)
        {
            return new Zone(rectangle.ToRectangle()).Com;
        }
    }

    /// <summary>
    /// A rectangular motion zone, its polygon and the polygon's corner points.
    /// </summary>
    internal sealed class Zone
    {
        public readonly Rectangle Rectangle;
        public readonly object Com;

        public Zone(Rectangle rectangle)
        {
            Rectangle = rectangle;
            Com = Stand.For(this, "IMeldeToCameraVideoMotionZone");
        }

        public object Polygon
        {
            get { return Stand.For(this, "IMeldeToPolygon"); }
        }

        public MeldeToRectangle Bounds
        {
            get { return MeldeToRectangle.FromRectangle(Rectangle); }
        }

        public object Points
        {
            get
            {
                Rectangle r = Rectangle;
                return new ItemList(new[] { Point(r.Left, r.Top), Point(r.Right, r.Top), Point(r.Right, r.Bottom), Point(r.Left, r.Bottom) }, "IMeldeToStructList_MeldeToPoint").Com;
            }
        }

        public bool IsRectangle()
        {
            return true;
        }

        public bool EquivalentToRectangle(MeldeToRectangle rectangle)
        {
            return rectangle.ToRectangle() == Rectangle;
        }

        public bool IntersectsRectangle(MeldeToRectangle rectangle)
        {
            return rectangle.ToRectangle().IntersectsWith(Rectangle);
        }

        private static object Point(int x, int y)
        {
            return new MeldeToPoint { X = x, Y = y };
        }
    }

    internal sealed class ImageParameters
    {
        public readonly object Com;

        public ImageParameters(MeldeToSize resolution, int quality, string mimeType, MeldeToRectangle imageBounds)
        {
            Resolution = resolution;
            Quality = quality;
            MimeType = mimeType;
            ImageBounds = imageBounds;
            Com = Stand.For(this, "IMeldeToLiveImageParameters");
        }

        public MeldeToSize Resolution { get; private set; }

        public int Quality { get; private set; }

        public string MimeType { get; private set; }

        public MeldeToRectangle ImageBounds { get; private set; }
    }

    /// <summary>
    /// A media sample (ISample): bytes in native memory, freed with the sample.
    /// </summary>
    internal sealed class Sample
    {
        private readonly IntPtr m_buffer;
        private readonly int m_size;
        public readonly object Com;

        public Sample(byte[] data)
        {
            m_size = data.Length;
            m_buffer = Marshal.AllocHGlobal(Math.Max(1, m_size));
            Marshal.Copy(data, 0, m_buffer, m_size);
            Com = Stand.For(this, "ISample");
        }

        ~Sample()
        {
            Marshal.FreeHGlobal(m_buffer);
        }

        public IntPtr BufferPointer
        {
            get { return m_buffer; }
        }

        public int GetBufferSize()
        {
            return m_size;
        }

        public int GetTotalSampleSize()
        {
            return m_size;
        }
    }
}
