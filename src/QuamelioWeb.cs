/*
 * Wraps UnityWebRequest in MEC coroutines, so callers pass a URL, headers, form fields and
 * callbacks and get results through delegates. Request maps the verb to a method string and starts
 * DoRequest. DoRequest builds the request, runs optional setup, sends the request, waits for it
 * and then calls onError or onSuccess. RequestJson wraps those callbacks to parse the body with
 * MiniJSON into a JsonResult, checking object responses for a server error map. The logging
 * helpers share one static colour index across all requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

using MEC;
using MiniJSON;

using Debug = UnityEngine.Debug;

namespace Quamelio {

	public static class QuamelioWeb {

		/// <summary>
		/// Carries a parsed response as either a list or an object; a default value holds neither,
		/// so isList and isDict are both false, and that empty value is what the error paths pass.
		/// </summary>
		public readonly struct JsonResult {

			private readonly IList<object>                        m_List;
			private readonly IDictionary<string, object>          m_Dict;
			private readonly List<JsonErrorList> m_ErrorMap;

			public JsonResult(IList<object> list) {
				m_List     = list;
				m_Dict     = null;
				m_ErrorMap = null;
			}

			public JsonResult(IDictionary<string, object> dict) {
				m_List     = null;
				m_Dict     = dict;
				m_ErrorMap = null;
			}

			public JsonResult(IDictionary<string, object> dict, List<JsonErrorList> errorMap) {
				m_List     = null;
				m_Dict     = dict;
				m_ErrorMap = errorMap;
			}

			public bool isList {
				get { return m_List != null; }
			}

			public bool isDict {
				get { return m_Dict != null; }
			}

			/// <summary>
			/// Throws InvalidOperationException when the response had the other shape, so check
			/// isList or isDict first.
			/// </summary>
			public IList<object> list {
				get {
					if (m_List == null) throw new InvalidOperationException("JSON is not a list");
					return m_List;
				}
			}

			public IDictionary<string, object> dict {
				get {
					if (m_Dict == null) throw new InvalidOperationException("JSON is not an object");
					return m_Dict;
				}
			}

			/// <summary>
			/// Null unless the value was built by the constructor that takes an error map.
			/// </summary>
			public IReadOnlyList<JsonErrorList> errorMap {
				get { return m_ErrorMap; }
			}

		}

		/// <summary>
		/// Leaving setupError non-null stops the request before it is sent and passes that text to
		/// onError.
		/// </summary>
		public delegate void OnRequestSetup(UnityWebRequest request, object callbackData, out string setupError);

		public delegate void OnRequestStart(UnityWebRequestAsyncOperation async, object callbackData);

		public delegate void OnRequestSuccess(UnityWebRequest request, object callbackData);

		public delegate void OnRequestError(UnityWebRequest request, string error, object callbackData);

		public delegate void OnJsonRequestSuccess(UnityWebRequest request, JsonResult jsonResult, object callbackData);

		public delegate void OnJsonRequestError(UnityWebRequest request, string error, JsonResult jsonResult, object callbackData);

		public enum Verb {

			Get,
			Head,
			Post,
			Put,
			Patch,
			Delete

		}

		/// <summary>
		/// DryRun builds and sets up the request, then reports DryRunMessage to onError instead of
		/// sending it.
		/// </summary>
		[Flags]
		public enum RequestOption {

			Default = 0,
			DryRun = 1 << 0,

		}

		/// <summary>
		/// Passed as the error text to onError, so callbacks can tell these outcomes apart from
		/// network errors.
		/// </summary>
		public const string DryRunMessage     = "!Dry Run!";
		public const string SetupFailedMessage    = "!Setup Failed!";

		public static CoroutineHandle Request(
			Verb verb, string url,
			IDictionary<string, string> headers = null,
			IDictionary<string, string> postData = null, List<IMultipartFormSection> formData = null,
			object callbackData = null,
			OnRequestSetup onSetup = null, OnRequestStart onStart = null,
			OnRequestSuccess onSuccess = null, OnRequestError onError = null,
			RequestOption requestOptions = RequestOption.Default
		) {
			// The verb lookup runs here, before the coroutine starts, so a Verb value missing from
			// s_RequestMethods throws KeyNotFoundException to the caller.
			return Timing.RunCoroutine(DoRequest(s_RequestMethods[verb], url, headers, postData, formData, callbackData, onSetup, onStart, onSuccess, onError, requestOptions));
		}

		public static CoroutineHandle RequestJson(
			Verb verb, string url,
			IDictionary<string, string> header = null,
			IDictionary<string, string> postData = null, List<IMultipartFormSection> formData = null,
			object callbackData = null,
			OnRequestSetup onSetup = null, OnRequestStart onStart = null,
			OnJsonRequestSuccess onSuccess = null, OnJsonRequestError onError = null,
			RequestOption requestOptions = RequestOption.Default,
			string errorMapKey = "errors"
		) {
			// Every DoRequest error, including setup failures and dry runs, reaches onError with
			// an empty JsonResult.
			return Request(verb, url,
				header, postData, formData, callbackData, onSetup, onStart,
				(request, callbackData) => {
					object responseJson = null;
					// A parse exception is logged and treated like a null result, so it is
					// reported as malformed JSON rather than thrown.
					try {
						responseJson = Json.Deserialize(request.downloadHandler.text);
					} catch (Exception exception) {
						Debug.LogException(exception);
					}
					if (responseJson == null) {
						onError?.Invoke(request, "Malformed JSON response.", new JsonResult(), callbackData);
						return;
					}
					// A top-level array succeeds at once; only objects go on to the error-map
					// check, and any other value, such as a bare number or string, counts as an
					// unknown format.
					var jsonList = responseJson as IList<object>;
					if (jsonList != null) {
						onSuccess?.Invoke(request, new JsonResult(jsonList), callbackData);
						return;
					}
					var jsonDict = responseJson as IDictionary<string, object>;
					if (jsonDict == null) {
						onError?.Invoke(request, "Unknown response format.", new JsonResult(), callbackData);
						return;
					}
					// Passing a null errorMapKey turns the error-map check off.
					if (errorMapKey != null && TryParseJsonErrorMap(jsonDict, out var errorMap, errorMapKey)) {
						onError?.Invoke(request, "Server response contains an error map", new JsonResult(jsonDict, errorMap), callbackData);
					}
					onSuccess?.Invoke(request, new JsonResult(jsonDict), callbackData);
				},
				(request, error, callbackData) => {
					onError?.Invoke(request, error, new JsonResult(), callbackData);
				}, requestOptions
			);
		}

		/// <summary>
		/// Matches the OnRequestSetup signature, so it can be passed as onSetup. It serializes
		/// callbackData itself as compact JSON, sends it as the raw UTF-8 body with a JSON
		/// Content-Type, and never sets a setup error.
		/// </summary>
		public static void SetupJsonUpload(UnityWebRequest request, object callbackData, out string setupError) {
			var json = Json.Serialize(callbackData, pretty: false);
			var jsonData = Encoding.UTF8.GetBytes(json);
			request.uploadHandler = new UploadHandlerRaw(jsonData);
			request.SetRequestHeader("Content-Type", "application/json");
			setupError = null;
		}

		public struct JsonErrorList {

			public string key;
			public List<string> errors;

		}

		/// <summary>
		/// Reads the value under mapKey as an object whose values are string arrays. For example,
		/// {"errors":{"email":["taken","invalid"]}} yields one entry with key "email" and two
		/// errors. When TryGetJsonObject fails or the object is empty, the method returns false and
		/// the map is null.
		/// </summary>
		public static bool TryParseJsonErrorMap(IDictionary<string,object> jsonDict, out List<JsonErrorList> errorMap, string mapKey = "errors") {
			errorMap = null;
			if (jsonDict.TryGetJsonObject<IDictionary<string, object>>(mapKey, out var errorMapJson) && errorMapJson.Count > 0) {
				errorMap = new List<JsonErrorList>();
				foreach (var error in errorMapJson) {
					var listEntry = new JsonErrorList {
						key = error.Key,
						errors = new List<string>()
					};
					// A value that is not a list, or a list item that is not a string, throws
					// InvalidCastException to the caller.
					var errorList = (IList<object>) error.Value;
					foreach (var e in errorList) {
						listEntry.errors.Add((string) e);
					}
					errorMap.Add(listEntry);
				}
			}

			return errorMap != null;
		}

		private static IEnumerator<float> DoRequest(
			string                      method,
			string                      url,
			IDictionary<string, string> headers,
			IDictionary<string, string> postData, List<IMultipartFormSection> formData,
			object                      callbackData,
			OnRequestSetup              onSetup, OnRequestStart onStart,
			OnRequestSuccess            onSuccess, OnRequestError onError,
			RequestOption               requestOptions
		) {

			// postData goes into the caller's own formData list when one is passed, and otherwise
			// into a new list.
			if (postData != null && formData == null) {
				formData = new List<IMultipartFormSection>();
			}
			// Add post data to the multi-part upload container
			if (postData != null) {
				foreach (var kvp in postData) {
					// Pairs with a null or empty key or value are dropped.
					if(!string.IsNullOrEmpty(kvp.Key) && !string.IsNullOrEmpty(kvp.Value)) {
						formData.Add(new MultipartFormDataSection(kvp.Key, kvp.Value));
					}
				}
			}
			// Post is used for every verb, and the method is overwritten below. The using
			// declaration disposes the request when the iterator ends, so callbacks must not keep
			// the request after they return.
			using var request = UnityWebRequest.Post(url, formData);

			// Set a custom HTTP method after Unity has setup the request
			// WORKAROUND: If we can create the Unity request ourselves it's easier to do this step but we can't since
			//				they've made their Verb enum 'internal'.
			request.method = method;
			// Add custom headers after Unity has setup the request (which may include its own headers)
			if (headers != null) {
				foreach(var kvp in headers) {
					// Headers with null values are skipped rather than sent.
					if(kvp.Value != null) {
						request.SetRequestHeader(kvp.Key, kvp.Value);
					}
				}
			}
			// User custom setup
			string setupError = null;
			// A throwing onSetup is logged, not rethrown, and still ends in onError.
			try { onSetup?.Invoke(request, callbackData, out setupError); } catch (Exception exception) {
				Debug.LogException(exception);
				// In case the client handler doesn't set a setupError. We do this to avoid a failed response processing double-dispatch
				// to the success and error handlers. At the same time we need to ensure the request is finished
				// since it might be injected into the Unity's AsyncOperation queue immediately after setup.
				if(setupError == null) setupError = SetupFailedMessage;
			}

			// Both early exits happen before SendWebRequest, so nothing goes over the network.
			if(setupError != null) {
				onError?.Invoke(request, setupError, callbackData);
				yield break;
			}
			if (requestOptions.HasFlag(RequestOption.DryRun)) {
				onError?.Invoke(request, DryRunMessage, callbackData);
				yield break;
			}
			var async = request.SendWebRequest();
			// Exceptions from onStart are logged, so the request is still awaited and reported.
			try { onStart?.Invoke(async, callbackData); } catch (Exception exception) { Debug.LogException(exception); }
			// Suspends the coroutine until the async operation reports done.
			yield return Timing.WaitUntilDone(async);

			var error = request.error;
			// Any non-empty request.error goes to onError; onSuccess sees only requests whose
			// error is empty.
			if (!string.IsNullOrEmpty(error)) {
				onError?.Invoke(request, error, callbackData);
				yield break;
			}
			onSuccess?.Invoke(request, callbackData);
		}

		#region Logging

		/// <summary>
		/// The Conditional attributes strip calls to this method unless UNITY_EDITOR or
		/// DEVELOPMENT_BUILD is defined. It hands back the builder and a coloured request id
		/// through ref so LogRequestEnd can reuse both.
		/// </summary>
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		private static void LogRequestStart(UnityWebRequest request, IDictionary<string,string> headers, IList<IMultipartFormSection> formData, ref StringBuilder messageBuilder, ref string requestId) {

			// GetHashCode gives 4 bytes, which Base64 turns into an 8-character id ending in "==".
			var requestIdBytes = BitConverter.GetBytes(request.GetHashCode());
			requestId = Convert.ToBase64String(requestIdBytes);
			requestId = $"<color={s_RequestColorHexCodes[s_NextRequestColorIndex]}>[{requestId}]</color>";
			// Cycles through the 15 colours, so the 16th request reuses the first.
			s_NextRequestColorIndex = (s_NextRequestColorIndex + 1) % s_RequestColorHexCodes.Count;

			messageBuilder = new StringBuilder();
			messageBuilder.AppendLine($"{Time.realtimeSinceStartup}s {requestId} :: Send {request.method} to {request.url}");
			if (headers != null && headers.Count > 0) {
				messageBuilder.AppendLine("  Headers:");
				foreach (var kvp in headers) {
					// Authorization values, matched case-insensitively, are written as *** instead
					// of their content.
					var value = string.Equals(kvp.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : kvp.Value;
					messageBuilder.AppendLine($"    {kvp.Key}={value}");
				}
			}

			if (formData != null && formData.Count > 0) {
				messageBuilder.AppendLine("  Data:");
				foreach (var section in formData) {
					var bytes = section.sectionData?.Length ?? 0;
					messageBuilder.Append($"    {section.sectionName}: ({section.contentType}) {bytes} bytes");
					if (section.fileName != null) {
						messageBuilder.Append(" fileName=" + section.fileName);
					}

					messageBuilder.AppendLine();
					// Only sections with a text-like content type have their bytes decoded as
					// UTF-8 into the log.
					if (IsLoggableContentType(section.contentType)) {
						var content = Encoding.UTF8.GetString(section.sectionData);
						messageBuilder.AppendLine("        >" + content);
					}
				}
			}

			QuamelioLog.Log(messageBuilder.ToString(), tag: s_LogTag);

		}

		/// <summary>
		/// Clears the builder filled by LogRequestStart. A response with an error is logged through
		/// LogError, and its body is skipped.
		/// </summary>
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		private static void LogRequestEnd(StringBuilder messageBuilder, string requestId, UnityWebRequest request) {
			messageBuilder.Clear();
			messageBuilder.Append($"{Time.realtimeSinceStartup}s {requestId} :: Response code {request.responseCode}");
			if (!string.IsNullOrEmpty(request.error)) {
				messageBuilder.Append(" with error: " + request.error);
				QuamelioLog.LogError(messageBuilder.ToString(), null, s_LogTag);
				return;
			}
			var contentType = request.GetResponseHeader("Content-Type");
			if (!string.IsNullOrEmpty(contentType)) {
				messageBuilder.AppendLine(" (" + contentType + ")");
				if (IsLoggableContentType(contentType)) {
					messageBuilder.AppendLine(request.downloadHandler.text);
				}
			}

			QuamelioLog.Log(messageBuilder.ToString(), tag: s_LogTag);
		}

		private static bool IsLoggableContentType(string contentType) {
			if (!string.IsNullOrEmpty(contentType)) {
				foreach (var loggableType in s_LoggableContentType) {
					// Prefix match, case-sensitive: "application/json; charset=utf-8" passes and
					// "image/png" does not.
					if (contentType.StartsWith(loggableType)) return true;
				}
			}
			return false;
		}

		#endregion
		
		
		#region Const Data
		
		/// <summary>
		/// Tag passed to every QuamelioLog call in this class.
		/// </summary>
		private static readonly string s_LogTag = QuamelioLog.MakeTag("41729f");
		
		/// <summary>
		/// Covers all six Verb values; Request indexes it directly.
		/// </summary>
		private static readonly ReadOnlyDictionary<Verb, string> s_RequestMethods = new ReadOnlyDictionary<Verb, string>(new Dictionary<Verb, string>() {
			{Verb.Get, "GET"},
			{Verb.Head, "HEAD"},
			{Verb.Post, "POST"},
			{Verb.Put, "PUT"},
			{Verb.Patch, "PATCH"},
			{Verb.Delete, "DELETE"},
		});

		/// <summary>
		/// Static and shared by every logged request; it picks the next entry in
		/// s_RequestColorHexCodes.
		/// </summary>
		private static int s_NextRequestColorIndex;
		private static readonly ReadOnlyCollection<string> s_RequestColorHexCodes = new List<string>() {
			"#3CB44B",
			"#FFFF19",
			"#0082C8",
			"#911EB4",
			"#46F0F0",
			"#D2F53C",
			"#FABEBE",
			"#008080",
			"#E6BEFF",
			"#AA6E28",
			"#FFFAC8",
			"#AAFFC3",
			"#808000",
			"#FFD7B4",
			"#000080",
		}.AsReadOnly();

		/// <summary>
		/// Content-type prefixes whose bodies are written into the log as text; other form sections
		/// appear only with their size and type.
		/// </summary>
		private static readonly ReadOnlyCollection<string> s_LoggableContentType = new List<string>() {
			"text/",
			"application/json",
			"application/xml",
		}.AsReadOnly();

		#endregion

	}

}
