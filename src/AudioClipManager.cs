/*
 * Plays one clip from a list through an AudioSource, choosing it in order or at random and
 * optionally drawing pitch and volume from inspector ranges. If the source is busy, a call is
 * dropped when ignoreIfPlaying is set. Otherwise, when instantiateSources is set, the clip plays
 * on a temporary AudioSource that destroys itself after the clip's pitched length. In the
 * remaining case the source's clip, pitch and volume are replaced and playback restarts.
 */
using UnityEngine;
using NaughtyAttributes;

public class AudioClipManager : MonoBehaviour
{
    public AudioSource source;
    public AudioClip[] clips;
    public bool roundRobin;
    public bool randomPitch;
    [ShowIf("randomPitch")]
    [MinMaxSlider(0.5f, 1.5f)]
    public Vector2 pitch;
    public bool randomVolume;
    [ShowIf("randomVolume")]
    [MinMaxSlider(0.25f, 1.0f)]
    public Vector2 volume;
    public bool ignoreIfPlaying;
    public bool instantiateSources;

    private int roundRobinIndex;

    public void ReproducirClipAlAzar()
    {
        if (source == null || clips == null || clips.Length == 0)
            return;

        AudioClip clip = roundRobin ? clips[roundRobinIndex] : clips[Random.Range(0, clips.Length)];
        // The index advances on every call past the guard, even in random mode or when playback is
        // then skipped; with three clips it runs 0, 1, 2, 0.
        roundRobinIndex++;
        if(roundRobinIndex >= clips.Length)
            roundRobinIndex = 0;

        float pitchToUse = randomPitch ? Random.Range(pitch.x, pitch.y) : source.pitch;
        float volumeToUse = randomVolume ? Random.Range(volume.x, volume.y) : source.volume;

        if (ignoreIfPlaying && source.isPlaying)
            return;

        if(instantiateSources && source.isPlaying)
        {
            GameObject tempSourceGo = new GameObject("TempAudioSource");
            AudioSource tempSource = tempSourceGo.AddComponent<AudioSource>();

            tempSource.clip = clip;
            tempSource.pitch = pitchToUse;
            tempSource.volume = volumeToUse;
            tempSource.outputAudioMixerGroup = source.outputAudioMixerGroup;
            tempSource.spatialBlend = source.spatialBlend;
            tempSource.loop = false;

            tempSource.Play();

            //Destroy once the clip is not playing anymore
            Destroy(tempSourceGo, clip.length / pitchToUse);

            //Dont go on
            return;
        }

        source.clip = clip;
        source.pitch = pitchToUse;
        source.volume = volumeToUse;
        source.Play();
    }
}
