/*
 * Loads a GameObject asset chosen by a key of any type.
 */
using UnityEngine;

public interface IAssetBundleAccessor
{
    GameObject LoadAsset<T>(T enumType);
}
