using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController
{
    /// <summary>
    /// Runs coroutines for plain classes; a MonoBehaviour that declares it has it already.
    /// </summary>
    public interface ICoroutineController
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
