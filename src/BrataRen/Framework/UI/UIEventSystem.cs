/*
 * An empty behaviour; the scene adds it on its own named object.
 */
using UnityEngine;

namespace BrataRen.Framework.UI
{
    public class UIEventSystem : MonoBehaviour
    {
    }
}
