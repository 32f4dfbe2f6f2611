/*
 * Flush levels for a zlib stream, from none through finishing the output.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}
}
