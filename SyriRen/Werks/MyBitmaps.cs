/*
 * Each property getter builds an embedded resource name from a fixed prefix, a literal naming that
 * image and an extension. It then asks ResourceLoader.Current for a localized icon or bitmap. The
 * load runs on every property read and nothing is cached here, so each read is a fresh request to
 * the loader. Callers that need to reuse one instance must keep the object they received.
 */
using System.Drawing;

namespace SyriRen.Werks
{
    /// <summary>
    /// The program's shared icons and bitmaps, loaded once from the embedded resources.
    /// </summary>
    public static class MyBitmaps
    {
        /// <summary>
        /// For example, this getter requests "SyriRen.Werks.Icons.CommandCenterIcon.ico". The
        /// literal must match the embedded resource's file name exactly, because renaming the
        /// property alone changes nothing.
        /// </summary>
        public static Icon CommandCenterIcon { get { return LoadIcon("CommandCenterIcon"); } }
        public static Icon CommandCenterIconDim { get { return LoadIcon("CommandCenterIconDim"); } }

        /// <summary>
        /// The jog folder and the file names both carry "Jog", so this getter requests
        /// "SyriRen.Werks.Images.Jog.Jog_FrameLeft.png". The prefix must not be dropped from the
        /// literal.
        /// </summary>
        public static Bitmap Jog_FrameLeft { get { return LoadJog("Jog_FrameLeft"); } }
        public static Bitmap Jog_FrameLeft_Down { get { return LoadJog("Jog_FrameLeft_Down"); } }
        public static Bitmap Jog_FrameRight { get { return LoadJog("Jog_FrameRight"); } }
        public static Bitmap Jog_FrameRight_Down { get { return LoadJog("Jog_FrameRight_Down"); } }
        public static Bitmap Jog_NextSeg { get { return LoadJog("Jog_NextSeg"); } }
        public static Bitmap Jog_NextSeg_Down { get { return LoadJog("Jog_NextSeg_Down"); } }
        public static Bitmap Jog_PrevSeg { get { return LoadJog("Jog_PrevSeg"); } }
        public static Bitmap Jog_PrevSeg_Down { get { return LoadJog("Jog_PrevSeg_Down"); } }
        public static Bitmap Jog_Play { get { return LoadJog("Jog_Play"); } }
        public static Bitmap Jog_Play_Down { get { return LoadJog("Jog_Play_Down"); } }
        public static Bitmap Jog_Play_Checked { get { return LoadJog("Jog_Play_Checked"); } }
        public static Bitmap Jog_Play_CheckedDown { get { return LoadJog("Jog_Play_CheckedDown"); } }
        public static Bitmap Jog_ShuttleWheel { get { return LoadJog("Jog_ShuttleWheel"); } }
        public static Bitmap Jog_ShuttleWheel_Down { get { return LoadJog("Jog_ShuttleWheel_Down"); } }

        /// <summary>
        /// For example, this getter requests "SyriRen.Werks.Images.VideoPanel.VideoPanel_1.png".
        /// </summary>
        public static Bitmap VideoPanel_1 { get { return LoadVideoPanel("VideoPanel_1"); } }
        public static Bitmap VideoPanel_4 { get { return LoadVideoPanel("VideoPanel_4"); } }
        public static Bitmap VideoPanel_6_Large { get { return LoadVideoPanel("VideoPanel_6_Large"); } }
        public static Bitmap VideoPanel_6_Small { get { return LoadVideoPanel("VideoPanel_6_Small"); } }

        private static Icon LoadIcon(string name)
        {
            return ResourceLoader.Current.TryLoadLocalizedIconResource("SyriRen.Werks.Icons." + name + ".ico");
        }

        /// <summary>
        /// Jog images and video panel images differ only in the folder segment of the name, and
        /// both load as .png bitmaps.
        /// </summary>
        private static Bitmap LoadJog(string name)
        {
            return ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Jog." + name + ".png");
        }

        private static Bitmap LoadVideoPanel(string name)
        {
            return ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.VideoPanel." + name + ".png");
        }
    }
}
