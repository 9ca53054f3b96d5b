/*
 * Looks up localized strings by key through an indexer meant for data binding. Invalidate swaps
 * the culture and raises PropertyChanged with a null name, so every binding to the indexer reads
 * its value again.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace SustainableRestaurants.Utils
{
    public class ResourceLoader : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until Invalidate is first called, and ResourceManager then falls back to the
        /// current UI culture.
        /// </summary>
        private CultureInfo cultureInfo;

        public string this[string text]
        {
            get
            {
                return Resx.AppResources.ResourceManager.GetString(text, cultureInfo);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Invalidate(CultureInfo cultureInfo)
        {
            this.cultureInfo = cultureInfo;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        static public ResourceLoader Instance { get; } = new ResourceLoader();
    }
}
