/// <summary>
/// Lists the supported languages, numbered explicitly from 0 to 28, so each language's number does
/// not depend on member order. ISettingsManager.ParseCode returns one of these values for a code.
/// </summary>
public enum Language
{
    English = 0,
    Spanish = 1,
    German = 2,
    Italian = 3,
    French = 4,
    Portuguese = 5,
    Brazilian = 6,
    Hindi = 7,
    Chinese = 8,
    Japanese = 9,
    Korean = 10,
    Vietnamese = 11,
    Indonesian = 12,
    Turkish = 13,
    Russian = 14,
    Swedish = 15,
    Norwegian = 16,
    Danish = 17,
    Finnish = 18,
    Icelandic = 19,
    Romanian = 20,
    Czech = 21,
    Greek = 22,
    Croatian = 23,
    Hungarian = 24,
    Hebrew = 25,
    Dutch = 26,
    Polish = 27,
    Ukranian = 28
}
