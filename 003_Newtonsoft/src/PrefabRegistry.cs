using UnityEngine;

/// <summary>
/// Game Object Prefab Registry
/// </summary>
public static class PrefabRegistry {

    /// <summary>
    /// Must be assigned before any Instantiate or ExsitsPrefab call.
    /// </summary>
    static IAssetBundleAccessor _boardAssets;
    public static IAssetBundleAccessor BoardAssets { get { return _boardAssets; } set { _boardAssets = value; } }

    /// <summary>
    /// Instantiates the specified prefab.
    /// </summary>
    /// <param name="enumType">Enum type.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static GameObject Instantiate<T>(T enumType)
    {
        // Every GameObject has a Transform, so Component always matches here.
        return Instantiate<T, Component>(enumType).gameObject;
    }

    /// <summary>
    /// Instantiates the specified prefab and gets a component from it
    /// </summary>
    /// <param name="enumType">Enum type.</param>
    /// <typeparam name="TEnum">The 1st type parameter.</typeparam>
    public static TComp Instantiate<TEnum, TComp>(TEnum enumType) where TComp : Component
    {
        GameObject prefab = LoadPrefab (enumType);

        if (prefab != null)
        {
            Transform transform = prefab.transform;
            // The copy takes the prefab's own stored position and rotation.
            GameObject gameObject = Object.Instantiate(prefab, transform.position, transform.rotation);
            TComp component = gameObject.GetComponent<TComp>();

            // The error is only logged: the instance stays in the scene and null is returned.
            if (component == null) 
            {
                Debug.LogError(string.Format(@"Prefab {0} has no '{1}' component attached to it.", enumType, typeof(TComp).Name), gameObject);
            }
            // A null component fails this check, so Setup is skipped.
            if (component is IPrefabInitializer<TEnum>)
            {
                (component as IPrefabInitializer<TEnum>).Setup (enumType);
            }
            return component;
        }

        // LoadPrefab has already logged the missing prefab.
        return null;
    }

    /// <summary>
    /// Loads a prefab from the board asset bundles.
    /// </summary>
    /// <returns>The prefab.</returns>
    /// <param name="enumType">Enum type.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    static GameObject LoadPrefab<T>(T enumType)
    {
        GameObject prefab = BoardAssets.LoadAsset<T>(enumType);
        if (prefab == null)
        {
            Debug.LogError(@"Could not find the prefab for: " + enumType);
            return null;
        }
        return prefab;
    }

    /// <summary>
    /// Unlike LoadPrefab, a missing prefab is not logged here.
    /// </summary>
    public static bool ExsitsPrefab<T>(T enumType)
    {
        return (BoardAssets.LoadAsset<T>(enumType) != null);
    }
}
