/*
 * Maps language codes to the Language enum and back. The reverse map is built from the forward
 * one, and GetLanguageCode extends Language to return its code.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public static class LanguageConversion  {

	public static readonly Dictionary<string,Language> LanguageCodeDic = new Dictionary<string, Language>(){
		// Language Code // SLUA Enum
		{"en",Language.English},
		{"is",Language.Icelandic},

        {"es-ES" ,Language.Spanish },
        { "de", Language.German},
        { "it", Language.Italian },
        {"fr" , Language.French},
		{ "fi" , Language.Finnish},

        { "sv-SE" , Language.Swedish},
        { "no" , Language.Norwegian},
        { "da" , Language.Danish},
        { "zh-CN" , Language.Chinese},
		{
			"pt-BR", Language.Brazilian
		},
		{
			"pt-PT" , Language.Portuguese
		},

        {"ja" , Language.Japanese},
        {"tr" , Language.Turkish},
		{ "hi" , Language.Hindi},
        { "ro" , Language.Romanian},

        { "ko" , Language.Korean},
        { "vi" , Language.Vietnamese},
		{ "id" , Language.Indonesian},
        { "ru" , Language.Russian},

        { "cs" , Language.Czech},
        { "el" , Language.Greek},
		{"hr" , Language.Croatian},
		{"hu" , Language.Hungarian},

		{"he" , Language.Hebrew},
		{"nl" , Language.Dutch},
		{"pl" , Language.Polish},
		{"uk" , Language.Ukranian}
		};

	/// <summary>
	/// ToDictionary throws on duplicate keys, so each Language may appear only once in
	/// LanguageCodeDic, or type initialization fails.
	/// </summary>
	public static readonly Dictionary<Language,string> LanguageDic =
			LanguageCodeDic
				.ToDictionary(i =>i.Value , i=> i.Key);

	static public string GetLanguageCode(this Language lang)
	{
		// Language.Swedish gives "sv-SE"; a language missing from the table falls back to the
		// English code.
		if(LanguageDic.ContainsKey (lang))
		return LanguageDic[lang];

		return LanguageDic[Language.English];
	}
}
