/*
 * Builds the scene board from tiles and keeps it matched to a BoxesGameBoard state. GenerateBoard
 * creates the grid and a one-tile border, registering each tile in AllTiles; later calls reuse the
 * tagged board. MapOntoUnityBoard then runs ResetBoard, which for each in-bounds location swaps a
 * tile whose type changed, removes a hero away from the hero location, adds, removes or replaces
 * objects by type, and rebuilds all stars. Static renderers are then combined for batching. Trails
 * are collected by RegisterTrail and removed together by ClearTrail.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public static class UnityBoard
{
    /// <summary>
    /// Holds every tile, border included, by location; it is rebuilt only when a new board is
    /// created, and callers index into it directly.
    /// </summary>
    public static Dictionary<Location, Tile> AllTiles { get; private set; }

    private const float HERO_SCALE_TIME = 1.5f;

    /// <summary>
    /// Entries can be destroyed objects by the time ClearTrail runs, which is why it checks for
    /// null.
    /// </summary>
    private static List<HeroTrail> Trails = new List<HeroTrail>();

    public static GameObject GenerateBoard(int width, int height)
    {
        // An existing board is returned as it is, keeping the old AllTiles and ignoring the new
        // width and height.
        var board = GameObject.FindGameObjectWithTag("Board");
        if (board != null)
        {
            return board;
        }

        AllTiles = new Dictionary<Location, Tile>();
        board = new GameObject {tag = "Board", name = "Board"};

        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                CreateTile<Tile>(board, y, x, TileType.WhiteTile);
            }
        }

        //Make the border
        for (var y = -1; y < height + 1; y++)
        {
            // The columns at x = -1 and x = width span y = -1 to height, so they cover the corners
            // and the rows only need x 0 to width-1; a 3x2 board gets 4+4+3+3 = 14 edge tiles.
            var edgeRightTile = CreateTile<EdgeTile>(board, y, -1, TileType.EdgeTile);
            edgeRightTile.SetupEdgeTile();
        }

        for (var y = -1; y < height + 1; y++)
        {
            var edgeLeftTile = CreateTile<EdgeTile>(board, y, width, TileType.EdgeTile);
            edgeLeftTile.SetupEdgeTile();
        }

        for (var x = 0; x < width; x++)
        {
            var edgeTopTile = CreateTile<EdgeTile>(board, -1, x, TileType.EdgeTile);
            edgeTopTile.SetupEdgeTile();
        }

        for (var x = 0; x < width; x++)
        {
            var edgeBottomTile = CreateTile<EdgeTile>(board, height, x, TileType.EdgeTile);
            edgeBottomTile.SetupEdgeTile();
        }

        return board;
    }

    static TTile CreateTile<TTile>(GameObject board, int y, int x, TileType tileType) where TTile : Tile
    {
        var tile = PrefabRegistry.Instantiate<TileType, TTile>(tileType);
        // One world unit per tile, with grid y mapped to world z.
        tile.transform.position = new Vector3(x, 0, y);
        tile.tag = "Tile";
        tile.Location = new Location(x, y);
        tile.transform.SetParent(board.transform);
        // The indexer overwrites any tile already at that location.
        AllTiles[tile.Location] = tile;
        return tile;
    }

    public static GameObject MapOntoUnityBoard(BoxesGameBoard gameState)
    {
        var board = GenerateBoard(gameState.BoardWidth, gameState.BoardHeight);
        ResetBoard(gameState);

        var renderers = board.GetComponentsInChildren<Renderer>();
        var gameObjectsGetsCombined = renderers.Where(t => t.gameObject.isStatic).Select(t => t.gameObject);

        // Only renderers on static objects are batched, under the board as root.
        StaticBatchingUtility.Combine(gameObjectsGetsCombined.ToArray(), board);
        return board;
    }

    public static UnityBoardObject PlaceObject(ABoxesBoardObject boardObject, Tile tileToUse)
    {
        // The first matching type selects the typed PlaceBoardObject overload; any other type
        // places nothing and returns null.
        if (boardObject is LineOfSightEnemy)
        {
            return tileToUse.PlaceBoardObject(boardObject as LineOfSightEnemy);
        }

        if (boardObject is StaticEnemy)
        {
            return tileToUse.PlaceBoardObject(boardObject as StaticEnemy);
        }

        if (boardObject is MovableBox)
        {
            return tileToUse.PlaceBoardObject(boardObject as MovableBox);
        }

        if (boardObject is SimpleBoardObject)
        {
            return tileToUse.PlaceBoardObject(boardObject as SimpleBoardObject);
        }

        if (boardObject is BoxesHero)
        {
            return tileToUse.PlaceBoardObject(boardObject as BoxesHero);
        }

        return null;
    }

    internal static void RegisterTrail(HeroTrail heroTrail)
    {
        Trails.Add(heroTrail);
    }

    public static void ClearTrail()
    {
        foreach (var heroTrail in Trails)
        {
            if (heroTrail != null)
            {
                heroTrail.ShrinkAndDestroy();
            }
        }
        // Clearing the list means each trail is handled only once.
        Trails.Clear();
    }

    private static void ResetBoard(BoxesGameBoard board)
    {
        // The keys are copied because the loop writes replaced tiles back into AllTiles.
        foreach (var tileLocation in AllTiles.Keys.ToList())
        {
            //We bounds check already so we won't get an exception
            if (!board.WithinBoardBounds(tileLocation))
            {
                // Border tiles lie outside the game board, so they are never replaced or filled.
                continue;
            }

            // Replace the tile if needed
            var gameTile = AllTiles[tileLocation];
            if (gameTile.Type != board.Tiles[gameTile.Location])
            {
                // Both the dictionary and the local are updated, so the steps below work on the
                // new tile.
                AllTiles[tileLocation] = gameTile = ReplaceTile(gameTile, board.Tiles[gameTile.Location]);
            }

            // Delete the old hero
            var hero = gameTile.GetComponentInChildren<UnityHero>();
            // A hero away from the state's hero location loses its colliders and rigidbody first,
            // so the shrinking copy no longer collides.
            if (hero != null && tileLocation != board.HeroLocation)
            {
                foreach (var col in hero.GetComponentsInChildren<BoxCollider>())
                {
                    Object.Destroy(col);
                }
                Object.Destroy(hero.GetComponentInChildren<Rigidbody>());
                hero.ShrinkAndDestroy(0, HERO_SCALE_TIME);
            }
            //Place all objects
            var boardObject = board.BoardObjects[tileLocation];
            var unityObject = gameTile.OccupingBoardObject();
            // Nothing on either side is skipped; a scene object alone is removed; a state object
            // alone is placed; if both exist with different types, the object is replaced, and
            // matching types are left alone.
            if (boardObject == null && unityObject == null)
            {
                continue;
            }
            if (boardObject == null)
            {
                RemoveObjectFromBoard(unityObject);
            }
            else
            {
                if (unityObject == null)
                {
                    PlaceObject(boardObject, gameTile);
                }
                else
                {
                    if (boardObject.Type != unityObject.Type)
                    {
                        RemoveObjectFromBoard(unityObject);
                        PlaceObject(boardObject, gameTile);
                    }
                }
            }
        }

        PlaceStars(board);
    }

    private static void PlaceStars(BoxesGameBoard board)
    {
        // All stars are rebuilt from the state each time; Destroy takes effect after this frame.
        var stars = Object.FindObjectsOfType<BoardStar>();
        foreach (var star in stars)
        {
            Object.Destroy(star.gameObject);
        }

        var starCountByLocation = new Dictionary<Location, int>();
        // Duplicate locations are counted, so three entries at one location place three stars on
        // that tile.
        foreach (var location in board.StarsLocations)
        {
            if (!starCountByLocation.ContainsKey(location))
            {
                starCountByLocation.Add(location, 0);
            }
            starCountByLocation[location]++;
        }

        foreach (var pair in starCountByLocation)
        {
            for (var i = 0; i < pair.Value; i++)
            {
                var star = PrefabRegistry.Instantiate<BoardObjectType, BoardStar>(BoardObjectType.Star);
                star.StarIndexInTile = i;
                var tile = AllTiles[pair.Key];
                var pos = new Vector3(tile.transform.position.x, star.transform.position.y, tile.transform.position.z);
                // With several stars, the first shifts +0.25 in x, the second -0.25 in x and the
                // third rises 0.4 in y; a single star stays centred.
                if (pair.Value > 1 && i == 0)
                    pos.x += 0.25f;
                else if (i == 1)
                        pos.x -= 0.25f;
                else if (i == 2)
                    pos.y += 0.4f;
                star.transform.position = pos;
                
                star.transform.SetParent(tile.transform, true);
                star.StarLocation = pair.Key;
                star.StarTile = tile;
                // Only the first star on a tile gets a shadow.
                if (i == 0)
                {
                    var shadow = Object.Instantiate(star.StarShadowPrefab);
                    // Parenting first to the tile without keeping world position puts the prefab
                    // offset relative to the tile; it is then moved under the star, keeping that
                    // placement.
                    shadow.transform.SetParent(tile.transform, false);
                    shadow.transform.SetParent(star.transform, true);
                }
            }
        }
    }



    private static void RemoveObjectFromBoard(UnityBoardObject boardObject)
    {
        // Death traps are never destroyed here and stay on their tile.
        if (boardObject.Type == BoardObjectType.DeathTrap)
            return;
        Object.Destroy(boardObject.gameObject);
    }

    private static Tile ReplaceTile(Tile oldTile, TileType newTileType)
    {
        var newTile = PrefabRegistry.Instantiate<TileType, Tile>(newTileType);
        newTile.tag = "Tile";
        newTile.Location = oldTile.Location;
        newTile.transform.SetParent(oldTile.transform.parent);
        // Keeps the new prefab's own height but takes the old tile's x, z and rotation.
        newTile.transform.position = new Vector3(oldTile.transform.position.x,
            newTile.transform.position.y,
            oldTile.transform.position.z);
        newTile.transform.rotation = oldTile.transform.rotation;

        oldTile.RemoveTile();
        // Untagged so it no longer matches Tile tag lookups while it waits to be destroyed.
        oldTile.transform.tag = "Untagged";
        while (oldTile.transform.childCount > 0)
        {
            // Child 0 is moved each time because every move shrinks the child list.
            oldTile.transform.GetChild(0).SetParent(newTile.transform);
        }

        Object.Destroy(oldTile.gameObject);

        return newTile;
    }
}
