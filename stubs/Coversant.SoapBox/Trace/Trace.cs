// Stand-in for the Coversant SoapBox XMPP library: the packet trace (trace levels per class and
// a window listing the packets a session sends and receives).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Coversant.Trace
{
    public enum TraceLevel
    {
        Min,
        Info,
        LEVEL_3,
        High,
        Verbose,
        Max,
    }

    /// <summary>
    /// The trace level a class starts with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TraceableAttribute : Attribute
    {
        public TraceableAttribute(TraceLevel level)
        {
            Level = level;
        }

        public TraceLevel Level { get; private set; }
    }

    public class TraceSetting
    {
        public TraceLevel Level { get; set; }
    }

    /// <summary>
    /// The trace level of each class, by full name; a class without its own setting has the
    /// global level.
    /// </summary>
    public class TraceLevelSettings
    {
        private readonly Dictionary<string, TraceSetting> m_settings = new Dictionary<string, TraceSetting>();
        private TraceLevel m_globalLevel = TraceLevel.Info;

        public void SetGlobalLevel(TraceLevel level)
        {
            m_globalLevel = level;
        }

        public void SetLevel(string className, TraceLevel level)
        {
            GetSetting(className).Level = level;
        }

        public TraceSetting GetSetting(string className)
        {
            lock (m_settings)
            {
                TraceSetting setting;
                if (!m_settings.TryGetValue(className, out setting))
                {
                    m_settings[className] = setting = new TraceSetting { Level = m_globalLevel };
                }
                return setting;
            }
        }
    }

    /// <summary>
    /// Adds a row to its grid for each traced packet whose class is traced at Info or above.
    /// </summary>
    public class DataGridTraceListener
    {
        private readonly DataGridView m_grid;
        private readonly HashSet<Type> m_loaded = new HashSet<Type>();

        public delegate void TraceableClassLoadEventHandler(Type t, TraceLevel defaultLevel);

        /// <summary>
        /// Raised the first time the listener sees a traceable class.
        /// </summary>
        public event TraceableClassLoadEventHandler TraceableClassLoad;

        public DataGridTraceListener(DataGridView grid)
        {
            m_grid = grid;
            TraceLevelSettings = new TraceLevelSettings();
        }

        public TraceLevelSettings TraceLevelSettings { get; private set; }

        internal void Trace(Type type, string direction, string text)
        {
            bool first;
            lock (m_loaded)
            {
                first = m_loaded.Add(type);
            }
            if (first)
            {
                TraceableAttribute traceable = (TraceableAttribute)Attribute.GetCustomAttribute(type, typeof(TraceableAttribute));
                TraceLevel level = traceable == null ? TraceLevel.Info : traceable.Level;
                TraceableClassLoadEventHandler handler = TraceableClassLoad;
                if (handler != null)
                {
                    handler(type, level);
                }
            }
            if (TraceLevelSettings.GetSetting(type.FullName).Level >= TraceLevel.Info && m_grid.IsHandleCreated)
            {
                m_grid.BeginInvoke(new MethodInvoker(() => m_grid.Rows.Add(DateTime.Now.ToString("HH:mm:ss.fff"), direction, type.Name, text)));
            }
        }
    }

    /// <summary>
    /// The trace listeners of the open trace windows.
    /// </summary>
    public static class TraceListeners
    {
        private static readonly List<DataGridTraceListener> s_listeners = new List<DataGridTraceListener>();

        public static void TracePacket(Type type, string direction, string text)
        {
            DataGridTraceListener[] listeners;
            lock (s_listeners)
            {
                listeners = s_listeners.ToArray();
            }
            foreach (DataGridTraceListener listener in listeners)
            {
                listener.Trace(type, direction, text);
            }
        }

        internal static void Add(DataGridTraceListener listener)
        {
            lock (s_listeners)
            {
                s_listeners.Add(listener);
            }
        }

        internal static void Remove(DataGridTraceListener listener)
        {
            lock (s_listeners)
            {
                s_listeners.Remove(listener);
            }
        }
    }

    /// <summary>
    /// A window listing the traced packets while it is open.
    /// </summary>
    public class WTraceDisplay : Form
    {
        public WTraceDisplay()
        {
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            grid.Columns.Add("Time", "Time");
            grid.Columns.Add("Direction", "Direction");
            grid.Columns.Add("Class", "Class");
            grid.Columns.Add("Text", "Text");
            Controls.Add(grid);
            Text = "XMPP Trace";
            Width = 800;
            Height = 400;
            Listener = new DataGridTraceListener(grid);
            TraceListeners.Add(Listener);
            FormClosed += (sender, e) => TraceListeners.Remove(Listener);
        }

        public DataGridTraceListener Listener { get; private set; }
    }
}
