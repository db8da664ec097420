using System;
using Syriren.Core.Interfaces.Device;

namespace Syriren.Core.Interfaces
{
    /// <summary>
    /// What the online service records of a camera.
    /// </summary>
    public interface IRegisterCamera : IDevice
    {
        Guid SiteGuid { get; set; }

        bool Online { get; set; }

        string Firmware { get; set; }

        string Name { get; set; }

        int ProductId { get; set; }
    }
}
