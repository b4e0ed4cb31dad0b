using System;
using System.Net;

namespace Cloud.Dralenex.Shared.Web.Exceptions;

/// <summary>
/// Represent a custom Http exception thrown inside Web API methods
/// </summary>
public class HttpException : Exception
{
    /// <summary>
    /// Stored as an int so codes outside the HttpStatusCode enum can be carried; the enum overloads
    /// cast to the same number, e.g. HttpStatusCode.NotFound is kept as 404.
    /// </summary>
    private readonly int httpStatusCode;

    /// <param name="httpStatusCode">The Http status code to be returneda</param>
    public HttpException(int httpStatusCode) : base()
    {
        this.httpStatusCode = httpStatusCode;
    }

    /// <param name="httpStatusCode">The Http status code to be returneda</param>
    public HttpException(HttpStatusCode httpStatusCode) : base()
    {
        this.httpStatusCode = (int)httpStatusCode;
    }

    /// <param name="httpStatusCode">The Http status code to be returned</param>
    /// <param name="message">The message of the exception to be returned</param>
    public HttpException(int httpStatusCode, string message) : base(message)
    {
        this.httpStatusCode = httpStatusCode;
    }

    /// <param name="httpStatusCode">The Http status code to be returned</param>
    /// <param name="message">The message of the exception to be returned</param>
    public HttpException(HttpStatusCode httpStatusCode, string message) : base(message)
    {
        this.httpStatusCode = (int)httpStatusCode;
    }

    /// <param name="httpStatusCode">The Http status code to be returned</param>
    /// <param name="message">The message of the exception to be returned</param>
    /// <param name="inner">An inner exception</param>
    public HttpException(int httpStatusCode, string message, Exception inner) : base(message, inner)
    {
        this.httpStatusCode = httpStatusCode;
    }

    /// <param name="httpStatusCode">The Http status code to be returned</param>
    /// <param name="message">The message of the exception to be returned</param>
    /// <param name="inner">An inner exception</param>
    public HttpException(HttpStatusCode httpStatusCode, string message, Exception inner) : base(message, inner)
    {
        this.httpStatusCode = (int)httpStatusCode;
    }

    /// <summary>
    /// The HTTP status code of the current exception
    /// </summary>
    public int StatusCode
    {
        // No range check is made, so any int passed to a constructor comes back unchanged,
        // including zero or negative values.
        get { return httpStatusCode; }
    }
}
