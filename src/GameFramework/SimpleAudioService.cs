/*
 * Plays clips as one-shots on a single AudioSource, so several sounds can overlap on one source.
 */
using UnityEngine;

namespace GameFramework
{
    public class SimpleAudioService : IAudioService
    {
        private readonly AudioSource _audioSource;

        public SimpleAudioService(AudioSource audioSource)
        {
            _audioSource = audioSource;
        }

        public void Play(AudioClip audioClip)
        {
            _audioSource.PlayOneShot(audioClip);
        }
    }
}
