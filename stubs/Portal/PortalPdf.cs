// Replacement of the Velvavan web portal, not the real server: writes the quote PDF by hand (PDF 1.4, Helvetica text lines).
using System.Text;
using System.Text.Json;

namespace Velvavan.Portal
{
	public static class PortalPdf
	{
		const int LinesPerPage = 50, MaxChars = 92;

		/// <summary>The lines the quote PDF shows for a file: a heading, the file and client, then each quote field.</summary>
		public static List<string> QuoteLines(PortalFile file, PortalAccount owner)
		{
			var lines = new List<string> {
				"Velvavan - elevator cab quote",
				"",
				$"Design: {file.Name}",
				$"File number: {file.Id}",
				$"Status: {(file.Completed ? "Submitted for quote" : "Draft (not submitted)")}",
				$"Saved: {file.UpdatedAt:yyyy-MM-dd HH:mm} UTC",
			};
			if (owner != null) {
				var p = owner.Profile;
				lines.Add($"Client: {p.FirstName} {p.LastName} <{owner.Email}>");
				lines.Add($"Address: {p.Address}, {p.City}, {p.Province} {p.PostalCode}");
			}
			lines.Add("");
			lines.Add("Quote details");
			try {
				using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(file.QuoteData) ? "{}" : file.QuoteData);
				int before = lines.Count;
				Flatten(doc.RootElement, "", lines);
				if (lines.Count == before) lines.Add("(no quote fields)");
			}
			catch (JsonException) { lines.Add("(the quote data is not valid JSON)"); }
			return lines;
		}

		static void Flatten(JsonElement e, string prefix, List<string> lines)
		{
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					foreach (var p in e.EnumerateObject()) Flatten(p.Value, prefix == "" ? Humanize(p.Name) : prefix + " / " + Humanize(p.Name), lines);
					break;
				case JsonValueKind.Array:
					lines.Add($"{prefix}: {string.Join(", ", e.EnumerateArray().Select(Scalar))}");
					break;
				default:
					lines.Add($"{prefix}: {Scalar(e)}");
					break;
			}
		}

		static string Scalar(JsonElement e) => e.ValueKind switch {
			JsonValueKind.True => "Yes",
			JsonValueKind.False => "No",
			JsonValueKind.Null => "-",
			JsonValueKind.String => e.GetString() is { Length: > 0 } s ? s : "-",
			_ => e.GetRawText(),
		};

		/// <summary>"cabinetSize" → "Cabinet size".</summary>
		static string Humanize(string name)
		{
			var sb = new StringBuilder();
			foreach (var c in name) {
				if (c == '_') { sb.Append(' '); continue; }
				if (char.IsUpper(c) && sb.Length > 0) sb.Append(' ').Append(char.ToLowerInvariant(c));
				else sb.Append(sb.Length == 0 ? char.ToUpperInvariant(c) : c);
			}
			return sb.ToString();
		}

		/// <summary>A valid PDF 1.4: US Letter pages of Helvetica text, the first line bold as a title; long lines wrap.</summary>
		public static byte[] Render(IEnumerable<string> textLines)
		{
			var lines = new List<string>();
			foreach (var raw in textLines) {
				var line = raw ?? "";
				while (line.Length > MaxChars) {
					int cut = line.LastIndexOf(' ', MaxChars);
					if (cut < MaxChars / 2) cut = MaxChars; // no good space: hard cut (the indent alone never counts)
					lines.Add(line[..cut]);
					line = "    " + line[cut..].TrimStart();
				}
				lines.Add(line);
			}
			var pages = lines.Chunk(LinesPerPage).ToList();
			if (pages.Count == 0) pages.Add(new[] { "" });

			// Objects: 1 catalog, 2 page tree, 3 Helvetica, 4 Helvetica-Bold, then per page: page, content stream.
			var objects = new List<string> { null, null, null,
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>" };
			var kids = new List<string>();
			for (int i = 0; i < pages.Count; i++) {
				var content = new StringBuilder("BT\n14 TL\n50 750 Td\n");
				for (int j = 0; j < pages[i].Length; j++) {
					bool title = i == 0 && j == 0;
					content.Append(title ? "/F2 16 Tf\n" : j == 0 || (i == 0 && j == 1) ? "/F1 11 Tf\n" : "");
					content.Append('(').Append(Escape(pages[i][j])).Append(") Tj T*\n");
				}
				content.Append("ET\n");
				int pageNo = objects.Count, contentNo = pageNo + 1;
				kids.Add($"{pageNo} 0 R");
				objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents {contentNo} 0 R >>");
				objects.Add($"<< /Length {Latin1(content.ToString()).Length} >>\nstream\n{content}endstream");
			}
			objects[1] = "<< /Type /Catalog /Pages 2 0 R >>";
			objects[2] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {pages.Count} >>";

			using var ms = new MemoryStream();
			void W(string s) { var b = Latin1(s); ms.Write(b, 0, b.Length); }
			W("%PDF-1.4\n%\xE2\xE3\xCF\xD3\n");
			var offsets = new List<long> { 0 };
			for (int n = 1; n < objects.Count; n++) {
				offsets.Add(ms.Position);
				W($"{n} 0 obj\n{objects[n]}\nendobj\n");
			}
			long xref = ms.Position;
			var sb = new StringBuilder($"xref\n0 {objects.Count}\n0000000000 65535 f \n");
			for (int n = 1; n < objects.Count; n++) sb.Append($"{offsets[n]:D10} 00000 n \n");
			sb.Append($"trailer\n<< /Size {objects.Count} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
			W(sb.ToString());
			return ms.ToArray();
		}

		static byte[] Latin1(string s) => Encoding.Latin1.GetBytes(s);

		/// <summary>PDF string escaping; characters outside printable ASCII and Latin-1 become '?'.</summary>
		static string Escape(string s)
		{
			var sb = new StringBuilder(s.Length);
			foreach (var c in s) {
				if (c == '\\' || c == '(' || c == ')') sb.Append('\\').Append(c);
				else if ((c >= 0x20 && c <= 0x7E) || (c >= 0xA0 && c <= 0xFF)) sb.Append(c);
				else if (c == '\t') sb.Append("    ");
				else sb.Append('?');
			}
			return sb.ToString();
		}
	}
}
