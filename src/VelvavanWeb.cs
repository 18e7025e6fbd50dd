/*
 * Wraps the portal's web API for sign-up, login, password reset, profiles, the user list,
 * notifications and saved quotes. Each request method builds a URL from Host, optionally adds a
 * bearer header and form fields, and hands them to RequestJson. Its success callback first runs
 * ValidateJsonResponse and then a TryParse helper that fills a struct from a JsonDictParser, and
 * any failure goes to the caller's onError. Several methods skip the network for guests: they
 * build a reply dictionary locally, feed it synchronously into the same handler, and return a
 * default CoroutineHandle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using MEC;
using MiniJSON;
using UnityEngine.Events;
using Json = MiniJSON.Json;
#pragma warning disable 162

namespace Quamelio
{
	using static QuamelioWeb;

	/// <summary>
	/// Its only state is UseHttps. Request methods return the CoroutineHandle from RequestJson, or
	/// a default handle when they answer synchronously.
	/// </summary>
	public static class VelvavanWeb
	{

		/// <summary>
		/// Host name only; Host adds the scheme in front of it.
		/// </summary>
		public const string Domain = "portal.example";
		public static bool UseHttps;


		public const string FallbackResourceFolder = "FallbackJSON/";
		
		public static string Host =>
			(UseHttps ? "https://" : "http://") + Domain;

		/// <summary>
		/// Unity runs this at SubsystemRegistration, before the first scene loads, so HTTPS is the
		/// default at every start of play even when static fields survive between sessions. Code
		/// that wants plain HTTP has to set UseHttps after this point.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		static void Init()
		{
			UseHttps = true;
		}
		
		/// <summary>
		/// Posts the registration form to /api/users/create. The email is sent twice, as email and
		/// confirmEmail, so those two always match; confirmPassword is passed through unchanged.
		/// </summary>
		public static CoroutineHandle SignUp(string firstName, string lastName, string email,
			string address, string city, string province, string postalCode,
			string password, string confirmPassword, bool didAcceptTerms, Action onSuccess, OnJsonRequestError onError)
		{
			var verb = Verb.Post;
			var url = "/api/users/create";
			IDictionary<string, string> postData = new Dictionary<string, string>() {
				{ "address", address },
				{ "city", city },
				{ "province", province },
				{ "postalCode", postalCode },
				{ "term", didAcceptTerms ? "true" : "false" },
				{ "firstName", firstName },
				{ "lastName", lastName },
				{ "email", email },
				{ "confirmEmail", email },
				{ "password", password },
				{ "confirmPassword", confirmPassword },
			};
			return RequestJson(verb, Host + url, postData: postData, 
				onSuccess: delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
					var error = ValidateJsonResponse(ref jsonResult, out var parser);
					// Validation messages containing "status" are not reported, and onSuccess
					// still runs. If status is 500 and ResponseCode.OK differs, the message "JSON
					// status code 500" passes this test. Messages from a server "error" field or
					// an errors map usually go to onError.
					if (error != null && !error.Contains("status")) {
						onError?.Invoke(request, error, jsonResult, callbackData);
						return;
					}
					
					onSuccess?.Invoke();
				}, onError: onError);
		}
		
		/// <summary>
		/// Resolves a User for the email, either from /api/users/login or, for guests, from a
		/// locally built reply that goes through the same handler.
		/// </summary>
		public static CoroutineHandle LogIn(string email, string password, bool isGuest, 
		Action<User> onSuccess, OnJsonRequestError onError) {
			
			// Both paths share this handler, so guest and real logins are validated and parsed the
			// same way.
			OnJsonRequestSuccess handleResponse = delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
				var error = ValidateJsonResponse(ref jsonResult, out var parser);
				if (error != null) {
					onError?.Invoke(request, error, jsonResult, callbackData);
					return;
				}
				
				error = TryParseLogInResponse(parser, out var user);
				if (error != null) {
					onError?.Invoke(request, error, jsonResult, callbackData);
					return;
				}
				
				// TryParseLogInResponse reads no email, so the email the caller passed is stored
				// on the parsed user.
				user.email = email;
				
				onSuccess?.Invoke(user);
			};
			
			// Guest path: no request is sent. The dictionary mimics a login reply with status OK,
			// id 0, valid 1 and a nested token object; TryParseLogInResponse reads that object's
			// own "token" field and ignores expires_at. handleResponse runs synchronously with a
			// null request and null callback data, so onSuccess or onError fires before this
			// method returns.
			if (isGuest) {
				IDictionary<string, object> token = new Dictionary<string, object>();
				token.Add("token", "");
				token.Add("expires_at", DateTime.UtcNow.AddDays(1).ToLongDateString());
				
				IDictionary<string, object> dict = new Dictionary<string, object>() {
					{ "status", ResponseCode.OK },
					{ "id", 0 },
					{ "valid", 1 },
					{ "token", token },
				};
				handleResponse(null, new JsonResult(dict), null);
				// There is no coroutine to track here, so an unstarted handle is returned.
				return new CoroutineHandle();
			}
			
			var verb = Verb.Post;
			var url = Host + "/api/users/login";
			var postData = new Dictionary<string, string>
			{
				{ "email", email },
				{ "password", password },
			};

			return RequestJson(verb, url, postData: postData, onSuccess: handleResponse, onError: onError);
		}
		
		/// <summary>
		/// Reads id and valid at the top level, then steps into the token object and reads its
		/// "token" field as the API token. Returns null on success, or the parser's composed
		/// message, in which case the caller must ignore user.
		/// </summary>
		public static string TryParseLogInResponse(JsonDictParser parser, out User user)
		{
			user = default;

			// The chain keeps going after a missing key; errors collect on the parser and are
			// checked once afterwards.
			parser.GetValue("id", out user.id)
				.GetValue("valid", out int valid)
				.GetAndPushObject("token", out var token)
				.GetValue("token", out user.apiToken)
				;

			if (parser.hasErrors) {
				return parser.ComposeErrorMessage();
			}

			// Any non-zero valid counts as valid, so 1 and 2 both give true.
			user.isValid = valid != 0;
			
			return null;
		}
		
		/// <summary>
		/// Asks the server to start a password reset for the email. Success means only that
		/// validation passed; no fields are read from the reply.
		/// </summary>
		public static CoroutineHandle ResetPassword(string email, Action onSuccess, OnJsonRequestError onError)
		{
			var url = Host + "/api/users/forget-password";
			IDictionary<string, string> postData = new Dictionary<string, string> {
				{ "email", email },
			};
			return RequestJson(Verb.Post, url, postData: postData, onSuccess: 
				delegate(UnityWebRequest request, JsonResult jsonResult, object context) {
					var error = ValidateJsonResponse(ref jsonResult, out var parser);
					if (error != null) {
						onError?.Invoke(request, error, jsonResult, context);
						return;
					}

					onSuccess?.Invoke();
				}, onError: onError
			);
		}

		/// <summary>
		/// Sends the edited profile to /api/users/{user_id}/update with the user's bearer token.
		/// The reply is parsed with TryParseUserProfile, the same as in GetUserProfile.
		/// </summary>
		public static CoroutineHandle UpdateProfile(User user, 
		UserProfile profile, string password, string confirmPassword, Action<UserProfile> onSuccess, OnJsonRequestError onError)
		{
			OnJsonRequestSuccess handleResponse = delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
				var error = ValidateJsonResponse(ref jsonResult, out var parser);
				if (error != null) {
					onError?.Invoke(request, error, jsonResult, callbackData);
					return;
				}

				// The profile fields sit under "user"; the pushed object becomes the scope for
				// TryParseUserProfile.
				parser.TryGetAndPushObject("user", out IDictionary<string, object> dict);
				if (parser.hasErrors) {
					onError?.Invoke(request, parser.ComposeErrorMessage(), jsonResult, callbackData);
					return;
				}

				error = TryParseUserProfile(parser, out var updatedProfile);
				if (error != null) {
					onError?.Invoke(request, error, jsonResult, callbackData);
					return;
				}

				onSuccess?.Invoke(updatedProfile);
			};
			
			// Guests have no server account, so a reply is built from the submitted profile with
			// isElevated false. The edit is echoed back as if saved, and the false flag keeps
			// TryParseUserProfile from requesting the user list.
			if (user.userType == UserType.Guest) {
				IDictionary<string, object> dict = new Dictionary<string, object>() {
					{ "status", ResponseCode.OK },
					{ "user", new Dictionary<string, object>() { { "id", profile.id }, { "email", profile.email }, { "isElevated", false },
						{ "profile", new Dictionary<string, object>() { { "id", profile.profileId }, { "firstName", profile.firstName }, { "lastName", profile.lastName },
							{ "address", profile.address }, { "city", profile.city }, { "province", profile.province }, { "postalCode", profile.postalCode } } } } },
				};
				handleResponse(null, new JsonResult(dict), null);
				return new CoroutineHandle();
			}
			
			string url = "/api/users/{user_id}/update";
			
			IDictionary<string, string> header = new Dictionary<string, string>();
			header.Add(GetAuthorizationHeader(user.apiToken));
			IDictionary<string, string> postData = new Dictionary<string, string>() {
				{ "email", profile.email },
				{ "firstName", profile.firstName },
				{ "lastName", profile.lastName },
				{ "address", profile.address },
				{ "city", profile.city },
				{ "province", profile.province },
				{ "postalCode", profile.postalCode },
			};
			
			// The password fields are optional: null leaves them out of the form, while an empty
			// string is still sent.
			if (password != null) {
				postData.Add("password", password);
			}
			if (confirmPassword != null) {
				postData.Add("confirmPassword", confirmPassword);
			}

			// For example, user.id 42 turns the path into /api/users/42/update.
			return RequestJson(Verb.Post, Host + url.Replace("{user_id}", user.id.ToString()), header: header, postData: postData,
				onSuccess: handleResponse, onError: onError);
		}
		
		
		
		/// <summary>
		/// Fetches the signed-in user's profile from /api/users/get, identified only by the token.
		/// </summary>
		public static CoroutineHandle GetUserProfile(string apiToken, bool isGuest, 
		Action<UserProfile> onSuccess, OnJsonRequestError onError)
		{
			var authentication = GetAuthorizationHeader(apiToken);
			IDictionary<string, string> header = new Dictionary<string, string>() {
				{ authentication.Key, authentication.Value },
			};
			
			return RequestJson(Verb.Get, Host + "/api/users/get", header: header,
				onSuccess: delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
					var error = ValidateJsonResponse(ref jsonResult, out var parser);
					if (error != null) {
						onError?.Invoke(request, error, jsonResult, callbackData);
						return;
					}
					
					// If the "user" object is missing, the whole call fails with the parser's
					// message.
					parser.GetAndPushObject("user", out IDictionary<string, object> dict);
					if (parser.hasErrors) {
						onError?.Invoke(request, parser.ComposeErrorMessage(), jsonResult, callbackData);
						return;
					}

					error = TryParseUserProfile(parser, out var user);
					if (error != null) {
						onError?.Invoke(request, error, jsonResult, callbackData);
						return;
					}
					
					onSuccess?.Invoke(user);
				}, onError: onError);
		}
		
		/// <summary>
		/// Reads id and email, steps into "profile" for the name and address fields, pops back out
		/// and reads isElevated at the user level. When parsing succeeds for an elevated user on
		/// the desktop layout, it also starts GetUsersList, so calling this method can send a
		/// request.
		/// </summary>
		public static string TryParseUserProfile(JsonDictParser parser, out UserProfile user)
		{
			user = default;
			
			parser.GetValue("id", out user.id)
				.GetValue("email", out user.email)
				.GetAndPushObject("profile", out IDictionary<string, object> userProfile)
					.GetValue("id", out user.profileId)
					.GetValue("firstName", out user.firstName)
					.GetValue("lastName", out user.lastName)
					.GetValue("address", out user.address)
					.GetValue("city", out user.city)
					.GetValue("province", out user.province)
					.GetValue("postalCode", out user.postalCode)
				.PopObject()
				.GetValue("isElevated", out user.isElevated);

			if (parser.hasErrors) {
				return parser.ComposeErrorMessage();
			}
			else {
				// The list request uses GlobalWebData.user's token, not anything parsed here, and
				// its result arrives through EventBridge.Server.onSetUsersList. This method
				// returns null without waiting for it; on failure the spinner is hidden and the
				// error logged.
				if (user.isElevated && Main.layout == Layout.Desktop) {
					QuamelioLog.Log($"User has elevated permissions");
					GetUsersList(GlobalWebData.user, (List<UserProfile> userList) => {
						EventBridge.Server.onSetUsersList?.Invoke(userList);
					}, (request, error, jsonResult, callbackData) => {
						EventBridge.Menu.onShowSpinner(false);
						QuamelioLog.LogError(error);
					});
				}
			}
			
			return null;
		}

		/// <summary>
		/// Parses one item of /api/users/all. It reads the same fields as TryParseUserProfile
		/// except isElevated, with no pop after the profile fields and no follow-up request.
		/// </summary>
		public static string TryParseUsersProfiles(JsonDictParser parser, out UserProfile user) {
			user = default;

			parser.GetValue("id", out user.id)
				.GetValue("email", out user.email)
				.GetAndPushObject("profile", out IDictionary<string, object> userProfile)
				.GetValue("id", out user.profileId)
				.GetValue("firstName", out user.firstName)
				.GetValue("lastName", out user.lastName)
				.GetValue("address", out user.address)
				.GetValue("city", out user.city)
				.GetValue("province", out user.province)
				.GetValue("postalCode", out user.postalCode);

			return parser.hasErrors ? parser.ComposeErrorMessage() : null;
		}
		
		
		/// <summary>
		/// Lists the user profiles from /api/users/all using the given user's token;
		/// TryParseUserProfile calls it for elevated desktop users.
		/// </summary>
		public static CoroutineHandle GetUsersList(User user, 
		Action<List<UserProfile>> onSuccess, OnJsonRequestError onError)
		{
			var authentication = GetAuthorizationHeader(user.apiToken);
			IDictionary<string, string> header = new Dictionary<string, string>() {
				{ authentication.Key, authentication.Value },
			};

			return RequestJson(Verb.Get, Host + "/api/users/all", header: header,
				onSuccess: delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
					var error = ValidateJsonResponse(ref jsonResult, out var parser);
					if (error != null) {
						onError?.Invoke(request, error, jsonResult, callbackData);
						return;
					}

					error = TryParseUsersList(parser, out var usersResult);
					if (error != null) {
						onError?.Invoke(request, error, jsonResult, callbackData);
						return;
					}

					onSuccess?.Invoke(usersResult);
				}, onError: onError);
		}
		
		/// <summary>
		/// Fails only when the "users" list itself is missing. Each element is parsed with the same
		/// parser, re-pointed by Reset. Entries that fail are logged together and dropped, and null
		/// is still returned. For example, three entries with one missing email give a list of two.
		/// </summary>
		public static string TryParseUsersList(JsonDictParser parser, out List<UserProfile> usersList)
		{
			usersList = default;

			parser.GetList("users", out IList<object> users);
			if (parser.hasErrors) {
				return parser.ComposeErrorMessage();
			}

			usersList = new List<UserProfile>();

			var errors = new List<string>();
			// Each element must be a JSON object; the foreach cast throws InvalidCastException on
			// any other element type.
			foreach (IDictionary<string, object> dict in users) {
				var error = TryParseUsersProfiles(parser.Reset(dict), out var user);
				if (error != null) {
					errors.Add(error);
				}
				else {
					usersList.Add(user);
				}
			}
			
			if (errors.Count > 0) {
				QuamelioLog.LogError("Errors parsing user list: " + string.Join("\n", errors));
			}
			
			return null;
		}

		/// <summary>
		/// Returns notifications from /api/notifications/all, or for guests two fixed local entries
		/// passed through the same handler.
		/// </summary>
		public static CoroutineHandle GetNotificationsAll(User user, bool isGuest, Action<List<Notification>> onSuccess, OnJsonRequestError onError) {
			OnJsonRequestSuccess handleResponse = delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
				var error = ValidateJsonResponse(ref jsonResult, out var parser);
				if (error != null) {
					onError?.Invoke(request, error, jsonResult, callbackData);
					return;
				}

				error = TryParseNotificationsAll(parser, out var notificationsResult);
				if (error != null) {
					onError?.Invoke(request, error, jsonResult, callbackData);
					return;
				}

				onSuccess?.Invoke(notificationsResult);
			};
			
			if (isGuest) {
				IList<object> notifications = new List<object>();
				IDictionary<string, object> n1 = new Dictionary<string, object>() {
					{ "heading", "Guest account logged in."},
					{ "body", "Log in with normal account to receive notifications."},
				};
				IDictionary<string, object> n2 = new Dictionary<string, object>() {
					{ "heading", "No new notifications."},
					{ "body", "Guest notifications working properly."},
				};
				notifications.Add(n1);
				notifications.Add(n2);
				
				// The guest entries are logged one by one, then wrapped with status OK and parsed
				// synchronously like a server reply.
				foreach (var v in notifications) {
					QuamelioLog.Log($"{v}");
				}
				
				IDictionary<string, object> dict = new Dictionary<string, object>() {
					{ "status", ResponseCode.OK },
					{ "notifications", notifications },
				};
				handleResponse(null, new JsonResult(dict), null);
				return new CoroutineHandle();
			}
			
			var authentication = GetAuthorizationHeader(user.apiToken);
			IDictionary<string, string> header = new Dictionary<string, string>() {
				{ authentication.Key, authentication.Value },
			};
			
			return RequestJson(Verb.Get, Host + "/api/notifications/all", header: header, 
				onSuccess: handleResponse, onError: onError);
		}
		
		/// <summary>
		/// Both heading and body are required; if either is missing, TryParseNotificationsAll drops
		/// the entry.
		/// </summary>
		public static string TryParseNotification(JsonDictParser parser, out Notification notification) {
			notification = default;

			parser.GetValue("heading", out notification.heading)
				.GetValue("body", out notification.body);
			
			return parser.hasErrors ? parser.ComposeErrorMessage() : null;
		}
		
		/// <summary>
		/// Follows the same pattern as TryParseUsersList: only a missing "notifications" list is an
		/// error, and bad entries are logged and skipped.
		/// </summary>
		public static string TryParseNotificationsAll(JsonDictParser parser, out List<Notification> notificationsList)
		{
			notificationsList = default;

			parser.GetList("notifications", out IList<object> notifications);
			if (parser.hasErrors) {
				return parser.ComposeErrorMessage();
			}

			notificationsList = new List<Notification>();

			var errors = new List<string>();
			foreach (IDictionary<string, object> dict in notifications) {
				var error = TryParseNotification(parser.Reset(dict), out var notification);
				if (error != null) {
					errors.Add(error);
				}
				else {
					notificationsList.Add(notification);
				}
			}
			
			if (errors.Count > 0) {
				QuamelioLog.LogError("Errors parsing user list: " + string.Join("\n", errors));
			}
			
			return null;
		}
		

		/// <summary>
		/// Passes a null id, so CreateOrUpdateQuote takes the create branch.
		/// </summary>
		public static CoroutineHandle CreateQuote(User user, 
			string saveName, string saveData, string quoteData, bool completed,
			Texture2D coverPhoto, Texture2D frontPhoto, Texture2D backPhoto,
			Texture2D flatBackPhoto, Texture2D flatLeftPhoto, Texture2D flatRightPhoto,
			Texture2D flatCeilingPhoto, Texture2D flatFloorPhoto, Action onSuccess, OnJsonRequestError onError) {
			return CreateOrUpdateQuote(user, null, saveName,
				saveData, quoteData, completed,
				coverPhoto, frontPhoto, backPhoto,
				flatBackPhoto, flatLeftPhoto, flatRightPhoto,
				flatCeilingPhoto, flatFloorPhoto, onSuccess, onError);
		}
		
		/// <summary>
		/// An id that is null, empty or whitespace creates a new quote instead, because
		/// CreateOrUpdateQuote chooses the branch with IsNullOrWhiteSpace.
		/// </summary>
		public static CoroutineHandle UpdateQuote(User user, string quoteId,
			string saveName, string saveData, string quoteData, bool completed,
			Texture2D coverPhoto, Texture2D frontPhoto, Texture2D backPhoto,
			Texture2D flatBackPhoto, Texture2D flatLeftPhoto, Texture2D flatRightPhoto,
			Texture2D flatCeilingPhoto, Texture2D flatFloorPhoto, Action onSuccess, OnJsonRequestError onError) {
			return CreateOrUpdateQuote(user, quoteId, saveName,
				saveData, quoteData, completed,
				coverPhoto, frontPhoto, backPhoto,
				flatBackPhoto, flatLeftPhoto, flatRightPhoto,
				flatCeilingPhoto, flatFloorPhoto, onSuccess, onError);
		}
		
		private static CoroutineHandle CreateOrUpdateQuote(User user, string quoteId,
			string saveName, string saveData, string quoteData, bool completed,
			Texture2D coverPhoto, Texture2D frontPhoto, Texture2D backPhoto,
			Texture2D flatBackPhoto, Texture2D flatLeftPhoto, Texture2D flatRightPhoto,
			Texture2D flatCeilingPhoto, Texture2D flatFloorPhoto, Action onSuccess, OnJsonRequestError onError) {

			// Checks the global guest flag, not user.userType. The error is reported synchronously
			// with a null request and a default JsonResult.
			if (GlobalWebData.isGuest) {
				onError?.Invoke(null, "Guests can't create quotes.", default, null);
				return default;
			}
			
			var authentication = GetAuthorizationHeader(user.apiToken);
			IDictionary<string, string> header = new Dictionary<string, string>() {
				{ authentication.Key, authentication.Value },
			};
			
			// Both branches send the name and the completed flag as form fields.
			IDictionary<string, string> postData = new Dictionary<string, string> {
				{ "name", saveName },
				{ "completed", completed ? "true": "false" },
			};
			
			var url = "/api/files/create";
			var verb = Verb.Post;
			List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
			
			// create if quoteId is null/empty/whitespace, update otherwise
			if (!string.IsNullOrWhiteSpace(quoteId)) {
				// The update branch sends only name and completed, with the still-empty formData
				// list. Save data, quote data and photos go only with a create, and so does
				// suppress_email.
				url = "/api/files/{quote_id}/update".Replace("{quote_id}", quoteId);
				return RequestJson(Verb.Post, Host + url, header: header, postData: postData, formData: formData,
					onSuccess: delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
						var error = ValidateJsonResponse(ref jsonResult, out var parser);
						if (error != null) {
							onError?.Invoke(request, error, jsonResult, callbackData);
							return;
						}

						onSuccess?.Invoke();
					}, onError: onError);
			}
			
			// Editor and development builds add suppress_email=1, which only a new quote receives.
			if (Application.isEditor || Debug.isDebugBuild) {
				postData.Add("suppress_email", "1");
			}

			// Save data and quote data go as JSON text parts, the cover as PNG and the seven views
			// as JPG. Each texture must be non-null and readable, because EncodeToPNG and
			// EncodeToJPG need CPU-side pixel data.
			formData.Add(new MultipartFormDataSection("data", saveData, "application/json"));
			formData.Add(new MultipartFormDataSection("quoteData", quoteData, "application/json"));
			formData.Add(new MultipartFormFileSection("image", coverPhoto.EncodeToPNG(), "screenshot.png", "image/png"));
			formData.Add(new MultipartFormFileSection("frontViewImage", frontPhoto.EncodeToJPG(), "front_view.jpg", "image/jpg"));
			formData.Add(new MultipartFormFileSection("backViewImage", backPhoto.EncodeToJPG(), "back_view.jpg", "image/jpg"));
			formData.Add(new MultipartFormFileSection("flatBackImage", flatBackPhoto.EncodeToJPG(), "flat_back.jpg", "image/jpg"));
			formData.Add(new MultipartFormFileSection("flatLeftImage", flatLeftPhoto.EncodeToJPG(), "flat_left.jpg", "image/jpg"));
			formData.Add(new MultipartFormFileSection("flatRightImage", flatRightPhoto.EncodeToJPG(), "flat_right.jpg", "image/jpg"));
			formData.Add(new MultipartFormFileSection("flatCeilingImage", flatCeilingPhoto.EncodeToJPG(), "flat_ceiling.jpg", "image/jpg"));
			formData.Add(new MultipartFormFileSection("flatFloorImage", flatFloorPhoto.EncodeToJPG(), "flat_floor.jpg", "image/jpg"));

			return RequestJson(verb, Host + url, header: header, postData: postData, formData: formData,
				onSuccess: delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
					var error = ValidateJsonResponse(ref jsonResult, out var parser);
					if (error != null) {
						onError?.Invoke(request, error, jsonResult, callbackData);
						return;
					}

					onSuccess?.Invoke();
				}, onError: onError);
		}
		
		/// <summary>
		/// Builds a UserQuote from one item of the "files" list. The pdf and image fields are
		/// optional: if missing, they are logged as warnings and ClearErrors discards them. Only
		/// id, name, data and completed can fail the entry.
		/// </summary>
		private static string TryParseQuoteResponse(JsonDictParser parser, out UserQuote userQuote) {
			userQuote = default;
			
			parser.GetValue("pdf", out userQuote.pdfEndpoint);
			if (parser.hasErrors) {
				QuamelioLog.LogWarning(parser.ComposeErrorMessage());
			}
			parser.GetValue("image", out userQuote.coverImageEndpoint);
			if (parser.hasErrors) {
				QuamelioLog.LogWarning(parser.ComposeErrorMessage());
			}
			parser
				.ClearErrors()
				.GetValue("id", out userQuote.id)
				.GetValue("name", out userQuote.name)
				.GetValue("data", out string serial)
				.GetValue("completed", out userQuote.completed);

			if (parser.hasErrors) {
				return parser.ComposeErrorMessage();
			}
			
			// The data field arrives as a JSON string and is deserialized with MiniJSON into a
			// dictionary.
			userQuote.data = (IDictionary<string, object>)Json.Deserialize(serial);
			
			return null;
		}

		/// <summary>
		/// Downloads a texture from Host plus a relative path. Nothing happens until the caller
		/// runs the enumerator, for example with StartCoroutine. The using declaration disposes the
		/// request when the iterator ends, including at yield break.
		/// </summary>
		public static IEnumerator GetCoverPhoto(string url, Action<Texture2D> onSuccess, Action onError) {
			using UnityWebRequest www = UnityWebRequestTexture.GetTexture(Host + url);
			yield return www.SendWebRequest();
			
			// Any result other than Success hides the spinner and calls onError without details;
			// the error text goes only to the log.
			if (www.result != UnityWebRequest.Result.Success) {
				QuamelioLog.Log(www.error ?? "");
				EventBridge.Menu.onShowSpinner?.Invoke(false);
				onError?.Invoke();
				yield break;
			}

			var tex = ((DownloadHandlerTexture)www.downloadHandler).texture;
			onSuccess?.Invoke(tex);
		}
		
		/// <summary>
		/// Lists saved quotes either for this user (/api/files/user/{id}) or across all files
		/// (/api/files/all). Guests get an empty list synchronously and a default handle.
		/// </summary>
		public static CoroutineHandle GetAllQuotes(User user, bool getByUserId, Action<List<UserQuote>> onSuccess, OnJsonRequestError onError) {
			if (user.userType == UserType.Guest) {
				onSuccess?.Invoke(new List<UserQuote>());
				return default;
			}
			
			var url = getByUserId ? "/api/files/user/{id}" : "/api/files/all";
			
			var authentication = GetAuthorizationHeader(user.apiToken);
			IDictionary<string, string> header = new Dictionary<string, string>() {
				{ authentication.Key, authentication.Value },
			};
			// Both branches parse the same way: a missing "files" list fails the call, and entries
			// that TryParseQuoteResponse rejects are logged and skipped. So onSuccess may receive
			// fewer quotes than the reply held.
			if (!getByUserId) {
				return RequestJson(Verb.Get, Host + url, header: header, 
					onSuccess: delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
						var error = ValidateJsonResponse(ref jsonResult, out var parser);
						if (error != null) {
							onError?.Invoke(request, error, jsonResult, callbackData);
							return;
						}

						parser.GetList("files", out IList<object> quotesList);
						if (parser.hasErrors) {
							onError?.Invoke(request, parser.ComposeErrorMessage(), jsonResult, callbackData);
							return;
						}

						List<UserQuote> quotes = new List<UserQuote>();
						var errors = new List<string>();
						foreach (IDictionary<string, object> dict in quotesList) {
							// Points the shared parser at the current entry before parsing it.
							parser.Reset(dict);
							
							error = TryParseQuoteResponse(parser, out var quote);
							if (error != null) {
								errors.Add(error);
							}
							else {
								quotes.Add(quote);
							}
						}
						
						if (errors.Count > 0) {
							QuamelioLog.LogError("Issues while parsing quotes:\n" + string.Join("\n", errors));
						}

						onSuccess?.Invoke(quotes);
					}, onError: onError);
			}
			else {
				// For example, user.id 7 requests /api/files/user/7.
				return RequestJson(Verb.Get, Host + url.Replace("{id}", user.id.ToString()), header: header, 
					onSuccess: delegate(UnityWebRequest request, JsonResult jsonResult, object callbackData) {
						var error = ValidateJsonResponse(ref jsonResult, out var parser);
						if (error != null) {
							onError?.Invoke(request, error, jsonResult, callbackData);
							return;
						}

						parser.GetList("files", out IList<object> quotesList);
						if (parser.hasErrors) {
							onError?.Invoke(request, parser.ComposeErrorMessage(), jsonResult, callbackData);
							return;
						}

						List<UserQuote> quotes = new List<UserQuote>();
						var errors = new List<string>();
						foreach (IDictionary<string, object> dict in quotesList) {
							parser.Reset(dict);
							
							error = TryParseQuoteResponse(parser, out var quote);
							if (error != null) {
								errors.Add(error);
							}
							else {
								quotes.Add(quote);
							}
						}
						
						if (errors.Count > 0) {
							QuamelioLog.LogError("Issues while parsing quotes:\n" + string.Join("\n", errors));
						}

						onSuccess?.Invoke(quotes);
					}, onError: onError);
			}
		}
		
		/// <summary>
		/// Deletes the file with the given id through a POST. fileId must be non-null, since
		/// ToString is called on it.
		/// </summary>
		public static CoroutineHandle DeleteFile(User user, string fileId, 
		Action onSuccess, OnJsonRequestError onError) {
			var authentication = GetAuthorizationHeader(user.apiToken);
			IDictionary<string, string> header = new Dictionary<string, string>() {
				{ authentication.Key, authentication.Value },
			};
			
			return RequestJson(Verb.Post, Host + "/api/files/{id}/delete".Replace("{id}", fileId.ToString()), header: header, onSuccess: 
				delegate(UnityWebRequest request, JsonResult jsonResult, object context) {
					var error = ValidateJsonResponse(ref jsonResult, out var parser);
					if (error != null) {
						onError?.Invoke(request, error, jsonResult, context);
						return;
					}

					onSuccess?.Invoke();
				}, onError: onError
			);
		}

		
		/// <summary>
		/// For example, token "abc" yields ("Authorization", "Bearer abc").
		/// </summary>
		private static KeyValuePair<string, string> GetAuthorizationHeader(string apiToken) {
			return new KeyValuePair<string, string>("Authorization", "Bearer " + apiToken);
		}
		
		
		
		/// <summary>
		/// Is the first step of every success handler in this class. The parser is created before
		/// any check, so the out value is always assigned. Returns null only when the reply is a
		/// JSON object with no "error" string, no "errors" map and a status equal to
		/// ResponseCode.OK; otherwise it returns a message. An "error" field is checked first, then
		/// a non-empty errors map, then the status.
		/// </summary>
		static string ValidateJsonResponse(ref JsonResult jsonResult, out JsonDictParser parser)
		{
			parser = new JsonDictParser(jsonResult.dict);
			
			if (!jsonResult.isDict) {
				return "Expected JSON object";
			}
			
			if (jsonResult.dict.TryGetJsonValue("error", out string error)) {
				return error;
			}
			
			string errorMsg = null;
			// When an errors map is found, jsonResult is replaced through ref with one that
			// carries the map, so callers pass the map on to onError. Each entry's messages are
			// joined by newlines, and debug builds put the key first. An entry with key email and
			// errors ["taken"] gives "email\ntaken" in a debug build and "taken" otherwise.
			if (TryParseJsonErrorMap(jsonResult.dict, out var errorMap, "errors")) {
				jsonResult = new JsonResult(jsonResult.dict, errorMap);
				
				var finalMsg = "";
				foreach (var errorEntry in errorMap) {
					if (Debug.isDebugBuild) {
						finalMsg = finalMsg + errorEntry.key + "\n";
					}
					
					finalMsg +=  string.Join("\n", errorEntry.errors);
				}

				if (!string.IsNullOrEmpty(finalMsg)) {
					return finalMsg;
				}
				// A map that yields no text leaves this generic message. It is returned after the
				// status check, even when the status is OK.
				errorMsg = "Encountered a server response error.";
			}

			// The reply must contain status as an int; if it is missing, the parser's message is
			// returned.
			parser.GetValue("status", out int status);
			if (parser.hasErrors) {
				return parser.ComposeErrorMessage();
			}

			// If status is 500 and ResponseCode.OK differs, this returns "JSON status code 500".
			if (status != ResponseCode.OK) {
				return "JSON status code " + status;
			}
			
			return errorMsg;
		}
	}
}
