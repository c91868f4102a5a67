/*
 * Tracks total usage time in isolated storage settings and, once the total reaches 30 minutes,
 * offers a one-time donation prompt that leads to an in-app product purchase. Start and stop calls
 * bracket a session and add its length to the persisted total. The shown flag is also persisted,
 * so the prompt is not offered again once shown. Donation status is read from the store license of
 * the donate product.
 */
namespace Metronome
{
    using System;
    using System.IO.IsolatedStorage;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Windows.ApplicationModel.Store;

    internal class DonateService
    {
        private const string keyTotalTime = "DonateTimerService_TotalTime";
        private const string keyMessageShown = "DonateTimerService_MessageShown";

        private const string donateProductId = "metronome_donate";

        private TimeSpan totalTime;
        private DateTime sessionTime;

        private bool timerStarted;
        private bool messageShown;

        public static DonateService Current
        {
            get;
            set;
        }

        public DonateService()
        {
            // Missing keys start the total at zero and mark the prompt as not yet shown.
            if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue(keyTotalTime, out this.totalTime)) {
                this.totalTime = TimeSpan.Zero;
            }

            if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue(keyMessageShown, out this.messageShown)) {
                this.messageShown = false;
            }
        }

        public void StartMessageTimer()
        {
            if (this.timerStarted) {
                return;
            }

            // No timing happens once the user has donated or been prompted, because the total is
            // consulted only before the prompt.
            if (this.IsDonateComplited() || this.messageShown) {
                return;
            }

            this.sessionTime = DateTime.Now;
            this.timerStarted = true;
        }

        public void StopMessageTimer()
        {
            if (!this.timerStarted) {
                return;
            }

            // For example, a 10 minute session added to 25 stored minutes saves 35.
            this.totalTime += DateTime.Now - this.sessionTime;
            IsolatedStorageSettings.ApplicationSettings[keyTotalTime] = this.totalTime;
            this.timerStarted = false;
        }

        public bool IsDonateComplited()
        {
            var licence = CurrentApp.LicenseInformation.ProductLicenses[donateProductId];

            // A missing or inactive license counts as not donated.
            return licence != null && licence.IsActive;
        }

        public async Task RequestDonate()
        {
            try
            {
                // Any exception from the purchase or from the fulfillment report is swallowed, so
                // callers always continue afterwards.
                await CurrentApp.RequestProductPurchaseAsync(donateProductId, false);

                if (this.IsDonateComplited()) {
                    CurrentApp.ReportProductFulfillment(donateProductId);
                }
            }
            catch {
            }
        }

        public async Task RequestDonateWithMessage()
        {
            if (this.messageShown || this.IsDonateComplited()) {
                return;
            }

            if (this.totalTime < TimeSpan.FromMinutes(30)) {
                return;
            }

            var result = MessageBox.Show(
                Resources.AppResources.DonateService_DonateMessage_Text,
                Resources.AppResources.DonateService_DonateMessage_Title,
                MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK) {
                await DonateService.Current.RequestDonate();
            }

            // The prompt is marked as shown whether the user accepted or declined it.
            this.messageShown = true;
            IsolatedStorageSettings.ApplicationSettings[keyMessageShown] = true;
        }
    }
}
