/// <summary>
/// Two flags with no behaviour of their own; both default to false.
/// </summary>
public struct WorldMapState
{
	public bool JumpToNextLevel
	{
		get;set;
	}
	public bool CollectPatch
	{
		get;set;
	}
}
