/*
 * Returns new arrays with one item inserted or removed, and never writes into the source array.
 */
using System;
using UnityEngine;

/// <summary>Use this static helper class to add array manipulation methods (non destructive, generating a new array each time we add/remove items)</summary>
public static class ArrayHelper {
    public static T[] Insert<T>(this T[] source, int index, T item) {
        if (source == null)
            throw new ArgumentNullException("source");
        
        // Index may equal source.Length, which appends; with Length 3, index 3 puts item last.
        if (index < 0 || index > source.Length)
          throw new ArgumentOutOfRangeException("index");
 
        T[] tmp = new T[source.Length + 1];
        for (int i = 0; i < index; i++) 
            tmp[i] = source[i];
 
        tmp[index] = item;
 
        for (int i = index; i < source.Length; i++)
            tmp[i + 1] = source[i];
 
        return tmp;
    }

    public static T[] Remove<T, TI>(this T[] source, TI item) {
        // Array.IndexOf finds only the first match, so only one copy is removed.
        int index = Array.IndexOf(source, item);

        if (source == null)
            throw new ArgumentNullException("source");

        if (item == null)
            throw new ArgumentNullException("item");

        // When the item is absent, the same source array is returned rather than a copy.
        if (index < 0)
            return source;
        
        T[] tmp = new T[source.Length - 1];
        int offset = 0;
        for (int i = 0; i < source.Length; i++) {
            Debug.Log(offset + " " + i + " " + index);
            // Offset is the next write slot, so skipping the matched index closes the gap;
            // removing b from [a,b,c] gives [a,c].
            if( i == index) continue;
            tmp[offset] = source[i];
            offset++;
        }
        return tmp;
    }
}
