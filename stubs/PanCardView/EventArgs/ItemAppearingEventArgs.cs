/* Stand-in for PanCardView's ItemAppearingEventArgs: the item that came into view and its index. */
namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs
    {
        public ItemAppearingEventArgs(object item, int index)
        {
            Item = item;
            Index = index;
        }

        public object Item { get; }

        public int Index { get; }
    }
}
