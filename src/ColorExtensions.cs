/*
 * Packs a Color into an RRGGBBAA integer, flooring each channel times 255, and formats it as eight
 * uppercase hex digits.
 */
using UnityEngine;

public static class ColorExtensions
{
	public static long HexValue(this Color c)
	{
		int r = Mathf.FloorToInt(c.r * 0xFF);
		int g = Mathf.FloorToInt(c.g * 0xFF);
		int b = Mathf.FloorToInt(c.b * 0xFF);
		int a = Mathf.FloorToInt(c.a * 0xFF);


		long value = r;
		value <<= 8;
		value += g;
		value <<= 8;
		value += b;
		value <<= 8;
		value += a;

		return value;
	}

	public static string HexValueString(this Color c)
	{
		// ToString("X") drops leading zeros, so a red channel below 16 yields seven digits and one
		// "0" is prepended.
		string v = HexValue(c).ToString("X");
		while (v.Length < 8)
		{
			v = "0" + v;
		}

		return v;
	}
}
