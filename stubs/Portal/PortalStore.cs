// Replacement of the Velvavan web portal, not the real server: its in-memory state and the rules the endpoints apply.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Velvavan.Portal
{
	public sealed class PortalProfile
	{
		public int Id { get; set; }
		public string FirstName { get; set; } = "";
		public string LastName { get; set; } = "";
		public string Address { get; set; } = "";
		public string City { get; set; } = "";
		public string Province { get; set; } = "";
		public string PostalCode { get; set; } = "";
	}

	public sealed class PortalAccount
	{
		public int Id { get; set; }
		public string Email { get; set; } = "";
		public string Password { get; set; } = "";
		public bool IsElevated { get; set; }
		public PortalProfile Profile { get; set; } = new PortalProfile();
	}

	public sealed class PortalToken
	{
		public string Token { get; set; }
		public int UserId { get; set; }
		public DateTime ExpiresAt { get; set; }
	}

	public sealed class PortalNotification
	{
		public int Id { get; set; }
		public string Heading { get; set; } = "";
		public string Body { get; set; } = "";
	}

	public sealed class PortalImage
	{
		public string FileName { get; set; }
		public string ContentType { get; set; }
		public byte[] Bytes { get; set; }
	}

	public sealed class PortalFile
	{
		public int Id { get; set; }
		public int UserId { get; set; }
		public string Name { get; set; } = "";
		/// <summary>The "data" section as sent: the saved design's JSON text.</summary>
		public string Data { get; set; } = "";
		/// <summary>The "quoteData" section as sent: the quote's fields as JSON text.</summary>
		public string QuoteData { get; set; } = "";
		public bool Completed { get; set; }
		public bool SuppressEmail { get; set; }
		public DateTime CreatedAt { get; set; }
		public DateTime UpdatedAt { get; set; }
		/// <summary>The eight uploaded images by form field name (ImageFields).</summary>
		public Dictionary<string, PortalImage> Images { get; set; } = new Dictionary<string, PortalImage>();
	}

	public sealed class PasswordResetRequest
	{
		public string Email { get; set; }
		public int UserId { get; set; }
		public DateTime RequestedAt { get; set; }
	}

	/// <summary>Field name → messages, answered as {"errors":{field:[msg]}}. Empty means valid.</summary>
	public sealed class PortalErrors : Dictionary<string, List<string>>
	{
		public void Add(string field, string message)
		{
			if (!TryGetValue(field, out var list)) this[field] = list = new List<string>();
			list.Add(message);
		}
	}

	public sealed class PortalStore
	{
		/// <summary>The eight image sections of POST /api/files/create; "image" is the cover (PNG).</summary>
		public static readonly string[] ImageFields = {
			"image", "frontViewImage", "backViewImage", "flatBackImage",
			"flatLeftImage", "flatRightImage", "flatCeilingImage", "flatFloorImage",
		};

		public static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(30);
		public const int MinPasswordLength = 8;

		static readonly Regex s_Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		readonly object m_Lock = new object();
		readonly List<PortalAccount> m_Accounts = new List<PortalAccount>();
		readonly List<PortalNotification> m_Notifications = new List<PortalNotification>();
		readonly List<PortalFile> m_Files = new List<PortalFile>();
		readonly List<PasswordResetRequest> m_Resets = new List<PasswordResetRequest>();
		readonly Dictionary<string, PortalToken> m_Tokens = new Dictionary<string, PortalToken>();
		int m_NextUserId = 1, m_NextProfileId = 1, m_NextNotificationId = 1, m_NextFileId = 1;

		// Snapshots, for tests and the endpoints.
		public IReadOnlyList<PortalAccount> Accounts { get { lock (m_Lock) return m_Accounts.ToArray(); } }
		public IReadOnlyList<PortalNotification> Notifications { get { lock (m_Lock) return m_Notifications.ToArray(); } }
		public IReadOnlyList<PortalFile> Files { get { lock (m_Lock) return m_Files.ToArray(); } }
		public IReadOnlyList<PasswordResetRequest> PasswordResets { get { lock (m_Lock) return m_Resets.ToArray(); } }
		public IReadOnlyList<PortalToken> Tokens { get { lock (m_Lock) return m_Tokens.Values.ToArray(); } }

		/// <summary>A store holding what seed.json holds (the file beside the assembly, else the embedded copy), or the given file.</summary>
		public static PortalStore FromSeed(string seedPath = null)
		{
			string json = null;
			if (seedPath != null) json = File.ReadAllText(seedPath);
			else {
				foreach (var dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(PortalStore).Assembly.Location) }) {
					if (!string.IsNullOrEmpty(dir) && File.Exists(Path.Combine(dir, "seed.json"))) {
						json = File.ReadAllText(Path.Combine(dir, "seed.json"));
						break;
					}
				}
				if (json == null) {
					using var stream = typeof(PortalStore).Assembly.GetManifestResourceStream("Velvavan.Portal.seed.json");
					using var reader = new StreamReader(stream);
					json = reader.ReadToEnd();
				}
			}

			var store = new PortalStore();
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			static string S(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
			foreach (var a in doc.RootElement.GetProperty("accounts").EnumerateArray()) {
				var p = a.GetProperty("profile");
				store.AddAccount(S(a, "email"), S(a, "password"),
					a.TryGetProperty("isElevated", out var el) && el.ValueKind == JsonValueKind.True,
					new PortalProfile {
						FirstName = S(p, "firstName"), LastName = S(p, "lastName"), Address = S(p, "address"),
						City = S(p, "city"), Province = S(p, "province"), PostalCode = S(p, "postalCode"),
					});
			}
			foreach (var n in doc.RootElement.GetProperty("notifications").EnumerateArray())
				store.AddNotification(S(n, "heading"), S(n, "body"));
			return store;
		}

		public PortalAccount AddAccount(string email, string password, bool isElevated, PortalProfile profile)
		{
			lock (m_Lock) {
				profile ??= new PortalProfile();
				profile.Id = m_NextProfileId++;
				var account = new PortalAccount { Id = m_NextUserId++, Email = email.Trim(), Password = password, IsElevated = isElevated, Profile = profile };
				m_Accounts.Add(account);
				return account;
			}
		}

		public PortalNotification AddNotification(string heading, string body)
		{
			lock (m_Lock) {
				var n = new PortalNotification { Id = m_NextNotificationId++, Heading = heading, Body = body };
				m_Notifications.Add(n);
				return n;
			}
		}

		public PortalAccount FindAccount(int id) { lock (m_Lock) return m_Accounts.FirstOrDefault(a => a.Id == id); }

		public PortalAccount FindAccount(string email)
		{
			email = (email ?? "").Trim();
			lock (m_Lock) return m_Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		public PortalFile FindFile(int id) { lock (m_Lock) return m_Files.FirstOrDefault(f => f.Id == id); }

		// ---- users ----

		/// <summary>POST /api/users/create: a plain account, or the field errors.</summary>
		public PortalErrors CreateAccount(IReadOnlyDictionary<string, string> form, out PortalAccount account)
		{
			account = null;
			var errors = new PortalErrors();
			string F(string k) => form.TryGetValue(k, out var v) ? (v ?? "").Trim() : "";
			foreach (var field in new[] { "firstName", "lastName", "address", "city", "province", "postalCode" })
				if (F(field) == "") errors.Add(field, $"The {Label(field)} field is required.");
			lock (m_Lock) {
				CheckEmail(F("email"), null, errors);
				if (F("email") != "" && !string.Equals(F("confirmEmail"), F("email"), StringComparison.OrdinalIgnoreCase))
					errors.Add("confirmEmail", "The confirm email and email must match.");
				CheckPassword(form.TryGetValue("password", out var pw) ? pw : null, form.TryGetValue("confirmPassword", out var cpw) ? cpw : null, true, errors);
				var term = F("term").ToLowerInvariant();
				if (term != "true" && term != "1" && term != "yes" && term != "on") errors.Add("term", "The terms and conditions must be accepted.");
				if (errors.Count > 0) return errors;
				account = AddAccount(F("email"), pw, false, new PortalProfile {
					FirstName = F("firstName"), LastName = F("lastName"), Address = F("address"),
					City = F("city"), Province = F("province"), PostalCode = F("postalCode"),
				});
				return errors;
			}
		}

		/// <summary>POST /api/users/{id}/update: changes the fields sent (an absent field stays); password needs its confirmation.</summary>
		public PortalErrors UpdateAccount(PortalAccount account, IReadOnlyDictionary<string, string> form)
		{
			var errors = new PortalErrors();
			bool Has(string k, out string v) { v = form.TryGetValue(k, out var s) ? (s ?? "").Trim() : ""; return v != ""; }
			lock (m_Lock) {
				if (Has("email", out var email)) CheckEmail(email, account, errors);
				form.TryGetValue("password", out var pw);
				form.TryGetValue("confirmPassword", out var cpw);
				if (!string.IsNullOrEmpty(pw) || !string.IsNullOrEmpty(cpw)) CheckPassword(pw, cpw, true, errors);
				if (errors.Count > 0) return errors;

				if (email != "") account.Email = email;
				if (!string.IsNullOrEmpty(pw)) account.Password = pw;
				var p = account.Profile;
				if (Has("firstName", out var v)) p.FirstName = v;
				if (Has("lastName", out v)) p.LastName = v;
				if (Has("address", out v)) p.Address = v;
				if (Has("city", out v)) p.City = v;
				if (Has("province", out v)) p.Province = v;
				if (Has("postalCode", out v)) p.PostalCode = v;
				return errors;
			}
		}

		void CheckEmail(string email, PortalAccount self, PortalErrors errors)
		{
			if (email == "") errors.Add("email", "The email field is required.");
			else if (!s_Email.IsMatch(email)) errors.Add("email", "The email must be a valid email address.");
			else if (m_Accounts.Any(a => a != self && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
				errors.Add("email", "The email has already been taken.");
		}

		static void CheckPassword(string password, string confirm, bool required, PortalErrors errors)
		{
			if (string.IsNullOrEmpty(password)) {
				if (required) errors.Add("password", "The password field is required.");
				return;
			}
			if (password.Length < MinPasswordLength) errors.Add("password", $"The password must be at least {MinPasswordLength} characters.");
			if (password != confirm) errors.Add("confirmPassword", "The confirm password and password must match.");
		}

		/// <summary>POST /api/users/login: a fresh token, or null when the email or password is wrong.</summary>
		public PortalToken LogIn(string email, string password)
		{
			lock (m_Lock) {
				var account = FindAccount(email);
				if (account == null || account.Password != password) return null;
				var token = new PortalToken {
					Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(),
					UserId = account.Id,
					ExpiresAt = DateTime.UtcNow.Add(TokenLifetime),
				};
				m_Tokens[token.Token] = token;
				return token;
			}
		}

		/// <summary>The account a bearer token belongs to; null when unknown or expired.</summary>
		public PortalAccount Authenticate(string token)
		{
			if (string.IsNullOrWhiteSpace(token)) return null;
			lock (m_Lock) {
				if (!m_Tokens.TryGetValue(token.Trim(), out var t)) return null;
				if (t.ExpiresAt <= DateTime.UtcNow) { m_Tokens.Remove(t.Token); return null; }
				return FindAccount(t.UserId);
			}
		}

		/// <summary>POST /api/users/forget-password: records the request (no mail); false for an unknown email.</summary>
		public bool RequestPasswordReset(string email)
		{
			lock (m_Lock) {
				var account = FindAccount(email);
				if (account == null) return false;
				m_Resets.Add(new PasswordResetRequest { Email = account.Email, UserId = account.Id, RequestedAt = DateTime.UtcNow });
				return true;
			}
		}

		// ---- files ----

		/// <summary>POST /api/files/create: name, completed, data, quoteData and the eight images are required.</summary>
		public PortalErrors CreateFile(PortalAccount owner, IReadOnlyDictionary<string, string> form,
			IReadOnlyDictionary<string, PortalImage> images, out PortalFile file)
		{
			file = null;
			var errors = new PortalErrors();
			string F(string k) => form.TryGetValue(k, out var v) ? v ?? "" : "";
			if (F("name").Trim() == "") errors.Add("name", "The name field is required.");
			foreach (var field in new[] { "data", "quoteData" }) {
				if (F(field).Trim() == "") errors.Add(field, $"The {Label(field)} field is required.");
				else if (!IsJsonObject(F(field))) errors.Add(field, $"The {Label(field)} must be a valid JSON object.");
			}
			foreach (var field in ImageFields)
				if (!images.TryGetValue(field, out var img) || img?.Bytes == null || img.Bytes.Length == 0)
					errors.Add(field, $"The {Label(field)} field is required.");
			if (errors.Count > 0) return errors;

			lock (m_Lock) {
				var now = DateTime.UtcNow;
				file = new PortalFile {
					Id = m_NextFileId++, UserId = owner.Id, Name = F("name").Trim(), Data = F("data"), QuoteData = F("quoteData"),
					Completed = IsTrue(F("completed")), SuppressEmail = IsTrue(F("suppress_email")), CreatedAt = now, UpdatedAt = now,
					Images = ImageFields.ToDictionary(f => f, f => images[f]),
				};
				m_Files.Add(file);
				return errors;
			}
		}

		/// <summary>POST /api/files/{id}/update: renames and/or marks completed. A submitted (completed) file stays completed.</summary>
		public PortalErrors UpdateFile(PortalFile file, IReadOnlyDictionary<string, string> form)
		{
			var errors = new PortalErrors();
			if (form.TryGetValue("name", out var name) && name != null && name.Trim() == "" && name.Length > 0)
				errors.Add("name", "The name field is required.");
			foreach (var field in new[] { "data", "quoteData" })
				if (form.TryGetValue(field, out var v) && !string.IsNullOrWhiteSpace(v) && !IsJsonObject(v))
					errors.Add(field, $"The {Label(field)} must be a valid JSON object.");
			if (errors.Count > 0) return errors;
			lock (m_Lock) {
				if (!string.IsNullOrWhiteSpace(name)) file.Name = name.Trim();
				if (form.TryGetValue("completed", out var c) && IsTrue(c)) file.Completed = true;
				if (form.TryGetValue("data", out var d) && !string.IsNullOrWhiteSpace(d)) file.Data = d;
				if (form.TryGetValue("quoteData", out var q) && !string.IsNullOrWhiteSpace(q)) file.QuoteData = q;
				file.UpdatedAt = DateTime.UtcNow;
				return errors;
			}
		}

		public bool DeleteFile(int id) { lock (m_Lock) return m_Files.RemoveAll(f => f.Id == id) > 0; }

		/// <summary>Newest first.</summary>
		public IReadOnlyList<PortalFile> FilesOf(int userId) { lock (m_Lock) return m_Files.Where(f => f.UserId == userId).OrderByDescending(f => f.Id).ToArray(); }

		/// <summary>GET /api/files/all: every file for an elevated account, its own otherwise; newest first.</summary>
		public IReadOnlyList<PortalFile> FilesVisibleTo(PortalAccount account)
		{
			lock (m_Lock) return m_Files.Where(f => account.IsElevated || f.UserId == account.Id).OrderByDescending(f => f.Id).ToArray();
		}

		public static bool CanSee(PortalAccount account, PortalFile file) => account.IsElevated || file.UserId == account.Id;

		// ---- helpers ----

		static bool IsTrue(string s) => (s ?? "").Trim().ToLowerInvariant() is "true" or "1" or "yes" or "on";

		static bool IsJsonObject(string s)
		{
			try { using var doc = JsonDocument.Parse(s); return doc.RootElement.ValueKind == JsonValueKind.Object; }
			catch (JsonException) { return false; }
		}

		/// <summary>"postalCode" → "postal code", as in Laravel's messages.</summary>
		static string Label(string field) => Regex.Replace(field, "([a-z])([A-Z])", "$1 $2").ToLowerInvariant();
	}
}
