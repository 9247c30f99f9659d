// Stand-in for the Unity engine: a web request to the address given (only this machine's addresses are reached); failure sets error.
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

		public string error { get; private set; }
		internal bool isDone { get { return task.IsCompleted; } }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { task = Send(url, postData, headers); }

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				IPAddress ip;
				if (!uri.IsLoopback && !(IPAddress.TryParse(uri.Host, out ip) && IPAddress.IsLoopback(ip)))
					throw new HttpRequestException("Cannot connect to destination host");
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null && h.Key != "Content-Length")
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}
}
