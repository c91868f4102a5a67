/*
 * Reports whether the app runs as a trial, with an optional override, and opens the store detail
 * page for purchase only while it is a trial.
 */
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;
using System;

namespace SolveNor.WindowsPhone
{
    public class LicenseService
    {
        readonly LicenseInformation licenseInformation;

        public static LicenseService Current
        {
            get;
            private set;
        }

        static LicenseService()
        {
            Current = new LicenseService();
        }

        public bool? IsTrialOverride
        {
            get;
            set;
        }

        public bool IsTrial
        {
            get
            {
                // A non-null IsTrialOverride replaces the store answer; for example, false makes
                // IsTrial false and Buy a no-op.
                return IsTrialOverride ?? licenseInformation.IsTrial();
            }
        }

        public LicenseService()
        {
            licenseInformation = new LicenseInformation();
        }

        public void Buy(Guid contentId, MarketplaceContentType contentType = MarketplaceContentType.Applications)
        {
            if (!this.IsTrial)
            {
                return;
            }

            // The Guid is passed in its default hyphenated text form.
            new MarketplaceDetailTask
            {
                ContentType = contentType,
                ContentIdentifier = contentId.ToString(),
            }.Show();
        }
    }
}
