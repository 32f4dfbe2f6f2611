/*
 * Progress states of a deflate step: needs more input, block done, or finishing.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum BlockState
	{
		NeedMore = 0,
		BlockDone,
		FinishStarted,
		FinishDone
	}
}
