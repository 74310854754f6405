/*
 * Loads a prefab from Resources by a path built from the generic type's name and the value's
 * string form. It logs an error and returns null when no prefab is found there.
 */
using System;
using UnityEngine;

public class BoardAssetsResourceLoader : IAssetBundleAccessor
{
    public GameObject LoadAsset<T>(T enumType)
    {
        var path = GetPath(enumType);

        var prefab = Resources.Load<GameObject>(path);

        if (prefab == null)
            Debug.LogError(string.Concat("Could not find the prefab for : ", enumType, " ( ", path, " )"));

        return prefab;
    }

    private static string GetPath<T>(T enumType)
    {
        // For a value of enum type TileType, the prefab is looked for under BoardAssets/TileType/
        // and named after the value.
        return String.Format("BoardAssets/{0}/{1}", typeof(T).Name, enumType.ToString());
    }
}
