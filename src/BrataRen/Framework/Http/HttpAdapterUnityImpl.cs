using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;
using UnityEngine;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// Posts JSON with WWW in a coroutine of the given controller. Reports Timeout once the timeout
    /// in seconds has passed, Client when WWW reports an error, and the reply text otherwise.
    /// </summary>
    public class HttpAdapterUnityImpl : IHttpAdapter
    {
        private readonly ICoroutineController coroutineController;
        private readonly float timeout;

        public HttpAdapterUnityImpl(ICoroutineController coroutineController, float timeout)
        {
            this.coroutineController = coroutineController;
            this.timeout = timeout;
        }

        public void Post(string url, byte[] data, Action<string, HttpError> callback)
        {
            coroutineController.StartCoroutine(PostRoutine(url, data, callback));
        }

        private IEnumerator PostRoutine(string url, byte[] data, Action<string, HttpError> callback)
        {
            WWW www = new WWW(url, data, new Dictionary<string, string> { { "Content-Type", "application/json" } });
            float elapsed = 0f;
            while (!www.isDone)
            {
                elapsed += Time.unscaledDeltaTime;
                if (elapsed > timeout)
                {
                    www.Dispose();
                    callback(null, HttpError.Timeout);
                    yield break;
                }
                yield return null;
            }

            callback(www.text, string.IsNullOrEmpty(www.error) ? HttpError.None : HttpError.Client);
        }
    }
}
