/*
 * Lets JsonUtility write and read arrays by wrapping them in a serializable struct, so the JSON is
 * an object with a single Array field, such as {"Array":[1,2]}, and FromJson expects that same
 * shape.
 */
using System;
using UnityEngine;

public struct JsonArrayHelper {
    public static string ToJson<ArrayClass>(ArrayClass[] array, bool prettyprint = false) {
        ArrayHolder<ArrayClass> wrapper = new ArrayHolder<ArrayClass>(array);
        return JsonUtility.ToJson(wrapper, prettyprint);
    }

    // ----------------------------------------------------------------------
    public static ArrayClass[] FromJson<ArrayClass>(string jsonString) {
        ArrayHolder<ArrayClass> wrapper = JsonUtility.FromJson<ArrayHolder<ArrayClass>>(jsonString);
        return wrapper.Array;
    }

    // ----------------------------------------------------------------------
    [Serializable]
    struct ArrayHolder<ArrayClass> {
        public ArrayClass[] Array;

        public ArrayHolder(ArrayClass[] array) {
            this.Array = array;
        }
    }
}
