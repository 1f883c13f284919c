/*
 * Holds float key/value pairs sorted by key and returns a linearly blended value for any key. Keys
 * below the first or above the last return the end values.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interpolator
{
    List<KeyValuePair> keyValuePairs = new List<KeyValuePair>();

    private struct KeyValuePair
    {
        public float Key;
        public float Value;
    }

    public Interpolator() 
    {
    }

    public void AddKeyValue(float key, float value)
    {
        // The pair is inserted before the first existing key that is greater than or equal to it.
        // This keeps the list ascending, and equal keys go in front.
        int index = 0;
        while (index < keyValuePairs.Count)
        {
            var pair = keyValuePairs[index];
            if (pair.Key >= key)
            {
                break;
            }

            index++;
        }

        keyValuePairs.Insert(index, new KeyValuePair(){Key = key, Value = value}); 
    }

    public int Count
    {
        get { return keyValuePairs.Count; }
    }

    public void ClearAll()
    {
        keyValuePairs.Clear();
    }

    public float GetValueAt(float key)
    {
        if(keyValuePairs.Count == 0)
        {
            Debug.LogError("No KeyValue Pairs added!");
            return 0f;
        }

        // Keys at or below the first key, and a single-pair list, both return the first value.
        if(keyValuePairs[0].Key >= key || keyValuePairs.Count == 1)
        {
            return keyValuePairs[0].Value;
        }

        for (int i = 0; i < keyValuePairs.Count; i++)
        {
            if(i == keyValuePairs.Count - 1)
            {
                // Reaching the last pair means the key is past every segment, so the last value is
                // returned.
                return keyValuePairs[i].Value;
            }

            var current = keyValuePairs[i];
            if (current.Key <= key)
            {
                var next = keyValuePairs[i + 1];
                if (next.Key >= key)
                {
                    var t = CarrotHelper.faktorAusProzentualenAnteilen(keyValuePairs[i].Key, keyValuePairs[i + 1].Key, key);
                    var cur = keyValuePairs[i];
                    var a = cur.Value;
                    var next2 = keyValuePairs[i + 1];
                    var b = next2.Value;
                    // For pairs (0,10) and (2,30) with t = 0.5, this gives 10 + 20 × 0.5 = 20.
                    return a + (b - a) * t;
                }
            }
        }
        
        Debug.LogError("Interpolator reached unexpected results!");
        return 0f;
    }
}
