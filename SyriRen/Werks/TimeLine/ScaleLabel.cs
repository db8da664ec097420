namespace SyriRen.Werks.TimeLine
{
    using System.Drawing;
    using SyriRen.Werks.Controls.Windowless;

    /// <summary>
    /// Class for drawing the scale label.
    /// </summary>
    internal class ScaleLabel : WindowlessLabel
    {
        /// <summary>
        /// Initializes a new instance of the ScaleLabel class.
        /// </summary>
        /// <param name="owner">The windowless host.</param>
        /// <param name="scaleSlider">Not Used.</param>
        public ScaleLabel(IWindowlessHost owner, ScaleSlider scaleSlider)
            : base(owner)
        {
            // The scaleSlider argument is not stored or used.
            Foreground = Color.White;
            TextAlign = ContentAlignment.MiddleCenter;
            // White centred text sits over a centred background image, so the label's look depends
            // on that image loading.
            BackgroundImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.ScaleLabelBackground.png", false);
            ImageAlign = ContentAlignment.MiddleCenter;
        }
    }
}
