/* Stand-in for PanCardView's ItemAppearingEventArgs: the item that came into view. */
namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs
    {
        public ItemAppearingEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
