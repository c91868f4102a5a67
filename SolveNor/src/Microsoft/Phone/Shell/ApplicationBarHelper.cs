using Microsoft.Phone.Shell;
using System;
using System.Resources;

namespace Microsoft.Phone.Shell
{
    /// <summary>
    ///     Methods for accessing an application bar.
    /// </summary>
    public static partial class ApplicationBarHelper
    {
        /// <summary>
        /// Performs localization of an <paramref name="applicationBar"/>.
        /// Localizes <see cref="IApplicationBar.Buttons"/> and
        /// <see cref="IApplicationBar.MenuItems"/>.
        /// It replaces <see cref="IApplicationBarIconButton.Text"/>,
        /// <paramref name="resourceManager"/>.GetString(<see cref="IApplicationBarIconButton.Text"/>) is used to get the localized text.
        /// </summary>
        /// <param name="applicationBar">An applicationBar to localize.</param>
        /// <param name="resourceManager">A resource manager which knows about your localization resources.</param>
        public static void Localize(this IApplicationBar applicationBar, ResourceManager resourceManager)
        {
            if (applicationBar == null)
            {
                throw new ArgumentNullException("applicationBar");
            }

            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }


            // Each Text is used as a resource key; a key with no resource leaves the text as it
            // is.
            foreach (IApplicationBarMenuItem button in applicationBar.Buttons)
            {
                // A null Text makes GetString throw ArgumentNullException.
                var localizedText = resourceManager.GetString(button.Text);
                if (localizedText != null)
                {
                    // The new text replaces the key, so a second call looks up the translated text
                    // as a key.
                    button.Text = localizedText;
                }
            }

            foreach (IApplicationBarMenuItem menu in applicationBar.MenuItems)
            {
                var localizedText = resourceManager.GetString(menu.Text);
                if (localizedText != null)
                {
                    menu.Text = localizedText;
                }
            }
        }
    }
}
