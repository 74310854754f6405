/*
 * A collectible star on a tile whose height follows the board. It rests at a base position, rises
 * when a board object stands on its location, and rises further when a killing enemy shares its
 * tile as the hero arrives. When the hero moves under it on a tile no enemy covers, it is marked
 * as captured. After 0.3 s it flies to the tile and shrinks away, and only the first star on a
 * tile credits the hero. It follows OnGameBoardChanged from Start until OnDestroy.
 */
using System;
using Radiant.Core;
using UnityEngine;

public class BoardStar : MonoBehaviour
{
    private const float COLLECT_TIME = 1f;
    private const float ELEVATION_TIME = 1.7f;
    private const float ELEVATION_OFFSET_DEFAULT = 0f;
    private const float ELEVATION_OFFSET_ABOVE_OBJECT = .75f;
    private const float ELEVATION_OFFSET_WHEN_LOS_ENEMY_JUMPS = 2f;
    private const float ELEVATION_OFFSET_WHEN_STATIC_ENEMY_JUMPS = 1.5f;
    public GameObject StarShadowPrefab;

    private Radiant.Boxes.BoxesGameBoard _currentBoard;
    private Vector3 _position;
    public Transform StarSprite;

    public int StarIndexInTile { get; set; }
    public bool AboutToBeCaptured { get; private set; }

    public Location StarLocation { get; set; }
    public Tile StarTile { get; set; }

    private void Start()
    {
        _currentBoard = GameController.GameBoard;
        GameController.OnGameBoardChanged += GameController_OnGameBoardChanged;
        // Base position for every elevation offset. It must be captured before the first
        // SetElevation call.
        _position = transform.position;
        // Snap so the star starts at its correct height without tweening.
        CheckIfOccupied(snap: true);
    }

    private void LateUpdate()
    {
        StarSprite.LookAt(Camera.main.transform.position, Vector3.up);
    }

    public void GameController_OnGameBoardChanged(Radiant.Boxes.BoxesGameBoard board)
    {
        // Once capture has begun, board changes no longer move the star, so they cannot fight the
        // collect tween.
        if (AboutToBeCaptured)
            return;

        _currentBoard = board;
        CheckIfOccupied();
    }

    private void CheckIfOccupied(bool snap = false)
    {
        var occupied = _currentBoard.BoardObjects.Contains(StarLocation);

        if (occupied)
            SetElevation(ELEVATION_OFFSET_ABOVE_OBJECT, snap);
        else
            SetElevation(ELEVATION_OFFSET_DEFAULT, snap);
    }

    public void ObjectMovingUnderStar(UnityBoardObject movingObject)
    {
        if (AboutToBeCaptured)
            return;

        var hero = movingObject as UnityHero;
        var allCoveredTiles = _currentBoard.AllEnemyCoveredTiles();
        // Non-hero movers, and stars on any tile an enemy can see, only lift above the object and
        // are never captured.
        if (hero == null || allCoveredTiles.Contains(StarLocation))
        {
            SetElevation(ELEVATION_OFFSET_ABOVE_OBJECT);
            return;
        }

        // The star's parent is its tile, so this finds the movables standing on the same tile.
        var movablesUnderStar = transform.parent.GetComponentsInChildren<IMovableObject>();
        foreach (var movable in movablesUnderStar)
        {
            if (movable.KillsHero)
            {
                switch (movable.Type)
                {
                    case Radiant.Boxes.BoardObjectType.LineOfSightEnemy:
                        SetElevation(ELEVATION_OFFSET_WHEN_LOS_ENEMY_JUMPS);
                        break;
                    case Radiant.Boxes.BoardObjectType.StaticEnemy:
                        SetElevation(ELEVATION_OFFSET_WHEN_STATIC_ENEMY_JUMPS);
                        break;
                }
                // Any killing movable blocks capture. Enemy types other than the two listed return
                // without changing elevation.
                return;
            }
        }

        // Set before the wait so a second move within the 0.3 s delay cannot start another
        // capture.
        AboutToBeCaptured = true;
        StartCoroutine(Utils.Wait(.3f, () =>
        {
            if (hero != null)
            {
                Collect();
                // Every star on the tile plays the collect animation, but only index 0 calls
                // CollectStar, so the hero is credited once per tile.
                if (StarIndexInTile == 0) {
                    hero.CollectStar();
                }
            }
        }));
    }

    private void SetElevation(float offset, bool snap = false)
    {
        Vector3 starPos = _position;
        starPos.y += offset;
        // Skips when already at the target height. For example, a base y of 1 with offset 0.75
        // targets 1.75, and nothing happens if the star is already there.
        if (starPos.y != transform.position.y)
        {
            if (snap)
            {
                transform.position = starPos;
            }
            else
            {
                iTween.MoveTo(gameObject, starPos, ELEVATION_TIME);
            }
        }
    }

    private void Collect()
    {
        // The move, the scale and the destroy all use COLLECT_TIME, so the object is removed just
        // as the tweens end.
        iTween.MoveTo(gameObject, iTween.Hash("position", StarTile.transform.position, "time", COLLECT_TIME));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", COLLECT_TIME));
        Destroy(gameObject, COLLECT_TIME);
    }

    public void OnDestroy()
    {
        _currentBoard = null;
        GameController.OnGameBoardChanged -= GameController_OnGameBoardChanged;
    }
}
