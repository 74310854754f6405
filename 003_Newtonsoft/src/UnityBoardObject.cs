/*
 * The non-generic base lets lookups such as GetComponentsInChildren find any board object. The
 * generic subclass forwards Type, IsMovable and KillsHero to the model that Setup stores.
 */
using System;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public abstract class UnityBoardObject : MonoBehaviour
{
	public abstract BoardObjectType Type { get; }

    public abstract bool IsMovable { get; }

	public abstract bool KillsHero { get; }
}

public abstract class UnityBoardObject<TBoardObject> : UnityBoardObject
	where TBoardObject : ABoxesBoardObject
{
	public TBoardObject BoardObject { get; protected set; }

    public override bool IsMovable
    {
        get { return BoardObject.IsMovable; }
    }
	public override bool KillsHero
	{
		get { return BoardObject.KillsHero; }
	}

    public override BoardObjectType Type
    {
        get { return BoardObject.Type; }
    }

	/// <summary>
	/// Until Setup runs, BoardObject is unset, so the forwarding properties above cannot be read.
	/// </summary>
	public virtual void Setup(TBoardObject boardObject)
	{
		BoardObject = boardObject;
	}
}
