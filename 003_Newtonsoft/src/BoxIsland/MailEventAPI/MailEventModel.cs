/*
 * Response types for the event API. MakeAPIRequest fills an APIResponseWrapper with either a
 * deserialized APIResult or an APIError. GetErrorOrResult then hands whichever applies to
 * callbacks as the shared APIResponse base, so callers can read StatusCode without knowing which
 * one they got.
 */
using UnityEngine;

namespace BoxIsland.MailEventAPI
{
    public class APIResponseWrapper<T>
    {
        public bool Success;
        public APIError Error;
        public APIResult<T> Result;

        /// <summary>
        /// Chooses on Success alone, so if Success is false and no Error was stored, this returns
        /// null.
        /// </summary>
        public APIResponse GetErrorOrResult()
        {
            if (Success)
            {
                return Result;
            }
            else
            {
                return Error;
            }
        }
    }

    public class APIResponse
    {
        public int StatusCode { get; set; }
    }
    

    public class APIError : APIResponse
    {
        public APIError(int code, string message, int errno)
        {
            this.StatusCode = code;
            this.Error = new ErrorData(message, errno);
        }

        public ErrorData Error { get; set; }

        public class ErrorData
        {
            public ErrorData(string message, int errno)
            {
                this.Message = message;
                this.ErrorNumber = errno;
            }
            public string Message { get; set; }
            public int ErrorNumber { get; set; }
        }
    }

    public class APIResult<T> : APIResponse
    {
        public APIResult(int code, T result)
        {
            this.StatusCode = code;
            this.Result = result;
        }
        public T Result { get; set; }
    }

    /// <summary>
    /// Type argument for requests whose result body carries no fields the client reads.
    /// </summary>
    public class EmptyResult
    {
    }

    public class UserResult
    {
        public UserResult(string uid, string key)
        {
            this.UserID = uid; 
            this.UserKey = key;
        }
        public string UserKey { get; set; }
        public string UserID { get; set; }

    }
}
