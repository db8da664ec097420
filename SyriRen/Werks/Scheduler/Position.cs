using System;

namespace SyriRen.Werks.Scheduler
{
    /// <summary>
    /// Position defines the position of the passed control according to the client control.
    /// </summary>
    [Flags]
    public enum Position
    {
        /// <summary>
        /// None is zero and each side uses its own bit, so values can be combined and tested with
        /// HasFlag.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// The bits start at 1 shifted by 1, so bit 0 is never used.
        /// </summary>
        Left = 0x1 << 1,
        Top = 0x1 << 2,
        Right = 0x1 << 3,
        Bottom = 0x1 << 4,
        Center = 0x1 << 5,
        /// <summary>
        /// Combined value: for example Top plus Center is 4 plus 32, which is 36.
        /// </summary>
        TopCenter = Top | Center,
        BottomCenter = Bottom | Center,
        LeftTop = Left | Top,
        LeftCenter = Left | Center,
        LeftBottom = Left | Bottom,
        RightTop = Right | Top,
        RightCenter = Right | Center,
        RightBottom = Right | Bottom
    }
}
