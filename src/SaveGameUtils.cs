/*
 * Converts lists and string-keyed dictionaries of save elements to and from ArrayList and
 * Hashtable form, merges one collection into another, and builds debug text. Serialising calls
 * each element's ToHashtable. Loading clears the target, then builds a fresh element for each
 * table through the parameterless constructor and FromHashtable. Merging matches list elements by
 * Equals and dictionary elements by key. Matched elements are merged in place, copies of unmatched
 * ones are added, and the count of changed or added elements is returned.
 */
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;

/**
 * Some helper classes for cloning/serialising/ comparing save game data of ISaveGameElement<T> primitives.
 */
public static class SaveGameUtils
{

    /// <summary>
    /// Order is kept: table i in the result comes from element i of the list.
    /// </summary>
    public static ArrayList ListToArrayList<T>(List<T> list) where T : ISaveGameElement<T>
    {
        ArrayList array = new ArrayList(list.Count);
        foreach (T element in list)
        {
            array.Add(element.ToHashtable());
        }
        return array;
    }

    /// <summary>
    /// Replaces the list contents with one new element per table in the array.
    /// </summary>
    public static void ListFromArrayList<T>(List<T> list, ArrayList array) where T : ISaveGameElement<T>, new()
    {
        list.Clear();
        // The foreach casts each array item to Hashtable, so an item of any other type throws
        // InvalidCastException.
        foreach (Hashtable data in array)
        {
            T element = new T();
            element.FromHashtable(data);
            list.Add(element);
        }
    }

    /**
     * Merge the other given list of elements into this list element. Returns the number of elements added or merged.
     */
    public static int MergeList<T>(List<T> list, List<T> otherList)
        where T : ISaveGameElement<T>, IEquatable<T>, new()
    {
        int numMatches = 0;
        foreach (T otherElement in otherList)
        {
            // Look for it in our list and merge, else add to our list
            T ourElement = list.Find(e => e.Equals(otherElement));
            if (ourElement == null)
            {
                numMatches++;
                // A copy is added so later changes to otherList's elements do not reach this list.
                list.Add(otherElement.Copy());
            }
            else if (ourElement.Merge(otherElement))
            {
                numMatches++;
            }
        }
        return numMatches;
    }

    public static string ListToDebugString<T>(string title, List<T> list, bool expanded, int maxCount = int.MaxValue)
    {
        string str = string.Format("[{0}] ({1})", title, list.Count);
        if (list.Count > 0 && expanded)
        {
            int c = 0;
            foreach (T element in list)
            {
                // c counts the elements visited. With maxCount 2 and three elements, the third
                // raises c to 3, the loop breaks and the truncation line is added. With exactly
                // two elements c stays at 2 and no truncation line is added.
                if (++c > maxCount)
                    break;
                str += "\n" + element.ToString();
            }
            if (c > maxCount)
                str += "\n... (truncated)";
        }
        return str;
    }

    public static Hashtable DictionaryToHashtable<T>(Dictionary<string, T> dictionary) where T : ISaveGameElement<T>
    {
        Hashtable dict = new Hashtable(dictionary.Count);
        foreach (KeyValuePair<string, T> pair in dictionary)
        {
            dict[pair.Key] = pair.Value.ToHashtable();
        }
        return dict;
    }

    /// <summary>
    /// Replaces the dictionary contents with one new element per table, under the same key.
    /// </summary>
    public static void DictionaryFromHashtable<T>(Dictionary<string, T> dictionary, Hashtable dict) where T : ISaveGameElement<T>, new()
    {
        dictionary.Clear();
        foreach (DictionaryEntry entry in dict)
        {
            T element = new T();
            // Each key must be a string and each value a Hashtable, or the casts throw.
            element.FromHashtable((Hashtable)entry.Value);
            dictionary[(string)entry.Key] = element;
        }
    }

    public static int MergeDictionary<T>(Dictionary<string, T> dictionary, Dictionary<string, T> otherDictionary)
        where T : ISaveGameElement<T>
    {
        int numMatches = 0;
        foreach (KeyValuePair<string, T> pair in otherDictionary)
        {
            T element;
            if (dictionary.TryGetValue(pair.Key, out element))
            {
                // Same key, merge
                if (element.Merge(pair.Value))
                {
                    numMatches++;
                }
            }
            else
            {
                // Add to our info
                numMatches++;
                // An unmatched key gets a copy of the other element, so the two dictionaries do
                // not share the added instance.
                dictionary[pair.Key] = pair.Value.Copy();
            }
        }
        return numMatches;
    }

    public static string DictionaryToDebugString<T>(string title, Dictionary<string, T> dictionary, bool expanded, int maxCount = int.MaxValue)
    {
        StringBuilder b = new StringBuilder();
        b.AppendFormat("[{0}] ({1})", title, dictionary.Count);
        if (dictionary.Count > 0 && expanded)
        {
            var keyList = new List<string>(dictionary.Keys);
            // Keys are sorted case-insensitively, so the output order does not depend on
            // dictionary order. Each value is appended through its ToString.
            keyList.Sort(StringComparer.OrdinalIgnoreCase);
            int c = 0;
            foreach (string key in keyList)
            {
                if (++c > maxCount)
                    break;
                b.Append("\n").Append(key).Append(" = ").Append(dictionary[key]);
            }
            if (c > maxCount)
                b.Append("\n... (truncated)");
        }
        return b.ToString();
    }

}
