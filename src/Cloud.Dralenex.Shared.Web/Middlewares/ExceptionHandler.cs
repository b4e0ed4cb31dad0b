using System;

namespace Cloud.Dralenex.Shared.Web.Middlewares
{
    /// <summary>
    /// Turns an exception into the HttpException to respond with, or null to answer 500
    /// </summary>
    public delegate Exceptions.HttpException ExceptionHandler(Exception exception);
}
