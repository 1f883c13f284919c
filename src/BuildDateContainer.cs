/*
 * ScriptableObject holding two text forms of a date, filled from the current local time or from a
 * given DateTime.
 */
using UnityEngine;
using System;

/// <summary>
/// Build date container
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class BuildDateContainer : ScriptableObject
{
    public string BuildDateString;
    public string NiceBuildDateString;

    public void SetCurrentDate()
    {
        DateTime buildDate = DateTime.Now.ToLocalTime();

        // hh gives a 12-hour hour; NiceBuildDateString keeps only the date.
        BuildDateString = buildDate.ToString("yyyy_MM_dd__hh:mm");
        NiceBuildDateString = buildDate.ToString("yyyy/MM/dd");
    }

    public void SetDate(DateTime date)
    {
        BuildDateString = date.ToString("yyyy_MM_dd__hh:mm");
        NiceBuildDateString = date.ToString("yyyy/MM/dd");
    }
}
