/*
 * Declares serializable level data pairing an environment with its starting level, along with
 * loop-type and asset-type enums.
 */
using System;

public enum LoopType { loop, pingPong }

[Serializable]
public struct LevelEnvironment
{
    public EnvironmentType Environment;
    public int StartLevel;
}

[Serializable]
public struct LevelEnvironments 
{
    public LevelEnvironment[] Environments;
}

public enum ReproProjectAssetType
{
    Wildcard,
    Scene,
    Prefab,
    Asset
}
