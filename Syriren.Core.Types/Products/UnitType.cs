/*
 * Units of a product limit's Unit value, from Byte (zero) to TB.
 */
namespace Syriren.Core.Types.Products
{
    public enum UnitType
    {
        Byte = 0,
        KB = 1,
        MB = 2,
        GB = 3,
        TB = 4,
    }
}
