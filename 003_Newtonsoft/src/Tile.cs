/*
 * A board cell component that shows an environment-specific ground model, owns the board objects
 * placed on it as children, and reacts when the hero reaches it. Setup stores the tile type, asks
 * GetActiveTile which of the three models fits the current environment, activates it and gives it
 * a random quarter-turn. When a hero collider enters the trigger, the tile makes sure it holds a
 * live trail object and then notifies the SimulationController found in the scene.
 * PlaceBoardObject parents each new object under the tile, so child lookups such as
 * OccupingBoardObject and SpawnTrail can find it.
 */
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public class Tile : MonoBehaviour, IPrefabInitializer<TileType>
{
    protected const float PUNCH_DELTA = 0.3f;
    protected const float PUNCH_TIME = 1f;
    protected const float COLLISION_SHRINK_DELAY = 0.2f;
    protected const float COLLISION_SHRINK_TIME = 1f;
    protected const float FALL_SHRINK_TIME = 2f;
    protected const float FALL_SHRINK_DELAY = 0f;

    public GameObject OasisTile;
    public GameObject ForestTile;
    public GameObject VolcanoTile;

    public TileType Type { get; protected set; }

    public Location Location { get; internal set; }

    public void Setup(TileType type)
    {
        Type = type;
        GameObject chosenTile = GetActiveTile();
        chosenTile.SetActive(true);

        // Randomize tile appearance (rotate the tile at random multiples of 90°)
        int multi90 = 90 * Random.Range(0, 4);
        // Integer Random.Range excludes the upper bound, so multi90 is 0, 90, 180 or 270, and it
        // is added to the model's existing Y rotation.
        chosenTile.transform.localEulerAngles += new Vector3(0, multi90);
    }

    protected GameObject GetActiveTile()
    {
        // Several environments share a model; any environment not listed here yields null.
        switch (EnvironmentController.CurrentEnvironment)
        {
            case EnvironmentType.OasisCave:
            case EnvironmentType.OasisWaterfall:
            case EnvironmentType.ForestLight:
            case EnvironmentType.HourOfCode:
                return OasisTile;
            case EnvironmentType.ForestDark:
                return ForestTile;
            case EnvironmentType.VolcanoBeginning:
            case EnvironmentType.VolcanoEnd:
                return VolcanoTile;
            default:
                return null;
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // GetComponentInParent also searches ancestors, so a collider on any child of the hero
        // counts, while every other collider is ignored.
        if (!other.GetComponentInParent<UnityHero>())
        {
            return;
        }

        SpawnTrail();

        SimulationController simulationController = GameObject.FindObjectOfType<SimulationController>();

        if (simulationController != null)
        {
            simulationController.OnTileEnter();
        }
    }

    protected void Punch()
    {
        // Punches the scale by 0.3 on each axis over one second.
        iTween.PunchScale(gameObject, new Vector3(PUNCH_DELTA, PUNCH_DELTA, PUNCH_DELTA), PUNCH_TIME);
    }

    public void SpawnTrail()
    {
        var trail = GetComponentInChildren<HeroTrail>();
        // A trail that is already marked for destruction does not count, so a fresh trail is
        // placed beside it.
        if (trail != null && !trail.IsAboutToBeDestroied)
        {
            return;
        }

        var trailObject = PlaceBoardObject(BoardFactory.PlayerTrail);
        trailObject.tag = BoardObjectType.PlayerTrail.ToString();
    }

    public UnityBoardObject<TBoardObject> PlaceBoardObject<TBoardObject>(TBoardObject boardObject)
        where TBoardObject : ABoxesBoardObject
    {
        var placedObject = PrefabRegistry.Instantiate<BoardObjectType, UnityBoardObject<TBoardObject>>(boardObject.Type);
        // X and Z come from the tile and Y from the prefab, so the object keeps its own height
        // above the tile.
        placedObject.transform.position = new Vector3(transform.position.x, placedObject.transform.position.y, transform.position.z);

        // worldPositionStays is true, so the position set above survives the reparenting.
        placedObject.transform.SetParent(transform, true);

        placedObject.Setup(boardObject);

        return placedObject;
    }

    public UnityBoardObject OccupingBoardObject()
    {
        // Trails and stars are skipped, so the result is the first child that fills the cell, or
        // null when there is none.
        return GetComponentsInChildren<UnityBoardObject>()
            .FirstOrDefault(i => i.Type != BoardObjectType.PlayerTrail && i.Type != BoardObjectType.Star);
    }

    public void RemoveTile()
    {
        // All three models are destroyed, including the inactive ones, but the tile's own
        // GameObject stays.
        Destroy(OasisTile);
        Destroy(ForestTile);
        Destroy(VolcanoTile);
    }
}
