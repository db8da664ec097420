/*
 * Three horizontal alignment choices for a timeline cursor.
 */
namespace SyriRen.Werks.TimeLine
{
    public enum CursorAlignment
    {
        Left,
        Center,
        Right
    }
}
