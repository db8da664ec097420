using Syriren.Core.Types;

namespace Syriren.Core.Interfaces.Device
{
    /// <summary>
    /// A device known by its hardware address.
    /// </summary>
    public interface IDevice
    {
        MacAddress Mac { get; set; }
    }
}
