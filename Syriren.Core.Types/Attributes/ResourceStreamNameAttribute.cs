using System;

namespace Syriren.Core.Attributes
{
    /// <summary>
    /// Name of the resource stream (a sound, an image) that belongs to an enum member. Read through
    /// EnumAttributeHelper.GetResourceStreamName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResourceStreamNameAttribute : Attribute
    {
        public ResourceStreamNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
