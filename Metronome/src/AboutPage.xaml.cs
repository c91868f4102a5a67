/*
 * Code-behind for a phone page whose constructor only loads the component tree defined in its
 * markup.
 */
namespace Metronome
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls;

    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            this.InitializeComponent();
        }
    }
}
