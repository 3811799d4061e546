/*
 * Exposes one static AppResources object through an instance property shared by every
 * LocalizedStrings instance.
 */
using System.IO.IsolatedStorage;

namespace WorldHolidays.Resources
{
    public class LocalizedStrings
    {
        private static AppResources localizedresources = new AppResources();

        public AppResources LocalizedResources { get { return localizedresources; } }
    }
}
