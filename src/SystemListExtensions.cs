/*
 * Serializes a List through JsonUtility by wrapping it in a holder object that has a list field,
 * and FromJson replaces the list's contents with the parsed list. Resize trims items from the end
 * or appends new T() items until the count matches.
 */
using System.Collections.Generic;
using UnityEngine;
// http://stackoverflow.com/questions/36239705/serialize-and-deserialize-json-and-json-array-in-unity

public static partial class SystemListExtensions
{
	public static string ToJson<T>(this List<T> list)
	{
		ListHolder<T> holder = new ListHolder<T>(list);
		return JsonUtility.ToJson(holder);
	}

	public static void FromJson<T>(this List<T> list, string json)
	{
		ListHolder<T> holder = JsonUtility.FromJson<ListHolder<T>>(json);
		// The list is left unchanged when it is null or the parsed holder has no list.
		if (list != null && holder.list != null)
		{
			list.Clear();
			list.AddRange(holder.list);
		}
	}

	private class ListHolder<T>
	{
		public List<T> list;

		public ListHolder()
		{
			list = new List<T>();
		}
		public ListHolder(List<T> list)
		{
			this.list = list;
		}
	}

    public static void Resize<T>(this List<T> list, int sz) where T : new()
    {
        int cur = list.Count;
        if (sz < cur)
        {
            // Example: a Count of 5 and sz of 3 removes the items at indexes 3 and 4.
            list.RemoveRange(sz, cur - sz);
        }
        else if (sz > cur)
        {
            if (sz > list.Capacity)//this bit is purely an optimisation, to avoid multiple automatic capacity changes.
            {
                list.Capacity = sz;
            }
            for (int i = 0; i < sz - cur; i++)
            {
                list.Add(new T());
            }
        }

    }
}
