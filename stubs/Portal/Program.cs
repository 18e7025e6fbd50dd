// Replacement of the Velvavan web portal (portal.example), not the real server: a small ASP.NET Core minimal API, state in memory.
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Features;

namespace Velvavan.Portal
{
	/// <summary>The portal replacement running in this process (for the example program and the tests).</summary>
	public sealed class PortalServer : IDisposable
	{
		readonly WebApplication m_App;

		/// <summary>The bound address, e.g. http://127.0.0.1:43121 (map portal.example to it).</summary>
		public string Origin { get; }

		/// <summary>The in-memory state: accounts, tokens, notifications, files with their images, password-reset requests.</summary>
		public PortalStore Store { get; }

		PortalServer(WebApplication app, PortalStore store, string origin) { m_App = app; Store = store; Origin = origin; }

		/// <summary>Starts on the given URL (port 0: a free port) with the seed.json state, or the given store.</summary>
		public static PortalServer Start(string url = "http://127.0.0.1:0", PortalStore store = null)
		{
			store ??= PortalStore.FromSeed();
			var app = PortalApp.Build(url, store, log: null);
			app.Start();
			return new PortalServer(app, store, PortalApp.BoundOrigin(app));
		}

		public void Dispose()
		{
			m_App.StopAsync().GetAwaiter().GetResult();
			m_App.DisposeAsync().AsTask().GetAwaiter().GetResult();
		}
	}

	/// <summary>The app-building code shared by the standalone program and PortalServer.</summary>
	public static class PortalApp
	{
		public static string BoundOrigin(WebApplication app) =>
			app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');

		/// <summary>Builds the app bound to url; log (if given) receives one line a request.</summary>
		public static WebApplication Build(string url, PortalStore store, TextWriter log)
		{
			var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.WebHost.UseKestrelCore().UseUrls(url).ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 512L << 20);
			builder.Services.AddRoutingCore();
			builder.Services.Configure<FormOptions>(f => { f.ValueLengthLimit = 64 << 20; f.MultipartBodyLengthLimit = 512L << 20; });
			var app = builder.Build();
			if (log != null) {
				app.Use(async (ctx, next) => {
					await next();
					lock (log) log.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
				});
			}
			Map(app, store);
			return app;
		}

		static IResult Json(object body, int status = 200) => Results.Json(body, statusCode: status);
		static IResult Errors(PortalErrors errors) => Json(new { errors });
		static IResult Error(string message, int status = 200) => Json(new { error = message }, status);
		static readonly IResult s_Unauthenticated = Error("Unauthenticated.", 401);

		public static string ImagePath(PortalFile f) => $"/files/{f.Id}/image";
		public static string PdfPath(PortalFile f) => $"/files/{f.Id}/pdf";

		static object UserJson(PortalAccount a) => new {
			id = a.Id, email = a.Email, isElevated = a.IsElevated,
			profile = new {
				id = a.Profile.Id, firstName = a.Profile.FirstName, lastName = a.Profile.LastName, address = a.Profile.Address,
				city = a.Profile.City, province = a.Profile.Province, postalCode = a.Profile.PostalCode,
			},
		};

		static object FileJson(PortalFile f) => new {
			id = f.Id, user_id = f.UserId, name = f.Name, data = f.Data, completed = f.Completed ? 1 : 0,
			pdf = PdfPath(f), image = ImagePath(f),
		};

		/// <summary>The account of the "Authorization: Bearer TOKEN" header; null when missing, unknown or expired.</summary>
		static PortalAccount Auth(HttpContext ctx, PortalStore store)
		{
			var header = ctx.Request.Headers.Authorization.ToString();
			return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.Authenticate(header[7..]) : null;
		}

		/// <summary>Form fields (multipart or urlencoded) and uploaded files; a file part that is no image field counts as a text field.</summary>
		static async Task<(Dictionary<string, string> form, Dictionary<string, PortalImage> files)> ReadForm(HttpRequest req)
		{
			var form = new Dictionary<string, string>();
			var files = new Dictionary<string, PortalImage>();
			if (!req.HasFormContentType) return (form, files);
			var f = await req.ReadFormAsync();
			foreach (var kv in f) form[kv.Key] = kv.Value.ToString();
			foreach (var file in f.Files) {
				using var ms = new MemoryStream();
				await file.CopyToAsync(ms);
				if (PortalStore.ImageFields.Contains(file.Name))
					files[file.Name] = new PortalImage { FileName = file.FileName, ContentType = file.ContentType ?? "application/octet-stream", Bytes = ms.ToArray() };
				else form.TryAdd(file.Name, Encoding.UTF8.GetString(ms.ToArray()));
			}
			return (form, files);
		}

		static void Map(WebApplication app, PortalStore store)
		{
			// Reachability probe (GlobalWebData.LatentInit asks the host root).
			app.MapGet("/", () => Json(new { status = 200, name = "Velvavan portal replacement" }));

			app.MapPost("/api/users/create", async (HttpRequest req) => {
				var (form, _) = await ReadForm(req);
				var errors = store.CreateAccount(form, out var account);
				return errors.Count > 0 ? Errors(errors) : Json(new { status = 200, message = "Account created.", id = account.Id });
			});

			app.MapPost("/api/users/login", async (HttpRequest req) => {
				var (form, _) = await ReadForm(req);
				var errors = new PortalErrors();
				if (!form.TryGetValue("email", out var email) || string.IsNullOrWhiteSpace(email)) errors.Add("email", "The email field is required.");
				if (!form.TryGetValue("password", out var password) || string.IsNullOrEmpty(password)) errors.Add("password", "The password field is required.");
				if (errors.Count > 0) return Errors(errors);
				var token = store.LogIn(email, password);
				if (token == null) return Error("These credentials do not match our records.");
				return Json(new {
					status = 200, id = token.UserId, valid = 1,
					token = new { token = token.Token, expires_at = token.ExpiresAt.ToString("yyyy-MM-dd HH:mm:ss") },
				});
			});

			app.MapGet("/api/users/get", (HttpContext ctx) =>
				Auth(ctx, store) is { } me ? Json(new { status = 200, user = UserJson(me) }) : s_Unauthenticated);

			app.MapPost("/api/users/{id:int}/update", async (HttpContext ctx, int id) => {
				if (Auth(ctx, store) is not { } me) return s_Unauthenticated;
				var target = store.FindAccount(id);
				if (target == null) return Error("User not found.", 404);
				if (target.Id != me.Id && !me.IsElevated) return Error("You may only update your own account.", 403);
				var (form, _) = await ReadForm(ctx.Request);
				var errors = store.UpdateAccount(target, form);
				return errors.Count > 0 ? Errors(errors) : Json(new { status = 200, user = UserJson(target) });
			});

			app.MapPost("/api/users/forget-password", async (HttpRequest req) => {
				var (form, _) = await ReadForm(req);
				if (!form.TryGetValue("email", out var email) || string.IsNullOrWhiteSpace(email))
					return Errors(new PortalErrors { { "email", "The email field is required." } });
				if (!store.RequestPasswordReset(email)) return Error("We can't find a user with that email address.");
				return Json(new { status = 200, message = "Password reset request recorded." });
			});

			app.MapGet("/api/users/all", (HttpContext ctx) => {
				if (Auth(ctx, store) is not { } me) return s_Unauthenticated;
				if (!me.IsElevated) return Error("This action is unauthorized.", 403);
				return Json(new { status = 200, users = store.Accounts.Select(UserJson).ToArray() });
			});

			app.MapGet("/api/notifications/all", (HttpContext ctx) => {
				if (Auth(ctx, store) is null) return s_Unauthenticated;
				return Json(new { status = 200, notifications = store.Notifications.Select(n => new { id = n.Id, heading = n.Heading, body = n.Body }).ToArray() });
			});

			app.MapPost("/api/files/create", async (HttpContext ctx) => {
				if (Auth(ctx, store) is not { } me) return s_Unauthenticated;
				var (form, files) = await ReadForm(ctx.Request);
				var errors = store.CreateFile(me, form, files, out var file);
				return errors.Count > 0 ? Errors(errors) : Json(new { status = 200, message = "File created.", file = FileJson(file) });
			});

			app.MapPost("/api/files/{id:int}/update", async (HttpContext ctx, int id) => {
				if (Auth(ctx, store) is not { } me) return s_Unauthenticated;
				var file = store.FindFile(id);
				if (file == null) return Error("File not found.", 404);
				if (!PortalStore.CanSee(me, file)) return Error("This action is unauthorized.", 403);
				var (form, _) = await ReadForm(ctx.Request);
				var errors = store.UpdateFile(file, form);
				return errors.Count > 0 ? Errors(errors) : Json(new { status = 200, message = "File updated.", file = FileJson(file) });
			});

			app.MapGet("/api/files/all", (HttpContext ctx) =>
				Auth(ctx, store) is { } me ? Json(new { status = 200, files = store.FilesVisibleTo(me).Select(FileJson).ToArray() }) : s_Unauthenticated);

			app.MapGet("/api/files/user/{id:int}", (HttpContext ctx, int id) => {
				if (Auth(ctx, store) is not { } me) return s_Unauthenticated;
				if (id != me.Id && !me.IsElevated) return Error("This action is unauthorized.", 403);
				if (store.FindAccount(id) == null) return Error("User not found.", 404);
				return Json(new { status = 200, files = store.FilesOf(id).Select(FileJson).ToArray() });
			});

			app.MapPost("/api/files/{id:int}/delete", (HttpContext ctx, int id) => {
				if (Auth(ctx, store) is not { } me) return s_Unauthenticated;
				var file = store.FindFile(id);
				if (file == null) return Error("File not found.", 404);
				if (!PortalStore.CanSee(me, file)) return Error("This action is unauthorized.", 403);
				store.DeleteFile(id);
				return Json(new { status = 200, message = "File deleted." });
			});

			// The listing's "image" and "pdf" paths. No token: the app fetches the cover as a texture and opens the PDF in a browser.
			app.MapGet("/files/{id:int}/image", (int id) => ServeImage(store.FindFile(id), "image"));
			app.MapGet("/files/{id:int}/images/{field}", (int id, string field) => ServeImage(store.FindFile(id), field));
			app.MapGet("/files/{id:int}/pdf", (HttpContext ctx, int id) => {
				var file = store.FindFile(id);
				if (file == null) return Error("File not found.", 404);
				ctx.Response.Headers.ContentDisposition = $"inline; filename=\"quote-{file.Id}.pdf\"";
				return Results.Bytes(PortalPdf.Render(PortalPdf.QuoteLines(file, store.FindAccount(file.UserId))), "application/pdf");
			});
		}

		static IResult ServeImage(PortalFile file, string field) =>
			file != null && file.Images.TryGetValue(field, out var img) ? Results.Bytes(img.Bytes, img.ContentType) : Error("Image not found.", 404);
	}

	static class Program
	{
		/// <summary>dotnet run --project stubs/Portal -- --urls http://127.0.0.1:5080 [--seed path/to/seed.json]</summary>
		static int Main(string[] args)
		{
			string url = Environment.GetEnvironmentVariable("ASPNETCORE_URLS") ?? "http://127.0.0.1:5080", seed = null;
			for (int i = 0; i < args.Length; i++) {
				string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
				if (args[i] == "--urls") url = Next();
				else if (args[i].StartsWith("--urls=")) url = args[i]["--urls=".Length..];
				else if (args[i] == "--seed") seed = Next();
				else { Console.Error.WriteLine($"unknown argument: {args[i]}\nusage: Portal [--urls http://127.0.0.1:5080] [--seed seed.json]"); return 2; }
			}
			var store = PortalStore.FromSeed(seed);
			var app = PortalApp.Build(url.Split(';')[0], store, Console.Out);
			app.Start();
			Console.WriteLine($"Velvavan portal replacement (not the real server) listening on {PortalApp.BoundOrigin(app)}");
			foreach (var a in store.Accounts) Console.WriteLine($"  account {a.Id}: {a.Email} / {a.Password}{(a.IsElevated ? " (elevated)" : "")}");
			app.WaitForShutdown();
			return 0;
		}
	}
}
