/*
 * Runs a web request as a coroutine, with a POST body when postData is given, and reports the
 * outcome through resolve on success or reject once the timeout passes; on error it restarts
 * itself.
 */
using System;
using System.Collections;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace Game.Scripts.Controllers
{
    public class ConnectionController
    {
        private bool _isConnected;
        /// <summary>
        /// Instance field, so retries started by Connect on the same controller keep adding to it,
        /// and the timeout covers all attempts together.
        /// </summary>
        private float _timer;
        private double CONNECTION_TIMEOUT = 10.0;
        private static ConnectionController _instance;

        public ConnectionController()
        {
        }

        public static ConnectionController Instance
        {
            get { return _instance ?? new ConnectionController(); }
        }

        public IEnumerator Connect(string url, Action resolve, Action reject, byte[] postData = null)
        {
            WWW www = (postData != null) ? new WWW(url, postData) : new WWW(url);
		
            while (!www.isDone)
            {
                // Unscaled time keeps the timeout running in real seconds even when Time.timeScale
                // is zero.
                _timer += Time.unscaledDeltaTime;
                if (_timer > CONNECTION_TIMEOUT)
                {
                    www.Dispose();
                    reject();
                    yield break;
                }
                yield return null;
            }

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                resolve();
            }
            else
            {
                // An error starts the request again, with the same post data, as a new coroutine;
                // reject is called only when the timeout passes.
                www.Dispose();
                SceneAttachment.AttachCoroutine(Connect(url, resolve, reject, postData));
            }
        }
    }
}
