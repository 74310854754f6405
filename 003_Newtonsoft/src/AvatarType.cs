/// <summary>
/// One colour per profile. Stored as a number, where -1 means no profile, so values start at 0.
/// </summary>
public enum AvatarType
{
    Green,
    Red,
    Yellow,
    Blue
}
