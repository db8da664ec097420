/*
 * Named list type for a product's limits, held by Product.ProductLimits.
 */
using System.Collections.Generic;

namespace Syriren.Core.Types.Products
{
    public class ProductLimitList : List<ProductLimit>
    {
    }
}
