namespace Newtonsoft.Json
{
    public interface IJsonLineInfo
    {
        /// <summary>
        /// Check HasLineInfo before relying on LineNumber or LinePosition.
        /// </summary>
        bool HasLineInfo();
        int LineNumber { get; }
        int LinePosition { get; }
    }
}
