/*
 * XAML markup extension that turns the resource key in Text into a localized string once, when the
 * element is loaded. It reads AppResources through a ResourceManager that is created lazily and
 * shared by all instances, and it shows the key itself when no entry is found.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Utils
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;
        /// <summary>
        /// Must match the full name of the embedded AppResources resource, or every lookup returns
        /// null.
        /// </summary>
        const string ResourceId = "SustainableRestaurants.Resx.AppResources";

        /// <summary>
        /// Built on the first lookup and then shared by every instance.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(
            () => new ResourceManager(
                ResourceId,
                typeof(TranslateExtension).GetTypeInfo().Assembly));

        public TranslateExtension()
        {
            // The culture is captured when the extension is created, so a later language change
            // does not alter values it has already provided; on other platforms ci stays null and
            // the current UI culture is used.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                this.ci = CultureInfo.CurrentUICulture;
            }
        }

        public string Text { get; set; }

        /// <summary>
        /// Provides the value according to the language that has been selected
        /// </summary>
        /// <param name="serviceProvider">The service and information provider</param>
        /// <returns>The string for the selected language</returns>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if(Text == null)
            {
                return "";
            }

            string translation = ResMgr.Value.GetString(Text, ci);

            // A key with no entry in either the chosen or the neutral resources is shown as the
            // key text itself.
            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
