/*
 * What a product limit restricts; CloudStorage is zero, the default.
 */
namespace Syriren.Core.Types.Products
{
    public enum ProductLimitType
    {
        CloudStorage = 0,
    }
}
