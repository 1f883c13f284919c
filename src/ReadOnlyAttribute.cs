/*
 * An empty PropertyAttribute subclass for tagging fields as [ReadOnly]; it holds no data or
 * behaviour of its own.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {}
