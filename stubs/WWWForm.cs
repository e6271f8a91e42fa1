// Stand-in for UnityEngine's WWWForm (form fields for a WWW POST).
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	/// <summary>
	/// Unity's int AddField, AddBinaryData's file name and type parameters, and its headers and
	/// data properties are absent.
	/// </summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		// Url-encoded, or multipart when there is binary data (named file.dat, like Unity's).
		internal HttpContent Content()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in fields) content.Add(new StringContent(f.Value), f.Key);
			foreach (KeyValuePair<string, byte[]> f in files)
			{
				ByteArrayContent part = new ByteArrayContent(f.Value);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
				content.Add(part, f.Key, "file.dat");
			}
			return content;
		}
	}
}
