/*
 * Implements IRegisterCamera with properties that only store what is set; the constructor takes
 * the address that RegisterCameraCollection.AddNew passes in.
 */
using System;
using Syriren.Core.Interfaces;

namespace Syriren.Core.Types
{
    /// <summary>
    /// A camera as registered with the online service.
    /// </summary>
    public class RegisterCamera : IRegisterCamera
    {
        public RegisterCamera(MacAddress mac)
        {
            Mac = mac;
        }

        public MacAddress Mac { get; set; }

        public Guid SiteGuid { get; set; }

        public bool Online { get; set; }

        public string Firmware { get; set; }

        public string Name { get; set; }

        public int ProductId { get; set; }
    }
}
