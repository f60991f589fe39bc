using System.Collections.Generic;

/// <summary>Use this class to allow for circular iteration of an array using the List<T> interface</summary>
public class CyclicList<T> : List<T>
{
	private int offset;
	
	int WrapIndex(int index)
	{
		if (index < 0)
		{
            // Adds whole multiples of Count to make the index non-negative. For example, with
            // Count 5, -7 + 5 * 2 = 3. An empty list divides by zero here.
            return (index + Count * (-index / Count + 1)) % Count;
		}

		return index % Count;
	}
	
	public int Offset
	{
		get
		{
			return WrapIndex(offset);
		}

		set
		{
			offset = WrapIndex(value);
		}
	}

	public new T this[int indexer]
	{
		get
		{
			// Indexes count from Offset, so with Offset 2, this[0] reads base[2].
			return base[WrapIndex(indexer + offset)];	
		}

		set
		{
			base[WrapIndex(indexer + offset)] = value;
		}
	}

	public new T[] ToArray()
	{
		T[] ret = new T[Count];	
		int index = Offset;
		
		// Copies the tail from Offset, then the head. For example, with Count 5 and Offset 2, the
		// order is 2, 3, 4, 0, 1.
		CopyTo(index, ret, 0, Count - index);
		CopyTo(0, ret, Count - index, index);
		
		return ret;
	}
}
