/*
 * Each Play call builds a new GameObject named database.group at the given position, adds an
 * AudioController, loads the clip from Resources and starts it with the music or effect volume
 * held at that moment. The Transform variant also gives the controller a followTarget. Volumes
 * arrive in decibels and are stored as linear factors; this class passes a volume only when Play
 * starts a sound, so a later change reaches new sounds only.
 */
using UnityEngine;
using SeldaDex.Utils;

namespace SeldaDex.AudioManagement {
    /// <summary>
    /// Plays a sound group of an audio database ("GameBGM" music, "GameSFX", "GameSFX_UI" effects);
    /// the clip is the Resources asset "Audio/database/group". Music and effects have their own volume.
    /// </summary>
    public class AudioManager {
        public const string MUSIC_DATABASE = "GameBGM";

        public static AudioManager Instance { get; } = new AudioManager();

        private float musicVolume = 1f;
        private float effectVolume = 1f;

        private AudioManager() { }

        public AudioController Play(string database, string group, Vector3 position) {
            // Only a database named exactly GameBGM is music; GameSFX_UI and every other name use
            // the effect volume.
            bool isMusic = database == MUSIC_DATABASE;
            GameObject player = new GameObject(string.Format("{0}.{1}", database, group));
            player.transform.position = position;
            AudioController controller = player.AddComponent<AudioController>();
            AudioClip clip = ResourceUtils.LoadResource<AudioClip>(string.Format("Audio/{0}/{1}", database, group));
            controller.Play(clip, isMusic, isMusic ? musicVolume : effectVolume);
            return controller;
        }

        public AudioController Play(string database, string group, Transform follow) {
            AudioController controller = Play(database, group, follow.position);
            controller.followTarget = follow;
            return controller;
        }

        public void SetupMusicVolume(float decibel) {
            musicVolume = AudioUtils.DecibelToLinear(decibel);
        }

        public void SetupEffectVolume(float decibel) {
            effectVolume = AudioUtils.DecibelToLinear(decibel);
        }
    }
}
