/* Stand-in for Xamarin.Forms.GoogleMaps.Clustering's ClusteredMap: a Map with cluster options that
   keep the bucket sizes and colours. */
namespace Xamarin.Forms.GoogleMaps.Clustering
{
    public class ClusteredMap : Map
    {
        public ClusterOptions ClusterOptions { get; } = new ClusterOptions();
    }

    public class ClusterOptions
    {
        public int[] Buckets { get; private set; } = new int[0];

        public Color[] BucketColors { get; private set; } = new Color[0];

        public void ResetBuckets()
        {
            Buckets = new int[0];
            BucketColors = new Color[0];
        }

        public void SetBuckets(int[] sizes, Color[] colors)
        {
            Buckets = sizes;
            BucketColors = colors;
        }
    }
}
