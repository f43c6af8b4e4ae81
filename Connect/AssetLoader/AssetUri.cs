/*
 * Names an asset by its bundle context and its path inside that bundle. Equality and hashing
 * compare both strings ordinally, so two values built from equal strings are interchangeable, for
 * example as dictionary keys.
 */
using Zenject;

namespace Connect.AssetLoader
{
  public struct AssetUri
  {
    public readonly string AssetBundleContext;
    public readonly string AssetPathInBundle;

    public AssetUri(string assetBundleContext, string assetPathInBundle)
    {
      AssetBundleContext = assetBundleContext;
      AssetPathInBundle = assetPathInBundle;
    }


		#region equality implementation

		public bool Equals(AssetUri other)
		{
		  return string.Equals(AssetBundleContext, other.AssetBundleContext) && string.Equals(AssetPathInBundle, other.AssetPathInBundle);
		}

		public override bool Equals(object obj)
		{
		  if (ReferenceEquals(null, obj)) return false;
		  return obj is AssetUri && Equals((AssetUri) obj);
		}

		public override int GetHashCode()
		{
		  unchecked
		  {
            // Multiplying the first hash by 397 before the XOR keeps swapped pairs such as (a, b)
            // and (b, a) from always colliding. unchecked lets the product wrap on overflow, and a
            // null field hashes as 0.
            return ((AssetBundleContext != null ? AssetBundleContext.GetHashCode() : 0)*397) ^ (AssetPathInBundle != null ? AssetPathInBundle.GetHashCode() : 0);
          }
		}

		public static bool operator ==(AssetUri left, AssetUri right)
		{
		  return left.Equals(right);
		}

		public static bool operator !=(AssetUri left, AssetUri right)
		{
		  return !left.Equals(right);
		}
		#endregion
  }
}
