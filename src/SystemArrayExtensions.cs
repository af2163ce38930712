using UnityEngine;
using System.Linq;

public static class SystemArrayExtensions
{
  public static void Fill<T>(this T[] arr, T value)
  {
    Fill(arr, value, 0); // <-- explicit offset
  }

  public static void Fill<T>(this T[] arr, T value, int startIndex)
  {
    // A startIndex at or beyond the length writes nothing.
    for(int i = startIndex; i < arr.Length; i++)
    {
      arr[i] = value;
    }
  }

	/// <summary>
	/// A null or empty array is replaced by newSize slots, all set to value.
	/// </summary>
	public static void Resize<T>(ref T[] arr, int newSize, T value = default(T))
	{
		// If the array is null or empty create it, fill it out and exit early.
		if (arr == null || arr.Length == 0)
		{
			arr = new T[newSize];
			Fill(arr, value);
			return;
		}

		// Create a new array of the desired size and determine
		// the length to copy. If the new array is smaller in size
		// reduce the length to copy to the length of the new result size.
		// With the result of the min function populate the new array.
		T[] resultArray = new T[newSize];
		// Shrinking keeps the first newSize elements, and growing keeps all of them. The fill
		// below starts at the old length, so only new slots get value; when shrinking it writes
		// nothing.
		int lengthToCopy = Mathf.Min(arr.Length, newSize);
		for(int i = 0; i < lengthToCopy; i++)
		{
			resultArray[i] = arr[i];
		}

		// Populate the result array with the default value
		// provided or null if unspecified. This way only the new 
		// modified elements are accessed during this process. 
		// Lastly, modify the target array reference
		Fill(resultArray, value, arr.Length);
		arr = resultArray;
	}

	/// <summary>
	/// Both halves are new arrays. Index 2 on [a,b,c,d] gives [a,b] and [c,d]; an index past the
	/// end leaves rhs empty.
	/// </summary>
	public static void Split<T>(this T[] src, int index, out T[] lhs, out T[] rhs)
	{
		lhs = src.Take(index).ToArray();
		rhs = src.Skip(index).ToArray();
	}

}
