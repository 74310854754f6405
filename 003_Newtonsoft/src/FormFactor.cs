/// <summary>
/// DEBUG is 0, the value of a form factor not yet worked out.
/// </summary>
public enum FormFactor
{
    DEBUG,
    Phone,
    Tablet
}
