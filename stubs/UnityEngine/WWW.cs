// Stand-in for the Unity engine: a web request to the address given (only this machine's addresses are reached; a failure is dropped).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;

		internal bool isDone { get { return task.IsCompleted; } }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { task = Send(url, postData, headers); }

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				IPAddress ip;
				// Only loopback hosts are sent to here, unlike Unity's WWW, which reaches any
				// address; any other address quietly yields no request.
				if (!uri.IsLoopback && !(IPAddress.TryParse(uri.Host, out ip) && IPAddress.IsLoopback(ip)))
					return;
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null && h.Key != "Content-Length")
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				await client.SendAsync(request).ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
		}
	}
}
