using Cloud.Dralenex.Shared.Web.Exceptions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using NLog;
using System;
using System.Threading.Tasks;

namespace Cloud.Dralenex.Shared.Web.Middlewares;

/// <summary>
/// Configures the Http Exception Middleware extension for the IApplicationBuilder
/// </summary>
public static class HttpExceptionMiddlewareExtensions
{
    /// <summary>
    /// Configures the Http Exception Middleware for the IApplicationBuilder
    /// </summary>
    /// <param name="exceptionHandler">A delegate to handle exceptions and to generate a HttpException in responese of the exception</param>
    public static IApplicationBuilder UseHttpException(this IApplicationBuilder application, ExceptionHandler exceptionHandler = null)
    {
        // Only a non-null handler is passed to the middleware constructor; otherwise the optional
        // parameter stays null and every exception other than HttpException answers 500.
        if (exceptionHandler != null)
        {
            return application.UseMiddleware<HttpExceptionMiddleware>(exceptionHandler);
        }
        return application.UseMiddleware<HttpExceptionMiddleware>();
    }
}

/// <summary>
/// A middleware to handle exceptions and HttpExceptions thrown in a Web API controllers
/// </summary>
public class HttpExceptionMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ExceptionHandler _exceptionHandler;
    private readonly Logger _log = LogManager.GetCurrentClassLogger();

    /// <param name="exceptionHandler">A delegate to handle exceptions and to generate a HttpException in responese of the exception</param>
    public HttpExceptionMiddleware(RequestDelegate next, ExceptionHandler exceptionHandler = null)
    {
        _next = next;
        _exceptionHandler = exceptionHandler;
    }

    /// <summary>
    /// Intercepts exceptions thrown by a Web API controller and returns the error message of their HttpException; any other answers 500 without its message
    /// </summary>
    public async Task Invoke(HttpContext context)
    {
        // HttpException is caught ahead of the general clause, so its own status and message are
        // used and the handler never sees it.
        try
        {
            await _next.Invoke(context);
        }
        catch (HttpException httpException)
        {
            Respond(context, httpException);
        }
        catch (Exception exception)
        {
            // A missing handler and a handler that returns null both lead to the plain 500 below.
            var httpException =  _exceptionHandler?.Invoke(exception);

            if (httpException != null)
            {
                Respond(context, httpException);
            }
            else
            {
                _log.Error(exception);
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                // The phrase is fixed so the exception text never reaches the client; the details
                // go only to the log.
                context.Features.Get<IHttpResponseFeature>().ReasonPhrase = "Internal Server Error";
            }
        }
    }

    private void Respond(HttpContext context, HttpException httpException)
    {
        _log.Error(httpException);
        context.Response.StatusCode = httpException.StatusCode;
        // The exception message is sent as the HTTP reason phrase.
        context.Features.Get<IHttpResponseFeature>().ReasonPhrase = httpException.Message;
    }

}
