// Stand-in for BestHTTP's HTTPRequest: real HTTP through HttpClient (proxy from the environment), finished callbacks run on the engine's main loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Tls;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	/// <summary>
	/// Send() starts the request on a worker (60 s timeout); Exception is set, and Callback is called,
	/// by a hidden runner's Update on the main loop.
	/// </summary>
	public class HTTPRequest
	{
		public Uri Uri { get; set; }
		public HTTPMethods MethodType { get; set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public byte[] RawData { get; set; }
		/// <summary>With a CustomCertificateVerifyer, https certificates are judged by it alone; otherwise by the platform.</summary>
		public bool UseAlternateSSL { get; set; }
		public ICertificateVerifyer CustomCertificateVerifyer { get; set; }

		public Exception Exception { get; private set; }

		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri; MethodType = methodType; Callback = callback;
		}

		public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

		public HTTPRequest Send()
		{
			HTTPUpdateDelegator.Ensure();
			Task.Run(Run);
			return this;
		}

		async Task Run()
		{
			HTTPResponse response = null;
			Exception error = null;
			HTTPRequestStates state = HTTPRequestStates.Finished;
			try
			{
				var handler = new SocketsHttpHandler();
				handler.SslOptions.RemoteCertificateValidationCallback = ValidateCertificate;
				using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) })
				using (var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri))
				{
					if (RawData != null) message.Content = new ByteArrayContent(RawData);
					foreach (var header in headers)
						if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
							message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
					using (var answer = await client.SendAsync(message))
					{
						response = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
					}
				}
			}
			catch (Exception e)
			{
				error = e;
				state = e is OperationCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
			}
			HTTPUpdateDelegator.Post(() => Finish(response, error, state));
		}

		bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			if (!UseAlternateSSL || CustomCertificateVerifyer == null) return errors == SslPolicyErrors.None;
			// The server's certificate first, then the rest of the chain as built from what it presented.
			var certs = new List<X509CertificateStructure> { X509CertificateStructure.GetInstance(certificate.GetRawCertData()) };
			if (chain != null)
				for (int i = 1; i < chain.ChainElements.Count; i++)
					certs.Add(X509CertificateStructure.GetInstance(chain.ChainElements[i].Certificate.RawData));
			return CustomCertificateVerifyer.IsValid(Uri, certs.ToArray());
		}

		void Finish(HTTPResponse response, Exception error, HTTPRequestStates state)
		{
			Exception = error;
			if (error != null) Debug.Log("HTTPRequest " + MethodType + " " + Uri + " ended " + state + ": " + error.Message);
			if (Callback != null) Callback(this, response);
		}
	}

	/// <summary>The hidden runner (kept across scene loads) that hands finished requests back to the main loop each frame.</summary>
	class HTTPUpdateDelegator : MonoBehaviour
	{
		static HTTPUpdateDelegator instance;
		static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

		internal static void Ensure()
		{
			if (instance != null) return;
			var go = new GameObject("HTTP Update Delegator");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<HTTPUpdateDelegator>();
		}

		internal static void Post(Action action) { finished.Enqueue(action); }

		void Update()
		{
			while (finished.TryDequeue(out var action))
			{
				try { action(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
