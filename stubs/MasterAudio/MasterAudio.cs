// Stand-in for Master Audio (DarkTonic.MasterAudio: MasterAudio, PlaySoundResult, SoundGroupVariation): records what is played and which buses are muted; a played sound runs for its length in real time, then raises SoundFinished.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        public const float DefaultSoundLength = 1f;

        public static readonly List<string> PlayedSounds = new List<string>();
        public static readonly HashSet<string> MutedBuses = new HashSet<string>();
        // sound group -> bus, and sound group -> length in seconds (no clips here); the host may fill them.
        public static readonly Dictionary<string, string> GroupBuses = new Dictionary<string, string>();
        public static readonly Dictionary<string, float> SoundLengths = new Dictionary<string, float>();
        public static readonly List<SoundGroupVariation> Playing = new List<SoundGroupVariation>();

        static MasterAudio()
        {
            Host.Resetting += () => { PlayedSounds.Clear(); MutedBuses.Clear(); GroupBuses.Clear(); SoundLengths.Clear(); Playing.Clear(); };
        }

        /// <summary>
        /// volumePercentage, pitch, delaySoundTime, variationName and the chaining flags are
        /// ignored here, and the sound starts at once. In Master Audio they set the sound's volume,
        /// pitch, start delay and variation.
        /// </summary>
        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
            string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            PlayedSounds.Add(sType);
            var go = new GameObject(sType);
            var owner = (MasterAudio)FindObjectOfType(typeof(MasterAudio));
            if (owner != null) go.transform.SetParent(owner.transform, false);
            var variation = go.AddComponent<SoundGroupVariation>();
            variation.GroupName = sType;
            variation.Length = SoundLengths.TryGetValue(sType, out var length) ? length : DefaultSoundLength;
            variation.VarAudio = go.AddComponent<AudioSource>();
            variation.VarAudio.Play();
            Playing.Add(variation);
            return new PlaySoundResult { SoundPlayed = true, ActingVariation = variation };
        }

        /// <summary>
        /// Only records the bus name, and no audio is silenced, whereas Master Audio mutes the
        /// sounds on that bus.
        /// </summary>
        public static void MuteBus(string busName) => MutedBuses.Add(busName);
        public static void UnmuteBus(string busName) => MutedBuses.Remove(busName);

        public static void StopBus(string busName)
        {
            Playing.RemoveAll(v => v == null);
            foreach (var variation in Playing.ToArray())
                if (GroupBuses.TryGetValue(variation.GroupName, out var bus) && bus == busName) variation.Stop();
        }
    }

    public class PlaySoundResult
    {
        public bool SoundPlayed { get; set; }
        public SoundGroupVariation ActingVariation { get; set; }
    }

    public class SoundGroupVariation : MonoBehaviour
    {
        public delegate void SoundFinishedEventHandler();
        public event SoundFinishedEventHandler SoundFinished;

        public AudioSource VarAudio { get; set; }
        public string GroupName;
        public float Length = MasterAudio.DefaultSoundLength;
        float played;

        // Plays in real time while its AudioSource plays (a paused source holds).
        void Update()
        {
            if (VarAudio == null || !VarAudio.isPlaying) return;
            played += Time.unscaledDeltaTime;
            if (played >= Length) Stop();
        }

        void OnDestroy() => MasterAudio.Playing.Remove(this);

        public void Stop()
        {
            if (VarAudio != null) VarAudio.Stop();
            MasterAudio.Playing.Remove(this);
            var finished = SoundFinished;
            SoundFinished = null;
            finished?.Invoke();
            Destroy(gameObject);
        }
    }
}
