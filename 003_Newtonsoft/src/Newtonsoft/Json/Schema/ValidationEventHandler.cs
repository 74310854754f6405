namespace Newtonsoft.Json.Schema
{
    /// <summary>
    /// Standard sender and args shape, used for schema validation messages.
    /// </summary>
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
