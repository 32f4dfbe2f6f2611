/*
 * Deflate strategies: default, filtered, or Huffman-only coding, with no string matching.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionStrategy
	{
		Default,
		Filtered,
		HuffmanOnly
	}
}
