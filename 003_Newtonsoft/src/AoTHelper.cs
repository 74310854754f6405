using System.Collections.Generic;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using Radiant.Core;
using Radiant.Core.Board;

internal static class AoTHelper
{
    /// <summary>
    /// This method isn't meant to be used. Its only reason for being
    /// here is that this code never gets called, but we need
    /// the compiler to see it so it can know all of the possible
    /// allocations that ones obtains by using UnityBoardObject and UnityAssetsProvider
    /// since Unity loads level assemblies at runtime and doesn't
    /// recompile our code it can't make sure all the allocations it needs are defined
    /// Therefore AoT fails because it can't find the necessary code (This is being done statically form Unity)
    /// </summary>
    static void  NeverCalled()
    {
        // Each concrete UnityBoardObject type created from prefabs needs a line here, so that its
        // generic instantiation exists in ahead-of-time builds.
        PrefabRegistry.Instantiate<BoardObjectType, UnityBoardObject<LineOfSightEnemy>>(BoardObjectType.LineOfSightEnemy);
        PrefabRegistry.Instantiate<BoardObjectType, UnityBoardObject<BoxesHero>>(BoardObjectType.PlayerCharacter);
        PrefabRegistry.Instantiate<BoardObjectType, UnityBoardObject<StaticEnemy>>(BoardObjectType.StaticEnemy);
        PrefabRegistry.Instantiate<BoardObjectType, UnityBoardObject<SimpleBoardObject>>(BoardObjectType.PlayerTrail);
        PrefabRegistry.Instantiate<BoardObjectType, UnityBoardObject<MovableBox>>(BoardObjectType.MovableBox);
        
        //static allocations
        //I know this code doesn't make sense, but we need to check the constructors we are using
        var boardHelper = new ReadOnlyAccessor<TileType>(new Dictionary<Location, TileType>(), 3, 3);
        // Built only so these ReadOnlyAccessor constructors get compiled; the values are never
        // used.
        var boardHelper2 = new ReadOnlyAccessor<ABoxesBoardObject>(new Dictionary<Location, ABoxesBoardObject>(), 3, 3);
    }
}
