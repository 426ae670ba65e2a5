/*
 * Plays one sound effect at a time through a single AudioSource added on wake, reachable through
 * the static Inst that each Awake sets.
 */
using UnityEngine;

namespace BrataRen.CityMerge.Audio
{
    /// <summary>
    /// Plays sound effects, each loaded by its tag from Resources/Audio.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        public static AudioController Inst { get; private set; }

        private AudioSource effectSource;

        private void Awake()
        {
            Inst = this;
            effectSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlayEffect(string tag, bool loop, float volume, float pitch)
        {
            // Each call replaces the clip, so a new effect cuts off the one playing.
            effectSource.clip = Resources.Load<AudioClip>("Audio/" + tag);
            effectSource.loop = loop;
            effectSource.volume = volume;
            effectSource.pitch = pitch;
            effectSource.Play();
        }
    }
}
