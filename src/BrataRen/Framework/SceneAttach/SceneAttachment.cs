/*
 * Keeps one lazily made behaviour on its own GameObject that starts coroutines for callers without
 * one and passes application pause changes on to registered callbacks. The static helpers reach it
 * through Instance, except RemovePauseListener, which reads the field, so removing a listener
 * never creates the object. The listener list is locked on every access, so adding and removing
 * may happen from other threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    /// <summary>
    /// A hidden behaviour, made on first use, that runs coroutines for plain classes and hands
    /// OnApplicationPause on to its listeners. Listeners may be removed from any thread.
    /// </summary>
    public class SceneAttachment : MonoBehaviour, ICoroutineController
    {
        private static SceneAttachment instance;
        private readonly List<Action<bool>> pauseListeners = new List<Action<bool>>();

        public static SceneAttachment Instance
        {
            get
            {
                // Unity's bool test on an object is false once it is destroyed, so a new behaviour
                // is made after the old one is destroyed, not only on the first call.
                if (!instance)
                {
                    instance = new GameObject("SceneAttachment").AddComponent<SceneAttachment>();
                }
                return instance;
            }
        }

        public static Coroutine AttachCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static void AddPauseListener(Action<bool> listener)
        {
            SceneAttachment attachment = Instance;
            lock (attachment.pauseListeners)
            {
                attachment.pauseListeners.Add(listener);
            }
        }

        public static void RemovePauseListener(Action<bool> listener)
        {
            SceneAttachment attachment = instance;
            if (attachment)
            {
                lock (attachment.pauseListeners)
                {
                    attachment.pauseListeners.Remove(listener);
                }
            }
        }

        private void OnApplicationPause(bool pause)
        {
            Action<bool>[] listeners;
            lock (pauseListeners)
            {
                // The copy is taken under the lock and the listeners run outside it, so a listener
                // may add or remove listeners without changing the loop it is called from.
                listeners = pauseListeners.ToArray();
            }
            foreach (Action<bool> listener in listeners)
            {
                listener(pause);
            }
        }
    }
}
