namespace SyriRen.Werks
{
    /// <summary>
    /// Layout of the camera images. The value of a layout that shows a number of images equals
    /// that number, so a camera count cast to this type names the layout that shows them all.
    /// </summary>
    public enum ImageLayoutStyle
    {
        Undefined = 0,
        OneImage = 1,
        FourImages = 4,
        SixImages = 6,
        Grid = 17,
        Asymmetrical = 18
    }
}
