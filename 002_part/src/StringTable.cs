using System.Collections.Generic;
using System.IO;

internal static class StringTable
{
	private static BinaryReader reader;
	private static byte[] buffer;
	private static short marker;
	private static int offset;
	private static byte[] key;
	private static int count;
	/// <summary>
	/// Holds strings already looked up, keyed by their integer id; the initial capacity is 58.
	/// </summary>
	private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(58);
}
