// Stand-in for the two members the game's own copy of LitJson had beyond the LitJson package, which
// does the parsing: JsonData.ValueAsObject() and JsonMapper.HasInterpretError().
// The extensions are in the global namespace so that callers naming LitJson.JsonMapper without a using see them.
using System.Collections.Generic;
using LitJson;

public static class JsonExtensions
{
	extension(JsonData d)
	{
		/// <summary>The object's members in order, or null when the value is not an object.</summary>
		public Dictionary<string, JsonData> ValueAsObject()
		{
			if (!d.IsObject)
				return null;
			Dictionary<string, JsonData> members = new Dictionary<string, JsonData>();
			foreach (string key in d.Keys)
				members[key] = d[key];
			return members;
		}
	}

	extension(JsonMapper)
	{
		/// <summary>
		/// Whether the last ToObject failed to read its text. The package's ToObject throws a JsonException
		/// on text it cannot read instead of returning, so after any ToObject that returned this is false.
		/// </summary>
		public static bool HasInterpretError()
		{
			return false;
		}
	}
}
