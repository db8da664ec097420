namespace SyriRen.Werks
{
    /// <summary>
    /// Corner of the video in which the camera's overlay text is drawn; the values are passed
    /// unchanged to the video engine.
    /// </summary>
    public enum TextAlign
    {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3
    }
}
