/*
 * Pairs a display name with a PTZ rectangle. Both are stored as given, with no checks, and either
 * can be replaced later through its setter.
 */
namespace SyriRen.Werks.PanTiltZoom
{
    using System.Drawing;

    public class PtzPreset
    {
        private string m_name;
        private Rectangle m_ptzPosition;

        public PtzPreset(string name, Rectangle ptzPosition)
        {
            m_name = name;
            m_ptzPosition = ptzPosition;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public Rectangle PtzPosition
        {
            get { return m_ptzPosition; }
            set { m_ptzPosition = value; }
        }
    }
}
