/*
 * Product licence kind; Unknown is zero, the default value.
 */
namespace Syriren.Core.Types.Products
{
    public enum LicenseType
    {
        Unknown = 0,
    }
}
