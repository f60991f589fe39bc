/*
 * Keeps an ordered list of distinct registered objects: Register adds an object only if it is
 * absent, Unregister removes the first match, and numRegistrants tracks the count alongside the
 * list.
 */
using System;
using System.Collections.Generic;

public class Manager<T>
{
	public List<T> collection;
	public int numRegistrants;

	public Manager()
	{
		collection = new List<T>();
	}

	public void Destroy()
	{
		// Removes the first entry until the count reaches zero; afterwards collection is null.
		while (numRegistrants > 0)
		{
			Unregister(collection[0]);
		}

		collection = null;
	}

	public bool Register(T obj)
	{
		if (!collection.Contains(obj))
		{
			collection.Add(obj);
			numRegistrants++;

			return true;
		}

		return false;
	}

	public bool Unregister(T obj)
	{
		int index = collection.IndexOf(obj);

		if (index != -1)
		{
			collection.RemoveAt(index);
			numRegistrants--;

			return true;
		}

		return false;
	}

	public T GetObjectAtIndex(int idx)
	{
		return collection[idx];
	}

	public bool Contains(T obj)
	{
		return collection.Contains(obj);
	}
}
