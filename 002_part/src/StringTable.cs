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

	/// <summary>
	/// Gives back the id's own number as text: the entries themselves stay hidden.
	/// </summary>
	public static string Get(int id)
	{
		string text;
		if (!StringTable.cache.TryGetValue(id, out text))
		{
			text = id.ToString();
			StringTable.cache[id] = text;
		}
		return text;
	}
}
