using System.Collections.Generic;

public static partial class LocalizationDB
{
	/// <summary>
	/// Fixed entry count; the arrays below are expected to cover this many identifiers.
	/// </summary>
	public const int NumberOfStringIdentifiers = 558;
	public const int NumberOfLanguages = 10;
	/// <summary>
	/// One dictionary per language, indexed 0 to NumberOfLanguages - 1.
	/// </summary>
	public static Dictionary<int, string>[] LocalizedStrings;
	public static string[] LanguageNames;
}
