using System;

namespace Cloud.Dralenex.Shared.Web.Middlewares
{
    /// <summary>
    /// 异常处理器
    /// </summary>
    public delegate Exceptions.HttpException ExceptionHandler(Exception exception);
}
