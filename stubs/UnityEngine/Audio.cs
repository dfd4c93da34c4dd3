// Stand-in for the Unity engine (not on this machine): sound sources keep their state; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        internal override void OnEnabledInternal() { if (playOnAwake && clip != null) isPlaying = true; }
    }

    public class AudioListener : Behaviour { public static float volume = 1; }
}
