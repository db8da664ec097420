using System.Collections.Generic;
using Syriren.Core.Interfaces;

namespace Syriren.Core.Types
{
    public class RegisterCameraCollection : List<IRegisterCamera>
    {
        /// <summary>
        /// Adds a camera with this address and returns it so its other values can be set.
        /// </summary>
        public IRegisterCamera AddNew(MacAddress mac)
        {
            RegisterCamera camera = new RegisterCamera(mac);
            Add(camera);
            return camera;
        }
    }
}
