using System;

namespace BrataRen.Framework.Http
{
    public interface IHttpAdapter
    {
        /// <summary>
        /// Posts the bytes and calls back once with the reply text, or with the error.
        /// </summary>
        void Post(string url, byte[] data, Action<string, HttpError> callback);
    }
}
