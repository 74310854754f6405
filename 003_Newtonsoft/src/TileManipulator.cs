/*
 * Editor tool that turns its configured mode into a TileChanges for a clicked tile. One Setup
 * overload sets tile-painting mode, the other sets object-placing mode, and each labels the child
 * Text. Manipulate maps object types to changes: hero, victory patch, star, none or a
 * factory-built object.
 */
using Radiant.Boxes;
using UnityEngine;
using UnityEngine.UI;

public class TileManipulator : MonoBehaviour, IManipulator
{
    public TileType TileType { get; protected set; }

    public BoardObjectType ObjectToPlace { get; protected set; }

    public bool IsPlacingObject { get; protected set; }

    public virtual TileChanges Manipulate(Tile tile)
    {
        if (this.IsPlacingObject)
        {
            switch (this.ObjectToPlace)
            {
                case BoardObjectType.PlayerCharacter:
                    // The hero case uses the shared BoxesHero.Instance rather than a new object.
                    return new TileChanges
                    {
                        PlacingBoardObject = true,
                        PlacingHero = true,
                        BoardObject = BoxesHero.Instance
                    };
                case BoardObjectType.BalloonPatch:
                    return TileChanges.PlaceVictoryObject();
                case BoardObjectType.Star:
                    return TileChanges.PlaceStarObject();
                case BoardObjectType.None:
                    return TileChanges.PlacingObject(null);
                default:
                    // All other object types get a fresh object from BoardFactory on each call.
                    var boardObject = BoardFactory.Get(this.ObjectToPlace);
                    return TileChanges.PlacingObject(boardObject);
            }
        }

        // The tile type is set only by the tile-mode Setup overload.
        return TileChanges.PlacingTile(TileType);
    }

    public virtual void Select()
    {
        GetComponent<Toggle>().isOn = true;
    }

    public virtual void Setup(TileType tileType)
    {
        IsPlacingObject = false;
        TileType = tileType;
        GetComponentInChildren<Text>().text = tileType.ToString();
    }

    public virtual void Setup(BoardObjectType objectToPlace)
    {
        IsPlacingObject = true;
        ObjectToPlace = objectToPlace;
        GetComponentInChildren<Text>().text = objectToPlace.ToString();
    }
}
