/*
 * Gives an about page three things: a description stamped with the assembly version, a donation
 * status text, and two commands. One command opens the store review screen. The other asks the
 * shared DonateService for a donation and then re-reads the status text.
 */
namespace Metronome
{
    using System;
    using System.Reflection;
    using System.Windows.Input;
    using SolveNor;
    using Microsoft.Phone.Tasks;

    public class AboutPageViewModel
    {
        public ICommand RateCommand
        {
            get;
            private set;
        }

        public ICommand DonateCommand
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public string DonateInformation
        {
            get;
            set;
        }

        public AboutPageViewModel()
        {
            var assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
            // Puts the executing assembly's version into the resource format string, so the shown
            // version always matches the built assembly.
            this.Description = string.Format(Resources.AppResources.AboutPage_Description, assemblyName.Version);

            this.LoadDonateInformation();

            this.RateCommand = new DelegateCommand(this.RateCommandExecute);
            this.DonateCommand = new DelegateCommand(this.DonateCommandExecute);
        }

        private void LoadDonateInformation()
        {
            // The completed-donation message appears only while the donate product's license is
            // active; in every other case the text is empty.
            if (DonateService.Current.IsDonateComplited()) {
                this.DonateInformation = Resources.AppResources.AboutPage_DonateCompleted;
                return;
            }

            this.DonateInformation = string.Empty;
        }

        private void RateCommandExecute()
        {
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();

            marketplaceReviewTask.Show();
        }

        private async void DonateCommandExecute()
        {
            await DonateService.Current.RequestDonate();
            // Re-reads the license after the awaited purchase attempt ends, whether it succeeded
            // or not, because RequestDonate swallows its errors.
            this.LoadDonateInformation();
        }
    }
}
