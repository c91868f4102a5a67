/*
 * Exposes one shared AppResources instance through two properties, R and LocalizedResources, which
 * both return the same static object for bindings.
 */
namespace Metronome
{
    public class LocalizedStrings
    {
        private static Resources.AppResources _localizedResources = new Resources.AppResources();

        public Resources.AppResources R
        {
            get
            {
                return _localizedResources;
            }
        }

        public Resources.AppResources LocalizedResources
        {
            get
            {
                return _localizedResources;
            }
        }
    }
}
