using UnityEngine;

namespace SeldaDex.AudioManagement {
    /// <summary>
    /// One playing sound. Music loops until stopped; a sound effect ends with its clip. A sound
    /// given a target follows it.
    /// </summary>
    public class AudioController : MonoBehaviour {
        public AudioSource source;
        public Transform followTarget;
        private float playTime;

        public void Play(AudioClip clip, bool loop, float volume) {
            source = gameObject.GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = loop;
            source.volume = volume;
            source.Play();
            playTime = 0f;
        }

        private void Update() {
            if (followTarget != null) {
                transform.position = followTarget.position;
            }
            playTime += Time.deltaTime;
            if (!source.loop && (source.clip == null || playTime >= source.clip.length)) {
                Stop();
            }
        }

        public void Stop() {
            if (source != null) {
                source.Stop();
            }
            Destroy(gameObject);
        }
    }
}
