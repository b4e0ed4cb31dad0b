#pragma warning disable
#nullable enable
namespace Microsoft.AspNetCore.OpenApi.Generated
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.AspNetCore.OpenApi.SourceGenerators, Version=10.0.12.0, Culture=neutral, PublicKeyToken=adb9793829ddae60", "10.0.12.0")]
    internal static class JsonNodeExtensions
    {
        /// <summary>
        /// Returns null for null input, or for text that cannot be parsed either way. JsonException
        /// never escapes this method.
        /// </summary>
        public static global::System.Text.Json.Nodes.JsonNode? Parse(this string json)
        {
            if (json is null) return null;
            try
            {
                return global::System.Text.Json.Nodes.JsonNode.Parse(json);
            }
            catch (global::System.Text.Json.JsonException)
            {
                // If it fails to parse as a JSON value, we assume it's a string but the author
                // forgot to add quotes around it.
                try
                {
                    // Bare text is wrapped as a JSON string, e.g. hello becomes "hello".
                    return global::System.Text.Json.Nodes.JsonNode.Parse($"\"{json.Replace("\"", "\\\"")}\"");
                }
                catch (global::System.Text.Json.JsonException)
                {
                    return null;
                }
            }
        }
    }
}
#pragma warning restore
