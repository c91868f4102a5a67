// A stand-in for the Windows Phone SDK (the store API): the store answers unpaid. A purchase request
// completes without buying; only a test's own call may make a product licence active.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        private static readonly LicenseInformation licenseInformation = new LicenseInformation();

        public static LicenseInformation LicenseInformation
        {
            get { return licenseInformation; }
        }

        public static Task<string> RequestProductPurchaseAsync(string productId, bool includeReceipt)
        {
            Console.WriteLine("Store: purchase requested for " + productId);
            return Task.FromResult(string.Empty);
        }

        public static void ReportProductFulfillment(string productId)
        {
            Console.WriteLine("Store: fulfillment reported for " + productId);
        }
    }

    public sealed class LicenseInformation
    {
        public ProductLicenses ProductLicenses { get; private set; }

        internal LicenseInformation()
        {
            this.ProductLicenses = new ProductLicenses();
        }
    }

    /// <summary>
    /// A product with no licence gives null.
    /// </summary>
    public sealed class ProductLicenses
    {
        private readonly Dictionary<string, ProductLicense> licenses = new Dictionary<string, ProductLicense>();

        public ProductLicense this[string productId]
        {
            get
            {
                ProductLicense license;
                return this.licenses.TryGetValue(productId, out license) ? license : null;
            }

            set
            {
                this.licenses[productId] = value;
            }
        }
    }

    public sealed class ProductLicense
    {
        public bool IsActive { get; set; }
    }
}
