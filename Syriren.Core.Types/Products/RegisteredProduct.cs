using System;

namespace Syriren.Core.Types.Products
{
    /// <summary>
    /// A product registered to the user's account. The dates are UTC and null when unknown.
    /// </summary>
    public class RegisteredProduct : Product
    {
        public bool IsAutoRenew { get; set; }

        public DateTime? DateExpires { get; set; }

        public DateTime? DateRegistered { get; set; }
    }
}
