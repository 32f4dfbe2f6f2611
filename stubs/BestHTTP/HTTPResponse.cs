// Stand-in for BestHTTP's HTTPResponse: the status and body of a finished request.
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; }
		public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
		public byte[] Data { get; }

		string text;
		public string DataAsText { get { return text ??= Data == null ? null : Encoding.UTF8.GetString(Data); } }

		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode; Data = data;
		}
	}
}
