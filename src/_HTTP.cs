using System;
using System.Collections;
using System.Text;
using BestHTTP;
using UnityEngine;

/// <summary>
/// JSON requests to the game server. After a Post/Get coroutine ends, code is 1 when an answer
/// came and decoded (result holds it) and 0 otherwise (status tells why).
/// </summary>
public class _HTTP : Singleton<_HTTP>
{
	public static int code;
	public static string status;
	public static object result;
	public static string api = APIHostHelper.GetAPIHost();

	/// <summary>
	/// POST api + method with param as a JSON body and decode the answer as T.
	/// </summary>
	public IEnumerator Post<T>(string method, object param)
	{
		return Send<T>(new Uri(api + method), HTTPMethods.Post, JsonUtility.ToJson(param));
	}

	/// <summary>
	/// GET url and decode the answer as T.
	/// </summary>
	public IEnumerator Get<T>(string url)
	{
		return Send<T>(new Uri(url), HTTPMethods.Get, null);
	}

	private IEnumerator Send<T>(Uri uri, HTTPMethods method, string json)
	{
		bool finished = false;
		HTTPResponse response = null;
		Exception error = null;
		HTTPRequest request = new HTTPRequest(uri, method, (req, resp) => {
			response = resp;
			error = req.Exception;
			finished = true;
		});
		if (json != null) {
			request.RawData = Encoding.UTF8.GetBytes(json);
			request.AddHeader("Content-Type", "application/json");
		}
		request.CustomCertificateVerifyer = new CertificateVerifyerHelper();
		request.UseAlternateSSL = true;
		request.Send();

		while (!finished) {
			yield return null;
		}

		// Set only now, so a request finishing meanwhile cannot change what this caller reads.
		code = 0;
		result = null;
		if (response == null) {
			status = error != null ? error.Message : "No response";
			yield break;
		}
		status = response.IsSuccess ? string.Empty : "HTTP " + response.StatusCode;
		// An answer is used whatever its HTTP status, as long as its body decodes.
		try {
			result = JsonUtility.FromJson<T>(response.DataAsText);
		} catch (Exception e) {
			status = "HTTP " + response.StatusCode + ": " + e.Message;
		}
		if (result != null) {
			code = 1;
		} else if (status == string.Empty) {
			status = "Empty answer";
		}
	}
}
