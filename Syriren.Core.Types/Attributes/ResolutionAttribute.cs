using System;

namespace Syriren.Core.Attributes
{
    /// <summary>
    /// Picture size in pixels of a resolution enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResolutionAttribute : Attribute
    {
        public ResolutionAttribute(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
