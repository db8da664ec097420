/*
 * Plain data holder for a product; ProductCollection's XmlSerializer writes and reads its public
 * properties, including the limit list.
 */
using System;

namespace Syriren.Core.Types.Products
{
    /// <summary>
    /// A product of the online service and the limits it grants.
    /// </summary>
    public class Product
    {
        /// <summary>
        /// Starts as an empty list, so a new product's ProductLimits is not null until the setter
        /// replaces it.
        /// </summary>
        private ProductLimitList m_productLimits = new ProductLimitList();

        public Guid ProductId { get; set; }

        public string Sku { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsActive { get; set; }

        public LicenseType LicenseId { get; set; }

        public ProductCategory CategoryId { get; set; }

        public ProductLimitList ProductLimits
        {
            get { return m_productLimits; }
            set { m_productLimits = value; }
        }
    }
}
