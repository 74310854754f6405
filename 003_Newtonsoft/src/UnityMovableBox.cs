/*
 * Moves a pushable box from tile to tile. Each move parents the box under the target tile and
 * tweens it there while physics is paused. A push moves this box and then, after a short delay,
 * sends the pushed object one cell further, so a row of boxes moves in a cascade. Setup picks the
 * texture for the current environment and applies it through a single material shared by every
 * box.
 */
using System;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using System.Linq;

public class UnityMovableBox : AMovableObject<MovableBox>
{
    const float CASCADE_DELAY = 0.08f;
    /// <summary>
    /// This is static, so it is copied from the first box's shared material once, and every box
    /// then shows the texture from the most recent Setup.
    /// </summary>
    static Material _current_material;

    [Serializable]
    public struct EnvironmentTexture {
        public EnvironmentType Environment;
        public Texture Texture;
    }

    public EnvironmentTexture[] EnvironmentTextures;

    public override BoardObjectType Type
    {
        get { return BoardObjectType.MovableBox; }
    }


    protected override void PushMovableObject(IMovableObject movableObject, Location location, Direction direction,
        float time)
    {
        // This is read before MoveToLocation reparents the box.
        var prevLocation = GetComponentInParent<Tile>().Location;
        MoveToLocation(location, time);
        // Each link in a chain starts 0.08 seconds after the one pushing it, so a third box starts
        // 0.16 seconds after the first.
        StartCoroutine(Utils.Wait(CASCADE_DELAY, 
            () => movableObject.MoveToTile(PushingToLocation(prevLocation, location), direction, time)));
    }


    protected override void MoveIntoDeathTrap(Location location, Direction direction, float time)
    {
        base.MoveIntoDeathTrap(location, direction, time);
        MoveToLocation(location, time);
    }

    protected override void MoveIntoEmpty(Location location, Direction direction, float time)
    {
        MoveToLocation(location, time);
    }

    private void MoveToLocation(Location location, float time)
    {
        Rigidbody rigidbody = GetComponentInChildren<Rigidbody>();
        // The body is kinematic during the tween so that physics does not fight it, and it is
        // released when the time has elapsed.
        rigidbody.isKinematic = true;

        var tile = UnityBoard.AllTiles[location];
        transform.SetParent(tile.transform);

        // Any earlier tween is stopped first, so a new move replaces it.
        iTween.Stop(gameObject);
        iTween.MoveTo(gameObject, iTween.Hash("position", tile.transform.position, "time", time, "islocal", false, "easetype",
                      iTween.EaseType.easeInOutCubic));
        StartCoroutine(Utils.Wait(time, () => rigidbody.isKinematic = false));
    }

    public override void Setup(MovableBox boardObject)
    {
        base.Setup(boardObject);
        CheckEnvironments();

        // An entry for the current environment must exist, or First throws.
        Texture texture = (from t in EnvironmentTextures where t.Environment == EnvironmentController.CurrentEnvironment select t.Texture).First();
        MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();

        if(_current_material == null)
        {
            _current_material = Instantiate(meshRenderer.sharedMaterial);
        }

        _current_material.mainTexture = texture;

        meshRenderer.sharedMaterial = _current_material;
    }

    public void CheckEnvironments()
    {
    }
}
