// Stand-in for the package RestSharp.Serializers.NewtonsoftJson, which NuGet serves only for RestSharp 108:
// the UseNewtonsoftJson(settings) call CloudDataLogger makes, serializing and deserializing with Json.NET.
using Newtonsoft.Json;

namespace RestSharp.Serializers.NewtonsoftJson
{
    public class JsonNetSerializer : IRestSerializer, ISerializer, IDeserializer
    {
        private readonly JsonSerializer _serializer;

        public JsonNetSerializer(JsonSerializerSettings settings) => _serializer = JsonSerializer.Create(settings);

        public string Serialize(object obj)
        {
            if (obj == null) return null;
            using var writer = new StringWriter();
            _serializer.Serialize(writer, obj);
            return writer.ToString();
        }

        public string Serialize(Parameter bodyParameter) => Serialize(bodyParameter.Value);

        public T Deserialize<T>(RestResponse response)
        {
            if (response.Content == null) return default;
            using var reader = new StringReader(response.Content);
            return (T)_serializer.Deserialize(reader, typeof(T));
        }

        public ContentType ContentType { get; set; } = ContentType.Json;
        public ISerializer Serializer => this;
        public IDeserializer Deserializer => this;
        public DataFormat DataFormat => DataFormat.Json;
        public string[] AcceptedContentTypes => ContentType.JsonAccept;
        public SupportsContentType SupportsContentType => contentType => contentType.Value.Contains("json", StringComparison.OrdinalIgnoreCase);
    }

    public static class RestClientExtensions
    {
        public static SerializerConfig UseNewtonsoftJson(this SerializerConfig config, JsonSerializerSettings settings)
            => config.UseSerializer(() => new JsonNetSerializer(settings));
    }
}
