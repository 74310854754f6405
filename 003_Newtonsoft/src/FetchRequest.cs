using AssetBundles;
using UnityEngine;

/// <summary>
/// Yieldable wait for either a Resources request or an asset bundle load; Asset holds the result
/// once waiting ends.
/// </summary>
public class FetchRequest<T> : CustomYieldInstruction where T : Object
{
    private ResourceRequest r1;
    private AssetBundleLoadAssetOperation<T> r2;

    public T Asset;

    public FetchRequest(ResourceRequest req)
    {
        r1 = req;
    }
    public FetchRequest(AssetBundleLoadAssetOperation<T> req)
    {
        r2 = req;
    }

    public override bool keepWaiting
    {
        get
        {
            bool done = false;
            if (r1 != null)
            {
                done = r1.isDone;
                if (done)
                {
                    // The "as" cast gives null when the loaded object is not a T.
                    Asset = r1.asset as T;
                }
            }
            else
            {
                done = r2.IsDone();
                if (done)
                {
                    Asset = r2.GetAsset();
                }
            }
            return !done;
        }
    }
}
