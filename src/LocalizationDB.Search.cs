/*
 * Looks up StringIdentifier enum members by name. On first use, a name/value array is built from
 * the enum and sorted by name. Searches then run either as a case-insensitive substring scan that
 * returns every match, or as a binary search for one exact name. Both public lookups build the
 * array first if it is not there yet.
 */
using System;

public static partial class LocalizationDB
{
  private struct StringIdentifierSearchHelper : IComparable<LocalizationDB.StringIdentifierSearchHelper>
  {
    /// <summary>
    /// This is the sort and search key.
    /// </summary>
    public string StringIDAsString;
    public StringIdentifier StringID;

    /// <summary>
    /// Ordering by name alone lets Array.Sort and Array.BinarySearch share one comparison, so a
    /// search key needs only its name set.
    /// </summary>
    public int CompareTo(LocalizationDB.StringIdentifierSearchHelper other)
    {
      return this.StringIDAsString.CompareTo(other.StringIDAsString);
    }
  }

  /// <summary>
  /// Null until the first lookup, then sorted by name.
  /// </summary>
  private static LocalizationDB.StringIdentifierSearchHelper[] StringIDSearch;

  public static StringIdentifier[] FindStringIdentifiers(string searchString)
  {
    LocalizationDB.EnsureStringIDSearch();
    // A null or empty query returns an empty array instead of matching every name.
    if (string.IsNullOrEmpty(searchString))
      return new StringIdentifier[0];
    // A linear scan, ignoring case, keeps matches in sorted name order.
    LocalizationDB.StringIdentifierSearchHelper[] array = Array.FindAll<LocalizationDB.StringIdentifierSearchHelper>(LocalizationDB.StringIDSearch, (Predicate<LocalizationDB.StringIdentifierSearchHelper>) (strIDHelper => strIDHelper.StringIDAsString.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0));
    StringIdentifier[] stringIdentifierArray = new StringIdentifier[array.Length];
    for (int index = 0; index < array.Length; ++index)
      stringIdentifierArray[index] = array[index].StringID;
    return stringIdentifierArray;
  }

  public static StringIdentifier FindStringIdentifier(string searchString)
  {
    LocalizationDB.EnsureStringIDSearch();
    // The probe has only its name set, because CompareTo reads nothing else.
    int index = Array.BinarySearch<LocalizationDB.StringIdentifierSearchHelper>(LocalizationDB.StringIDSearch, new LocalizationDB.StringIdentifierSearchHelper()
    {
      StringIDAsString = searchString
    });
    // A negative index means no exact match, so INVALID is returned.
    return index >= 0 ? LocalizationDB.StringIDSearch[index].StringID : StringIdentifier.INVALID;
  }

  private static void EnsureStringIDSearch()
  {
    // The array is built once and reused by later calls.
    if (LocalizationDB.StringIDSearch != null)
      return;
    StringIdentifier[] values = (StringIdentifier[]) Enum.GetValues(typeof (StringIdentifier));
    LocalizationDB.StringIDSearch = new LocalizationDB.StringIdentifierSearchHelper[values.Length];
    for (int index = 0; index < values.Length; ++index)
      LocalizationDB.StringIDSearch[index] = new LocalizationDB.StringIdentifierSearchHelper()
      {
        StringID = values[index],
        StringIDAsString = values[index].ToString()
      };
    // Binary search in FindStringIdentifier depends on this sort.
    Array.Sort<LocalizationDB.StringIdentifierSearchHelper>(LocalizationDB.StringIDSearch);
  }
}
