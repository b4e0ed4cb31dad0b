/*
 * Fills an OpenAPI operation's text from XML documentation comments held in DocumentationCache.
 * TransformAsync finds the endpoint's MethodInfo, looks up its comment by normalized documentation
 * ID, and copies the summary, description, parameter, return and response text onto the operation.
 * A second pass then covers parameters bound from properties of a model type and applies those
 * properties' comments. Examples are turned into JSON nodes by the Parse extension, which falls
 * back to a quoted string and then to null. Parameters are reached through UnwrapOpenApiParameter,
 * so a referenced parameter is edited at its target.
 */
#pragma warning disable
#nullable enable
using System.Linq;

namespace Microsoft.AspNetCore.OpenApi.Generated
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.AspNetCore.OpenApi.SourceGenerators, Version=10.0.12.0, Culture=neutral, PublicKeyToken=adb9793829ddae60", "10.0.12.0")]
    internal class XmlDocOperationTransformer : global::Microsoft.AspNetCore.OpenApi.IOpenApiOperationTransformer
    {
        /// <summary>
        /// Always completes synchronously; every change is made in place on the operation passed
        /// in.
        /// </summary>
        public global::System.Threading.Tasks.Task TransformAsync(global::Microsoft.OpenApi.OpenApiOperation operation, global::Microsoft.AspNetCore.OpenApi.OpenApiOperationTransformerContext context, global::System.Threading.CancellationToken cancellationToken)
        {
            // A controller action gives its MethodInfo directly. Any other endpoint must carry at
            // most one MethodInfo in its metadata: SingleOrDefault throws if there are several and
            // yields null if there are none.
            var endpointMetadata = context.Description.ActionDescriptor is global::Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor
                ? ((global::Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor)context.Description.ActionDescriptor).MethodInfo
                : context.Description.ActionDescriptor.EndpointMetadata.OfType<global::System.Reflection.MethodInfo>().SingleOrDefault();
            
            // Without a method there is no documentation ID, so the property pass below is skipped
            // as well.
            if (endpointMetadata is null)
            {
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
            
            if (global::DocumentationCache.Cache.TryGetValue(global::DocumentationIds.NormalizeDocId(global::DocumentationIds.CreateDocumentationId(endpointMetadata)), out var comment))
            {
                // Each field is copied only when present, so existing text survives a missing tag.
                // Remarks are written after Description, so when both exist the remarks win.
                if (comment.Summary is not null) operation.Summary = comment.Summary;
                if (comment.Description is not null) operation.Description = comment.Description;
                if (comment.Remarks is not null) operation.Description = comment.Remarks;
            
                if (comment.Parameters is not null && comment.Parameters.Count > 0)
                {
                    foreach (var parameterComment in comment.Parameters)
                    {
                        var parameterInfo = endpointMetadata.GetParameters().SingleOrDefault(info => info.Name == parameterComment.Name);
                        // Comments are matched to operation parameters by name; a null Parameters
                        // list counts as no match.
                        var parameter = operation.Parameters?.SingleOrDefault(parameter => parameter.Name == parameterComment.Name);
            
                        // A matched parameter gets the description, example and deprecation flag,
                        // and continue keeps the comment off the request body.
                        if (parameter is not null)
                        {
                            var unwrappedParameter = UnwrapOpenApiParameter(parameter);
                            unwrappedParameter.Description = parameterComment.Description;
                            // The pattern also rejects a null example, which leaves any existing
                            // example in place.
                            if (parameterComment.Example is string exampleJson)
                            {
                                unwrappedParameter.Example = exampleJson.Parse();
                            }
                            unwrappedParameter.Deprecated = parameterComment.Deprecated;
                            continue;
                        }
            
                        // A comment with no matching parameter is applied to the request body.
                        // With several such comments, each one overwrites the body description and
                        // the last one remains.
                        if (operation.RequestBody is { } requestBody)
                        {
                            requestBody.Description = parameterComment.Description;
                            // Every media type of the body gets its own parsed copy of the
                            // example.
                            if (parameterComment.Example is { } exampleJson && requestBody.Content?.Values is { } mediaTypes)
                            {
                                foreach (var mediaType in mediaTypes)
                                {
                                    mediaType.Example = exampleJson.Parse();
                                }
                            }
                        }
                    }
                }
            
                if (comment.Returns is not null)
                {
                    // The returns text is applied only when there is exactly one response; with
                    // zero or several responses it is ignored.
                    if (operation.Responses is { } res && res.Count == 1)
                    {
                        operation.Responses.First().Value.Description = comment.Returns;
                    }
                }
                // Per-code response comments run after the returns text, so they replace it for a
                // matching code.
                if (comment.Responses is not null && comment.Responses.Count > 0)
                {
                    if (operation.Responses is { } res && res.Count > 0)
                    {
                        foreach (var response in operation.Responses)
                        {
                            // Keys are status-code strings such as 200. A response with no
                            // matching comment keeps its description, and duplicate codes in the
                            // comments make SingleOrDefault throw.
                            var xmlResponse = comment.Responses.SingleOrDefault(xmlResponse => xmlResponse.Code == response.Key);
            
                            if (xmlResponse is not null)
                            {
                                response.Value.Description = xmlResponse.Description;
                            }
                        }
                    }
                }
            }
            
            // Runs whether or not the method had a comment, and handles only parameters whose
            // model metadata describes a property of a container type.
            foreach (var parameterDescription in context.Description.ParameterDescriptions)
            {
                if (parameterDescription.ModelMetadata is { MetadataKind: global::Microsoft.AspNetCore.Mvc.ModelBinding.Metadata.ModelMetadataKind.Property } metadata
                    && metadata.ContainerType is { } container
                    && metadata.PropertyName is { } name)
                {        
                    // The ID is built from the container type and the property name, while the
                    // operation parameter is matched below by metadata.Name.
                    var docId = global::DocumentationIds.CreateDocumentationId(container, name);
            
                    if (global::DocumentationCache.Cache.TryGetValue(global::DocumentationIds.NormalizeDocId(docId), out var propertyComment))
                    {
                        var parameter = operation.Parameters?.SingleOrDefault(p => p.Name == metadata.Name);
                        var description = propertyComment.Summary;
                        
                        // Example: Summary 'Page number' and Value 'Starts at 1' give 'Page
                        // number\nStarts at 1'. An empty summary leaves just the value, and an
                        // empty value keeps the summary alone.
                        if (!string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(propertyComment.Value))
                        {
                            description += "\n" + propertyComment.Value;
                        }
                        else if (string.IsNullOrEmpty(description))
                        {
                            description = propertyComment.Value;
                        }
                        // With no matching parameter, the property text goes to the request body
                        // and replaces any description set in the first pass.
                        if (parameter is null)
                        {
                            if (operation.RequestBody is not null)
                            {
                                operation.RequestBody.Description = description;
                                // Only the first example is used.
                                var example = propertyComment.Examples?.FirstOrDefault();
                                if (example is not null && operation.RequestBody.Content?.Values is { } mediaTypes)
                                {
                                    var exampleNode = example.Parse();
                                    foreach (var mediaType in mediaTypes)
                                    {
                                        mediaType.Example = exampleNode;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // UnwrapOpenApiParameter never returns null, so this pattern always
                            // matches; unsupported parameter types throw instead.
                            if (UnwrapOpenApiParameter(parameter) is { } target)
                            {
                                target.Description = description;
                                var example = propertyComment.Examples?.FirstOrDefault();
                                if (example is not null)
                                {
                                    target.Example = example.Parse();
                                }
                            }
                        }
                    }
                }
            }
            
            return global::System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Helper method to unwrap OpenApiParameter from IOpenApiParameter.
        /// Handles both direct OpenApiParameter instances and OpenApiParameterReference instances.
        /// </summary>
        /// <param name="sourceParameter">The parameter to unwrap.</param>
        /// <returns>The unwrapped OpenApiParameter instance.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the parameter type is not supported.</exception>
        private static global::Microsoft.OpenApi.OpenApiParameter UnwrapOpenApiParameter(global::Microsoft.OpenApi.IOpenApiParameter sourceParameter)
        {
            // A reference whose Target is an OpenApiParameter yields that target, and any other
            // reference throws. A plain OpenApiParameter is returned as it is, and every other
            // type throws.
            return sourceParameter switch
            {
                global::Microsoft.OpenApi.OpenApiParameterReference reference when reference.Target is global::Microsoft.OpenApi.OpenApiParameter param => param,
                global::Microsoft.OpenApi.OpenApiParameterReference => throw new global::System.InvalidOperationException("The input schema must be an OpenApiParameter or OpenApiParameterReference."),
                global::Microsoft.OpenApi.OpenApiParameter param => param,
                _ => throw new global::System.InvalidOperationException("The input schema must be an OpenApiParameter or OpenApiParameterReference.")
            };
        }
    }
}
#pragma warning restore
