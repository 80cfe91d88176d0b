// Stands in for part of Unity's engine: UnityEngine.AssetBundleRequest, the load of an asset from an asset bundle.
// The game's bundles are not delivered: its AssetManager makes each request with the asset it found, already done.
namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object asset_;

		/// <summary>A finished request holding the asset (null when there was none).</summary>
		public AssetBundleRequest(Object asset)
		{
			asset_ = asset;
			progress_ = 1f;
			isDone_ = true;
		}

		public Object asset { get { return asset_; } }
	}
}
