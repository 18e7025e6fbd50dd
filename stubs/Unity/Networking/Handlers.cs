// Stand-in for Unity's UnityWebRequest handlers and multipart sections (UnityEngine.Networking). Not the real Unity: download
// handlers keep the received bytes (text decoded by the response charset, UTF-8 by default), DownloadHandlerTexture decodes them into
// a Texture2D (Texture2D.LoadImage) on the main thread, upload handlers hold the bytes to send, and the multipart sections are
// serialized as multipart/form-data by UnityWebRequest.Post.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] m_Data;
        private string m_ContentType;

        internal DownloadHandler() { }

        public byte[] data => m_Data;

        public string text
        {
            get
            {
                if (m_Data == null || m_Data.Length == 0) return "";
                var s = TextEncoding(m_ContentType).GetString(m_Data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public virtual void Dispose() { }

        internal void ReceiveData(byte[] bytes, string contentType) { m_Data = bytes; m_ContentType = contentType; }

        // Called once the transfer succeeded; returns an error text when the data can't be processed.
        internal virtual string ProcessData() => null;

        private static Encoding TextEncoding(string contentType)
        {
            int i = contentType?.IndexOf("charset=", StringComparison.OrdinalIgnoreCase) ?? -1;
            if (i >= 0)
            {
                var name = contentType.Substring(i + 8).Split(';')[0].Trim().Trim('"');
                try { return System.Text.Encoding.GetEncoding(name); } catch (ArgumentException) { }
            }
            return System.Text.Encoding.UTF8;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;

        public DownloadHandlerTexture() { }

        public Texture2D texture => m_Texture;

        internal override string ProcessData()
        {
            var tex = new Texture2D(2, 2);
            if (data == null || data.Length == 0 || !tex.LoadImage(data))
                return "Failed to decode texture";
            m_Texture = tex;
            return null;
        }
    }

    public class UploadHandler : IDisposable
    {
        internal UploadHandler() { }
        public byte[] data { get; private protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        private readonly string m_Name, m_ContentType;
        private readonly byte[] m_Data;

        public MultipartFormDataSection(string name, string data) : this(name, data, null) { }

        public MultipartFormDataSection(string name, string data, string contentType)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Must provide a name when constructing a multipart form data section");
            m_Name = name;
            m_Data = System.Text.Encoding.UTF8.GetBytes(data ?? "");
            m_ContentType = contentType ?? "text/plain; charset=utf-8";
        }

        public string sectionName => m_Name;
        public byte[] sectionData => m_Data;
        public string fileName => null;
        public string contentType => m_ContentType;
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        private readonly string m_Name, m_FileName, m_ContentType;
        private readonly byte[] m_Data;

        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            if (data == null || data.Length == 0) throw new ArgumentException("Cannot create a multipart form file section without body data");
            m_Name = string.IsNullOrEmpty(name) ? "file" : name;
            m_Data = data;
            m_FileName = string.IsNullOrEmpty(fileName) ? "file.dat" : fileName;
            m_ContentType = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
        }

        public string sectionName => m_Name;
        public byte[] sectionData => m_Data;
        public string fileName => m_FileName;
        public string contentType => m_ContentType;
    }

    internal static class MultipartForm
    {
        internal static string NewBoundary()
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            var rng = new System.Random();
            var sb = new StringBuilder(40);
            for (int i = 0; i < 40; i++) sb.Append(chars[rng.Next(chars.Length)]);
            return sb.ToString();
        }

        internal static byte[] Serialize(List<IMultipartFormSection> sections, string boundary)
        {
            using var ms = new MemoryStream();
            void Write(string s) { var b = System.Text.Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
            foreach (var section in sections)
            {
                if (section == null) continue;
                Write("--" + boundary + "\r\n");
                Write("Content-Disposition: form-data; name=\"" + section.sectionName + "\"");
                if (section.fileName != null) Write("; filename=\"" + section.fileName + "\"");
                Write("\r\n");
                if (section.contentType != null) Write("Content-Type: " + section.contentType + "\r\n");
                Write("\r\n");
                var data = section.sectionData ?? Array.Empty<byte>();
                ms.Write(data, 0, data.Length);
                Write("\r\n");
            }
            Write("--" + boundary + "--\r\n");
            return ms.ToArray();
        }
    }
}
