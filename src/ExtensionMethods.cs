/*
 * Static helpers for arrays, GameObjects, Transforms, vectors, floats, components and strings.
 * They cover filling and slicing arrays, searching a transform hierarchy for components or names,
 * 2D vector math, wrapping angles, copying one component's members onto another by reflection, and
 * setting layers down a hierarchy. The methods share no state. The hierarchy searches and
 * ChangeLayersRecursively call themselves on each child, so their cost grows with the size of the
 * subtree.
 */
using UnityEngine;

public static class ExtensionMethods
{
    public delegate T CreationFunction<T>();
    public static void Populate<T>(this T[] arr, T value) where T : struct
    {
        for (int i = 0; i < arr.Length; i++)
            arr[i] = value;
    }

    /// <summary>
    /// The creation function is called once per element, so each slot gets its own result instead
    /// of one shared reference.
    /// </summary>
    public static void Populate<T>(this T[] arr, CreationFunction<T> creationFunction) where T : class
    {
        for (int i = 0; i < arr.Length; i++)
            arr[i] = creationFunction();
    }

    public static T GetComponentInParents<T>(this GameObject onObject) where T : MonoBehaviour
    {
        T component = null;
        // The object itself is checked first, then each parent in turn; the loop stops at the
        // first match, or returns null at the root.
        for(Transform tr = onObject.transform; component == null && tr != null; component = tr.GetComponent<T>(), tr = tr.transform.parent);

        return component;
    }

    /// <summary>
    /// Collects the object's own components, then recurses depth-first in child order. A child
    /// carrying the cancel component is skipped along with its whole subtree. The root itself is
    /// never tested for the cancel component.
    /// </summary>
    public static ComponentType[] GetComponentsInChildrenUntilCancelComponentType<ComponentType, CancelComponentType>(
        this GameObject onObject)
                where ComponentType : class
                where CancelComponentType : class
    {
        ComponentType[] foundObjects = onObject.GetComponents<ComponentType>();
        for (int childIdx = 0; childIdx < onObject.transform.childCount; ++childIdx)
        {
            if (onObject.transform.GetChild(childIdx).GetComponent<CancelComponentType>() == null)
            {
                ComponentType[] resolved = GetComponentsInChildrenUntilCancelComponentType<ComponentType, CancelComponentType>(onObject.transform.GetChild(childIdx).gameObject);
                if (resolved.Length > 0)
                {
                    int arrSize = foundObjects.Length;
                    int newSize = arrSize + resolved.Length;
                    System.Array.Resize<ComponentType>(ref foundObjects, newSize);
                    for (int resolvedChild = arrSize; resolvedChild < newSize; ++resolvedChild)
                    {
                        foundObjects[resolvedChild] = resolved[resolvedChild - arrSize];
                    }
                }
            }
        }
        
        return foundObjects;
    }

    public static float cross(this Vector2 vec1, Vector2 vec2)
    {
        // Z part of the 3D cross product: (1,0) with (0,1) gives 1. The result is positive when
        // vec2 lies counter-clockwise from vec1.
        return vec1.x * vec2.y - vec1.y * vec2.x;
    }
    
    public static Transform FindRecursively(this Transform transform, string name) 
    {
        // Find looks only at direct children, so every direct child is tried before any deeper
        // level is searched depth-first.
        var child = transform.Find(name);
    
        if (child != null) {
            return child;
        }
    
        for (var i = 0; i < transform.childCount; i++) 
        {
            Transform nestedChild = FindRecursively(transform.GetChild(i), name);
            if (nestedChild != null) {
                return nestedChild;
            }
        }
        return null;
    }
    
    public static TType GetComponentInChildrenWithInactive<TType>(this GameObject objRoot) where TType : Component
    {
        // GetComponent also works on inactive objects, so the depth-first search finds components
        // under disabled children.
        TType component = objRoot.GetComponent<TType>();
        if(null == component)
        {
            var trans   = objRoot.transform;
            int childCount = trans.childCount;
            for(int i=0;i<childCount;++i)
            {
                component = GetComponentInChildrenWithInactive<TType>(trans.GetChild(i).gameObject);
                if(null != component)
                {
                    break;
                }
            }
        }

        return component;
    }

    public static float Square(this float number)
    {
        return number*number;
    }

    public static Vector2 GetRotated(this Vector2 v, float degrees)
    {
        float sin = Mathf.Sin( degrees * Mathf.Deg2Rad );
        float cos = Mathf.Cos( degrees * Mathf.Deg2Rad );   

        float tx = v.x;
        float ty = v.y;
        // Counter-clockwise rotation, e.g. (1,0) by 90 gives about (0,1); v is a struct copy, so
        // the caller's vector is unchanged.
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);
        return v;	
    }
    
    public static float NormalizeAngleDeg(this float angleDeg)
    {
        // C# % keeps the sign of the dividend, so negative inputs need the shift: -30 becomes 330,
        // and 725 becomes 5.
        angleDeg = angleDeg % 360.0f;

        if (angleDeg < 0.0f) angleDeg += 360.0f;

        return angleDeg;
    }

    public static float NormalizeAngleRad(this float angleRad)
    {
        angleRad = angleRad % (2*Mathf.PI);

        if (angleRad < 0.0f) angleRad += (2*Mathf.PI);

        return angleRad;
    }
    



    public static T GetCopyOf<T>(this Component comp, T other) where T : Component
    {
		System.Type type = comp.GetType();
		// Returns null unless both objects have exactly the same runtime type.
		if (type != other.GetType()) return null; // type mis-match
		// DeclaredOnly limits the copy to members declared on the exact runtime type; inherited
		// properties and fields are not copied.
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.DeclaredOnly;
		System.Reflection.PropertyInfo[] pinfos = type.GetProperties(flags);
		foreach (var pinfo in pinfos) {
			if (pinfo.CanWrite) {
				try {
					pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
				}
				catch { } // In case of NotImplementedException being thrown. For some reason specifying that exception didn't seem to catch it, so I didn't catch anything specific.
			}
		}
		System.Reflection.FieldInfo[] finfos = type.GetFields(flags);
		foreach (var finfo in finfos) {
			finfo.SetValue(comp, finfo.GetValue(other));
		}
		return comp as T;
    }
    public static void ChangeLayersRecursively(this GameObject _go, string layerStr)
    {
        ChangeLayersRecursively(_go, LayerMask.NameToLayer(layerStr));
    }
    public static void ChangeLayersRecursively(this GameObject _go, int layer)
    {
        _go.layer = layer;
        foreach (Transform child in _go.transform)
            ChangeLayersRecursively(child.gameObject, layer);
    }

    public static T[] SliceArray<T>(this T[] array, int startIndex, int lastIndex)
    {
        if (array.Length <= startIndex || lastIndex < startIndex)
        {
            return new T[0];
        }

        // lastIndex is inclusive and the size is clamped to the array end: length 5, start 3, last
        // 10 gives min(2, 8) = 2 elements.
        int size = lastIndex - startIndex + 1;
        size = Mathf.Min(array.Length - startIndex, size);
        T[] arr = new T[size];

        for (int i = 0; i < size; i++)
        {
            int index = startIndex + i;
            arr[i] = array[index];
        }

        return arr;
    }
    
    public static string Truncate(this string value, int maxChars, bool addDots)
    {
        // The dots are added after maxChars characters: "abcdef" with 3 and dots gives "abc...".
        return value.Length <= maxChars ? value : value.Substring(0, maxChars) + (!addDots ? string.Empty : "...");
    }
}
