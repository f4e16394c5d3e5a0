/*
 * Describes the outcome of an API call as a success flag plus an HTTP status code; the generic
 * subclass also carries the typed payload.
 */
using System.Net;

namespace LannoTix.Core.Models
{
    public class ApiResult
    {
        public ApiResult(bool isSuccess, HttpStatusCode statusCode)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
        }

        public bool IsSuccess
        {
            get;
            set;
        }

        public HttpStatusCode StatusCode
        {
            get;
            set;
        }
    }

    public class GenericApiResult<T> : ApiResult
    {
        public T Result { get; set; }

        public GenericApiResult(T result, bool isSuccess, HttpStatusCode statusCode) : base(isSuccess, statusCode)
        {
            Result = result;
        }

        /// <summary>
        /// Leaves Result at default(T), for example null for reference types, which suits failed
        /// calls.
        /// </summary>
        public GenericApiResult(bool isSuccess, HttpStatusCode statusCode) : base(isSuccess, statusCode)
        {
        }
    }
}
