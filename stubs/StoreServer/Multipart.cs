// Form bodies for the store server replacement: multipart/form-data (WWWForm with binary data)
// and application/x-www-form-urlencoded (WWWForm with text fields only).
using System.Text;
using System.Text.RegularExpressions;

namespace StoreServer;

/// <summary>One form field; for a file field, FileName is set and Data holds the bytes.</summary>
public sealed class FormPart
{
    public string Name;
    public string FileName;
    public string ContentType;
    public byte[] Data = Array.Empty<byte>();
    public string Text => Encoding.UTF8.GetString(Data);
}

public static class FormReader
{
    /// <summary>Reads a form body; throws FormatException when it is not a readable form.</summary>
    public static Dictionary<string, FormPart> Read(byte[] body, string contentType)
    {
        var type = (contentType ?? "").Trim();
        if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            return Multipart(body, type);
        if (type == "" || type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
        {
            var fields = new Dictionary<string, FormPart>();
            var parsed = System.Web.HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body), Encoding.UTF8);
            // A key posted more than once comes back here as its values joined by commas, which is
            // how NameValueCollection returns them, while PHP's $_POST keeps only the last value.
            foreach (string key in parsed.AllKeys)
                if (key != null) fields[key] = new FormPart { Name = key, Data = Encoding.UTF8.GetBytes(parsed[key] ?? "") };
            return fields;
        }
        throw new FormatException("expected a form body, got " + type);
    }

    static Dictionary<string, FormPart> Multipart(byte[] body, string contentType)
    {
        var m = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
        if (!m.Success) throw new FormatException("multipart body without boundary");
        var delimiter = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value.Trim());
        var crlfDelimiter = Encoding.ASCII.GetBytes("\r\n--" + m.Groups[1].Value.Trim());
        var parts = new Dictionary<string, FormPart>();
        int pos = IndexOf(body, delimiter, 0);
        if (pos < 0) throw new FormatException("multipart boundary not found");
        while (true)
        {
            pos += delimiter.Length;
            if (pos + 1 < body.Length && body[pos] == '-' && body[pos + 1] == '-') break;   // closing delimiter
            while (pos < body.Length && (body[pos] == '\r' || body[pos] == '\n' || body[pos] == ' ')) pos++;
            int headerEnd = IndexOf(body, "\r\n\r\n"u8.ToArray(), pos);
            if (headerEnd < 0) throw new FormatException("multipart part without headers");
            string headers = Encoding.UTF8.GetString(body, pos, headerEnd - pos);
            int dataStart = headerEnd + 4;
            int next = IndexOf(body, crlfDelimiter, dataStart);
            if (next < 0) throw new FormatException("multipart part not closed");
            var part = new FormPart
            {
                Name = Param(headers, "name"),
                FileName = Param(headers, "filename"),
                ContentType = Regex.Match(headers, @"^Content-Type:\s*(.+)$", RegexOptions.IgnoreCase | RegexOptions.Multiline).Groups[1].Value.Trim(),
                Data = body.AsSpan(dataStart, next - dataStart).ToArray(),
            };
            if (part.Name == null) throw new FormatException("multipart part without a name");
            parts[part.Name] = part;
            pos = next + 2;
        }
        return parts;
    }

    // A Content-Disposition parameter, quoted or not; "name" does not match "filename".
    static string Param(string headers, string name)
    {
        var m = Regex.Match(headers, @"(?:^|;)\s*" + name + @"\s*=\s*(?:""([^""]*)""|([^;\r\n]*))", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        if (!m.Success) return null;
        return m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value.Trim();
    }

    static int IndexOf(byte[] haystack, byte[] needle, int start)
    {
        if (start > haystack.Length) return -1;
        int i = haystack.AsSpan(start).IndexOf(needle);
        return i < 0 ? -1 : start + i;
    }
}
