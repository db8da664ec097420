/*
 * Resolution list whose AddNew appends a new resolution and returns it, so callers can then fill
 * its bit rates.
 */
using System.Collections.Generic;

namespace Syriren.Core.Types
{
    public class AllowedResolutionCollection : List<AllowedResolution>
    {
        public AllowedResolution AddNew(string name, string value)
        {
            AllowedResolution resolution = new AllowedResolution(name, value);
            Add(resolution);
            return resolution;
        }
    }
}
