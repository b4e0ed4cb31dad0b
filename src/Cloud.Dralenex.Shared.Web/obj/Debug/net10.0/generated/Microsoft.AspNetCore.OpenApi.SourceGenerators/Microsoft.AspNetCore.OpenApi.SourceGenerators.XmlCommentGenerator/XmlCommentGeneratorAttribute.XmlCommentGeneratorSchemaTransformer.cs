/*
 * Adds XML documentation text to generated JSON schemas. The type's own comment sets the schema
 * description and example first. When the schema belongs to a property, that property's comment is
 * applied afterwards. It goes directly onto the schema, or, when the schema carries a non-empty
 * x-schema-id, into x-ref-description and x-ref-example metadata, leaving the schema's own
 * description as it is.
 */
#pragma warning disable
#nullable enable
using System.Linq;

namespace Microsoft.AspNetCore.OpenApi.Generated
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.AspNetCore.OpenApi.SourceGenerators, Version=10.0.12.0, Culture=neutral, PublicKeyToken=adb9793829ddae60", "10.0.12.0")]
    internal class XmlDocSchemaTransformer : global::Microsoft.AspNetCore.OpenApi.IOpenApiSchemaTransformer
    {
        public global::System.Threading.Tasks.Task TransformAsync(global::Microsoft.OpenApi.OpenApiSchema schema, global::Microsoft.AspNetCore.OpenApi.OpenApiSchemaTransformerContext context, global::System.Threading.CancellationToken cancellationToken)
        {
            if (global::DocumentationCache.Cache.TryGetValue(global::DocumentationIds.NormalizeDocId(global::DocumentationIds.CreateDocumentationId(context.JsonTypeInfo.Type)), out var comment))
            {
                // Summary is assigned even when null, which clears any earlier description; an
                // example replaces the whole Examples list.
                schema.Description = comment.Summary;
                if (comment.Examples?.FirstOrDefault() is { } example)
                {
                    schema.Examples = [example.Parse()];
                }
            }
            // Only properties backed by a PropertyInfo are looked up; any other attribute provider
            // is skipped.
            if (context.JsonPropertyInfo?.AttributeProvider is global::System.Reflection.PropertyInfo property && global::DocumentationCache.Cache.TryGetValue(global::DocumentationIds.NormalizeDocId(global::DocumentationIds.CreateDocumentationId(property)), out var propertyComment))
            {
                var description = propertyComment.Summary;
                
                // When both summary and value are present they are joined with a newline;
                // otherwise whichever one is non-empty is used.
                if (!string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(propertyComment.Value))
                {
                    description += "\n" + propertyComment.Value;
                }
                else if (string.IsNullOrEmpty(description))
                {
                    description = propertyComment.Value;
                }
            
                // Missing metadata, a missing key, or an id that is empty or not a string all
                // count as no schema id.
                if (schema.Metadata is null || !schema.Metadata.TryGetValue("x-schema-id", out var value) || string.IsNullOrEmpty(value as string))
                {
                    schema.Description = description;
                    if (propertyComment.Examples?.FirstOrDefault() is { } example)
                    {
                        schema.Examples = [example.Parse()];
                    }
                }
                else
                {
                    // An empty description is not stored, so x-ref-description appears only when
                    // there is text to add.
                    if (!string.IsNullOrEmpty(description))
                    {
                        schema.Metadata["x-ref-description"] = description;
                    }
                    if (propertyComment.Examples?.FirstOrDefault() is { } example)
                    {
                        schema.Metadata["x-ref-example"] = example.Parse();
                    }
                }
            }
            return global::System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
#pragma warning restore
