/// <summary>
/// Copies a string's UTF-16 code units unchanged into a byte array, two bytes per char.
/// </summary>
public static class StringExtensions
{
	// http://stackoverflow.com/questions/19488314/convert-string-to-byte-array
	public static byte[] ToBytes(this string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);

		return bytes;
	}
}
