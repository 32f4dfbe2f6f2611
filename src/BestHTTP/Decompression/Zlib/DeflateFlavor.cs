/*
 * Deflate modes: stored without compression, fast, or slow and thorough.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum DeflateFlavor
	{
		Store,
		Fast,
		Slow
	}
}
