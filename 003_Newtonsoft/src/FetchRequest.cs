/*
 * Lets a coroutine yield on either a Resources load or an asset bundle load. Unity polls
 * keepWaiting each frame, and when the load completes the asset is copied into Asset.
 */
using AssetBundles;
using UnityEngine;

public class FetchRequest<T> : CustomYieldInstruction where T : Object
{
    private ResourceRequest _resourceRequest;
    private AssetBundleLoadAssetOperation<T> _bundleRequest;

    public T Asset;

    public FetchRequest(ResourceRequest req)
    {
        _resourceRequest = req;
    }
    public FetchRequest(AssetBundleLoadAssetOperation<T> req)
    {
        _bundleRequest = req;
    }

    public override bool keepWaiting
    {
        get
        {
            bool done = false;
            // A request built from a bundle operation leaves _resourceRequest null and takes the
            // else branch.
            if (_resourceRequest != null)
            {
                done = _resourceRequest.isDone;
                if (done)
                {
                    // The as cast leaves Asset null if the loaded object is not a T.
                    Asset = _resourceRequest.asset as T;
                }
            }
            else
            {
                done = _bundleRequest.IsDone();
                if (done)
                {
                    Asset = _bundleRequest.GetAsset();
                }
            }
            return !done;
        }
    }
}
