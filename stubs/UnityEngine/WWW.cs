// Stand-in for the Unity engine's WWW and WWWForm (the engine is not on this machine): real HTTP requests
// with HttpClient; a coroutine that yields a WWW waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task _Task;
		byte[] _Bytes = new byte[0];
		string _Error;

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpRequestMessage request = form == null
				? new HttpRequestMessage(HttpMethod.Get, url)
				: new HttpRequestMessage(HttpMethod.Post, url) { Content = form.Content() };
			Engine.RequestStarted();
			_Task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await _Client.SendAsync(request).ConfigureAwait(false))
				{
					_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				Engine.RequestEnded();
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return _Task.IsCompleted; } }
		/// <summary>
		/// Jumps from 0 to 1 here, unlike Unity, where progress rises as the download proceeds.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>Null on success; else the HTTP status or the connection failure.</summary>
		public string error { get { return isDone ? _Error : null; } }
		public byte[] bytes { get { return isDone ? _Bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(_Bytes) : string.Empty; } }
		public override bool keepWaiting { get { return !isDone; } }

		/// <summary>
		/// Does nothing here, so a running request goes on, unlike Unity, where Dispose aborts a
		/// download in progress.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _Fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> _Binary = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value) { _Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { _Binary.Add(new KeyValuePair<string, byte[]>(fieldName, contents)); }

		/// <summary>URL-encoded fields, or multipart when there are binary fields.</summary>
		internal HttpContent Content()
		{
			if (_Binary.Count == 0) return new FormUrlEncodedContent(_Fields);
			var multipart = new MultipartFormDataContent();
			foreach (var f in _Fields) multipart.Add(new StringContent(f.Value), f.Key);
			foreach (var b in _Binary) multipart.Add(new ByteArrayContent(b.Value), b.Key, b.Key + ".dat");
			return multipart;
		}
	}
}
