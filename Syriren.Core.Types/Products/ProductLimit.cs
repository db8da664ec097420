using System;

namespace Syriren.Core.Types.Products
{
    /// <summary>
    /// One limit of a product: what it limits and how much, in Unit units of UnitId.
    /// </summary>
    public class ProductLimit
    {
        public Guid LimitId { get; set; }

        public ProductLimitType LimitTypeId { get; set; }

        public long Unit { get; set; }

        public UnitType UnitId { get; set; }
    }
}
