/*
 * Wraps one UnityWebRequest for the legal flow. Init sets method, URL and body, and SetCallbacks
 * registers handlers. ProcessRequest builds the web request, applies default and custom headers,
 * attaches a JSON body for post, put or patch, and runs a coroutine on the given MonoBehaviour.
 * When the send finishes, OnRequestDone routes to OnError or OnRequestComplete, and each first
 * syncs server time from the Date header. Once a player id exists, an X-authorization header
 * carries a digest built from a nonce, the creation timestamp, the password and a secret segment
 * chosen by that timestamp.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using MelmeVio.Encoding;
using MelmeVio.Time;

namespace Legal {
	[System.Serializable]
	public class HttpRequest {

		public enum MethodEnum {
			get,
			post,
			put,
			create,
			delete,
			patch
		};

		/// Completion delegate
		public delegate void RequestCompletionDelegate(HttpRequest request, long responseCode, string payload);

		/// Error processing delegate
		public delegate void RequestErrorDelegate(HttpRequest request);

		/// <summary>
		/// Captured at construction, not at send time, and used both as Created and inside the
		/// digest.
		/// </summary>
		private long timestamp;
		public MethodEnum method;
		public string url;
		public string payload;

		private RequestErrorDelegate onErrorDelegate;
		private RequestCompletionDelegate onCompletionDelegate;
		private UnityWebRequest m_webRequest;

		/// <summary>
		/// A list rather than a dictionary, so a key may appear more than once; entries are applied
		/// in insertion order.
		/// </summary>
		public List<KeyValuePair<string, string> > headers = new List<KeyValuePair<string, string> >();
		/// <summary>
		/// Filled lazily from SystemSettings.version in 32-byte slices on the first digest.
		/// </summary>
		private List<ECString> secretParts = new List<ECString>();

		public HttpRequest() {
			timestamp = TimeManager.EpochTime;
		}

		public string MethodToString() {
			switch (method) {
				case MethodEnum.create:
					return "CREATE";
				case MethodEnum.delete:
					return "DELETE";
				case MethodEnum.get:
					return "GET";
				case MethodEnum.put:
					return "PUT";
				case MethodEnum.patch:
					return "PATCH";
				case MethodEnum.post:
				// Any unlisted value falls back to POST along with post itself.
				default:
					return "POST";
			}
		}

		public void AddHeader(string key, string value) {
			headers.Add (new KeyValuePair<string, string> (key, value));
		}

		/// <summary>
		/// Each entry becomes a "Key: Value" line ending in a newline; an empty collection yields
		/// an empty string.
		/// </summary>
		private static string HeadersToString(Dictionary<string,string> headersDic) {
			string result = string.Empty;
			foreach(KeyValuePair<string, string> keyValue in headersDic) {
				result += keyValue.Key + ": " + keyValue.Value + "\n";
			}
			return result;
		}
		private static string HeadersToString(List<KeyValuePair<string,string> > headersList) {
			string result = string.Empty;
			foreach(KeyValuePair<string, string> keyValue in headersList) {
				result += keyValue.Key + ": " + keyValue.Value + "\n";
			}
			return result;
		}
		private void SetRequestHeaders(UnityWebRequest webRequest) {
			foreach(KeyValuePair<string, string> keyValue in headers) {
				// Empty or null values are not sent, though HeadersToString still lists them.
				if(!string.IsNullOrEmpty(keyValue.Value)) {
					webRequest.SetRequestHeader (keyValue.Key, keyValue.Value);
				}
			}
		}
		public string HeadersToString() {
			return HttpRequest.HeadersToString(headers);
		}

		public void Init(MethodEnum _eMethod, string _url, string _payload) {
			method = _eMethod;
			url = _url;
			payload = _payload;
		}

		public void ProcessRequest(MonoBehaviour monoBehaviour) {
			Debug.Log ("Sending request to :" + url);
			m_webRequest = new UnityWebRequest(url, MethodToString());

			AddDefaultHeaders();
			SetRequestHeaders(m_webRequest);

			// Encoding.GetBytes throws on a null payload, so payload must be set even for methods
			// that send no body.
			byte[] bodyRaw = Encoding.UTF8.GetBytes (payload);
			if( method == MethodEnum.post || method == MethodEnum.put || method == MethodEnum.patch ) {
				if( bodyRaw != null && bodyRaw.Length > 0 ) {
					m_webRequest.uploadHandler   = new UploadHandlerRaw(bodyRaw);
					m_webRequest.uploadHandler.contentType = "application/json";
				}
			}
			// A buffer handler is always attached so GetResponsePayload can read the text after
			// completion.
			m_webRequest.downloadHandler = new DownloadHandlerBuffer();
			// The coroutine belongs to the given MonoBehaviour and stops if that object is
			// destroyed or deactivated, in which case no callback runs.
			monoBehaviour.StartCoroutine(CoProcessRequest());
		}

		public void OnError() {
			// Time is synced from the response before the handler runs, even on failure.
			TryDateSync ();
			if (onErrorDelegate != null) {
				onErrorDelegate (this);
			}
		}
		public void OnRequestComplete() {
			string response = GetResponsePayload ();
			TryDateSync ();
			if (onCompletionDelegate != null) {
				onCompletionDelegate (this,GetResponseCode(), response);
			}
			else {
				Debug.LogWarning ("onCompletionDelegate not available");
			}
		}

		// ----------------------------------------------------------------------------
		private void TryDateSync() {
			// GetResponseHeader returns null when the header is absent, so a sync happens only if
			// the server sent a Date.
			string serverTime = m_webRequest.GetResponseHeader ("Date");
			if (serverTime != null) {
				ServerTime.Instance.SyncWithServerTime (serverTime);
			}
		}

		public void SetCallbacks(RequestCompletionDelegate successDelegate, RequestErrorDelegate errorDelegate) {
			onCompletionDelegate = successDelegate;
			onErrorDelegate = errorDelegate;
		}

		public string GetResponsePayload() {
			return m_webRequest.downloadHandler.text;
		}

		public void OnRequestDone() {
			// is it a network error or a WWWer error or is it an actual error sent from the server (in which case it IS done)?
			if (GetResponseCode() == 203){
				OnError ();
			} else if (m_webRequest.isNetworkError || m_webRequest.isHttpError) { 
				// error
				OnError ();
				return;
			} else {
				// no error!
				OnRequestComplete ();
			}
		}

		public IEnumerator CoProcessRequest() {
			Debug.Log ("Before send request");
			// Waits until the send finishes, so OnRequestDone can read the response code and error
			// flags.
			yield return m_webRequest.SendWebRequest();
			Debug.Log ("After send request");
			OnRequestDone ();
		}

		public long GetResponseCode() {
			return m_webRequest.responseCode;
		}

		public string GetResponseHeaders() {
			Dictionary<string,string> responseHeaders = m_webRequest.GetResponseHeaders();
			return HttpRequest.HeadersToString (responseHeaders);
		}

		public void Dump() {
			Util.Log (MethodToString () + " " + url + "\n" + this.HeadersToString() + "\n\n" + payload, false);
		}

		public string RequestToString() {
			return ">>>>>>>>>>>>>>>>Request>>>>>>>>>>>>>>>>\n" + MethodToString() + " " + url + "\n" + this.HeadersToString() + "\n\n" + payload + "\n";
		}
		public string ResponseToString() {
			return "<<<<<<<<<<<<<<<<Response<<<<<<<<<<<<<<<<\n" + GetResponseCode() + "\n\n" + GetResponsePayload() + "\n";
		}
			
		public void AddDefaultHeaders() {
			// The auth header is added only once the player has a positive id.
			if (RequestManagerPlayer.Instance.id > 0) {
				AddHeader ("X-authorization", GetWsseHeader ());
			}
			AddHeader ("Content-Type", "application/json");
			AddHeader ("Accept", "application/json");
			AddHeader ("x-app-name", Application.productName);
			AddHeader ("x-app-version", Application.version);
			AddHeader ("x-os-type", "android");
			AddHeader ("x-platform-type", CollectInfo.Platform);
			AddHeader ("x-country-code", CollectInfo.CountryCode);
			AddHeader ("x-device-type", CollectInfo.DeviceType);
			AddHeader ("x-sys-version", CollectInfo.OperatingSystemVersion);
		}
			
		public string GetWsseHeader() {
			string nonce = GetNonce ();
			// The same timestamp appears in Created and in the digest, so the receiver can
			// recompute it from the header fields.
			return "UsernameToken User=\"" + RequestManagerPlayer.Instance.id + "\", PasswordDigest=\"" + ComputePasswordDigest (nonce, RequestManagerPlayer.Instance.password, timestamp) + "\", Nonce=\"" + nonce + "\", Created=\"" + timestamp + "\"";
		}

		public string GetNonce() {
			return NetRequestBase.UniqueNonce ();
		}

		protected string ComputePasswordDigest(string nonce, string password, long timestamp) {
			if(secretParts.Count == 0) {
				BuildSecretParts ();
			}
			// The timestamp picks a segment by modulo; for example timestamp 1000 with 3 segments
			// selects index 1.
			long f = timestamp % secretParts.Count;
			string secret = (string)secretParts [(int)f];
			// The nonce is base64-decoded first, the timestamp is appended as decimal digits, then
			// the password and segment, and the SHA-1 of that string is base64-encoded.
			string concat = Util.DecodeBase64S (nonce) + timestamp + password + secret;
			byte[] sum = Util.Sha1Sum (concat);
			return Util.EncodeBase64 (sum);
		}

		private void BuildSecretParts() {
			// Integer division drops any tail shorter than 32 bytes; for example, a 70-byte value
			// yields two segments, bytes 0–31 and 32–63.
			int num = SystemSettings.Instance.version.Length / 32;
			for (int part = 0; part < num; ++part) {
				ECString str = new ECString ();
				str.value = new byte[32];
				for (int index = 0; index < 32; ++index)
					str.value [index] = SystemSettings.Instance.version[part * 32 + index];
				secretParts.Add (str);
			}
		}
	}
}
