// Stand-in for the Unity engine (Application, Debug, JsonUtility, SerializeField), not Unity itself.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The program's data folder; a host may point it elsewhere.</summary>
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>The program's own StreamingAssets folder, whatever the host does with dataPath: the templates are part of the program.</summary>
        public static string streamingAssetsPath { get; } = AppContext.BaseDirectory.TrimEnd('/', '\\') + "/StreamingAssets";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
