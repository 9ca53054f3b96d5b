/* Stand-in for PanCardView's IndicatorsControl: a plain view (the device draws the page dots). */
using Xamarin.Forms;

namespace PanCardView.Controls
{
    public class IndicatorsControl : View
    {
    }
}
