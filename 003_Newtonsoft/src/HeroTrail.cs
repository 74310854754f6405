/*
 * Shows a trail marker on a tile, picking the white or colored variant from the parent tile's
 * type, growing it in from zero and registering it with the board. ShrinkAndDestroy removes a
 * colored trail at once but shrinks a white one first.
 */
using Radiant.Boxes;
using UnityEngine;

public class HeroTrail : UnityBoardObject<SimpleBoardObject>
{
    private const float TRAIL_SCALE_TIME = 1.5f;

    public GameObject ColoredTileTrail;
    public GameObject WhiteTileTrail;

    private bool _isColoredTile;

    public bool IsAboutToBeDestroied { get; set; }

    public override void Setup(SimpleBoardObject boardObject)
    {
        base.Setup(boardObject);

        Tile tile = GetComponentInParent<Tile>();

        _isColoredTile = tile.Type != TileType.WhiteTile;

        GameObject prefab = !_isColoredTile ? WhiteTileTrail : ColoredTileTrail;

        prefab.SetActive(true);
        iTween.ScaleFrom(prefab, iTween.Hash("scale", Vector3.zero, "time", 1f, "islocal", false));

        UnityBoard.RegisterTrail(this);
    }

    public void ShrinkAndDestroy()
    {
        // The flag is set only on the white path, so repeat calls during the 1.5 s shrink don't
        // schedule a second tween or destroy.
        if (IsAboutToBeDestroied)
        {
            return;
        }

        if (_isColoredTile)
        {
            Destroy(gameObject);
        }
        else
        {
            iTween.ScaleTo(WhiteTileTrail, Vector3.zero, TRAIL_SCALE_TIME);
            Destroy(gameObject, TRAIL_SCALE_TIME);

            IsAboutToBeDestroied = true;
        }
    }
}
