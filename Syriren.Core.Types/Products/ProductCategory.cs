/*
 * Product category; Unknown is zero, the default of CategoryId.
 */
namespace Syriren.Core.Types.Products
{
    public enum ProductCategory
    {
        Unknown = 0,
    }
}
