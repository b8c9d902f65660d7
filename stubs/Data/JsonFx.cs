// Stand-in for the JsonFx library (JsonFx.Json): JsonReader/JsonWriter hand on to System.Text.Json, public fields included.
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace JsonFx.Json
{
	/// <summary>A public field or property with this attribute is neither written nor read.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute { }

	public static class JsonReader
	{
		public static T Deserialize<T>(string json) { return JsonSerializer.Deserialize<T>(json, JsonOptions.Value); }
	}

	public static class JsonWriter
	{
		public static string Serialize(object value) { return JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), JsonOptions.Value); }
	}

	static class JsonOptions
	{
		internal static readonly JsonSerializerOptions Value = Make();

		static JsonSerializerOptions Make()
		{
			var resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(info => {
				if (info.Kind != JsonTypeInfoKind.Object) return;
				for (int i = info.Properties.Count - 1; i >= 0; i--)
					if (info.Properties[i].AttributeProvider != null && info.Properties[i].AttributeProvider.IsDefined(typeof(JsonIgnoreAttribute), true))
						info.Properties.RemoveAt(i);
			});
			var options = new JsonSerializerOptions {
				IncludeFields = true,
				AllowTrailingCommas = true,
				ReadCommentHandling = JsonCommentHandling.Skip,
				DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
				TypeInfoResolver = resolver,
			};
			options.Converters.Add(new ByteArrayConverter());
			return options;
		}
	}

	/// <summary>byte[] as a list of numbers, as JsonFx writes it (System.Text.Json would write base64).</summary>
	class ByteArrayConverter : JsonConverter<byte[]>
	{
		public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			if (reader.TokenType == JsonTokenType.String) return reader.GetBytesFromBase64();
			var bytes = new System.Collections.Generic.List<byte>();
			while (reader.Read() && reader.TokenType != JsonTokenType.EndArray) bytes.Add(reader.GetByte());
			return bytes.ToArray();
		}

		public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
		{
			writer.WriteStartArray();
			foreach (byte b in value) writer.WriteNumberValue(b);
			writer.WriteEndArray();
		}
	}
}
