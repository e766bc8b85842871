/*
 * BatchSoundPlayer keeps a list of BaseSoundPlayer channels on its own game object. Volume and
 * mute set here are pushed to every existing channel and copied onto each new one, so all channels
 * share them. A play request takes the first channel that is not playing, or adds a channel when
 * all are busy. Stopping by clip ends every playing channel with that clip at once.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays many clips at once, each on a channel of its own (a BaseSoundPlayer on this object); an idle channel is reused.
public class BatchSoundPlayer : MonoBehaviour
{
    public float fadeTime = 1f;

    /// <summary>
    /// Channels are added but never removed, so the list grows to the largest number of clips ever
    /// played at once.
    /// </summary>
    private List<BaseSoundPlayer> channels = new List<BaseSoundPlayer>();
    private float volume = 1f;
    private bool mute;

    public float Volume
    {
        get { return volume; }
        set
        {
            volume = Mathf.Clamp01(value);
            for (int i = 0; i < channels.Count; i++)
            {
                channels[i].Volume = volume;
            }
        }
    }

    public bool Mute
    {
        get { return mute; }
        set
        {
            mute = value;
            for (int i = 0; i < channels.Count; i++)
            {
                channels[i].Mute = value;
            }
        }
    }

    public void PlaySoundInBatch(AudioClip whichClip, bool isLoop, bool fadeIn)
    {
        if (whichClip == null)
        {
            return;
        }

        BaseSoundPlayer channel = null;
        for (int i = 0; i < channels.Count; i++)
        {
            // A channel that is still fading out has IsPlaying true, so it is not reused until its
            // fade ends.
            if (!channels[i].IsPlaying)
            {
                channel = channels[i];
                break;
            }
        }

        if (channel == null)
        {
            channel = gameObject.AddComponent<BaseSoundPlayer>();
            // fadeTime is copied only when a channel is made; changing this fadeTime later does
            // not reach channels that already exist.
            channel.fadeTime = fadeTime;
            channel.Volume = volume;
            channel.Mute = mute;
            channels.Add(channel);
        }

        channel.PlaySound(whichClip, isLoop, fadeIn);
    }

    public void StopSound(AudioClip whichClip)
    {
        for (int i = 0; i < channels.Count; i++)
        {
            if (channels[i].IsPlaying && channels[i].Clip == whichClip)
            {
                // With false, BaseSoundPlayer finishes at once instead of fading, so the channel
                // is free for the next play right away.
                channels[i].StopSound(false);
            }
        }
    }
}
