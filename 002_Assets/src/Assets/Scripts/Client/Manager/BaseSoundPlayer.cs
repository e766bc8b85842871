using UnityEngine;

// Plays one clip at a time. The device's audio is stood in: what it plays (clip, loop, volume, mute,
// playing) is kept as its state.
public class BaseSoundPlayer : MonoBehaviour
{
    public float fadeTime = 1f;

    public event System.Action<BaseSoundPlayer> OnFinished;

    private AudioClip clip;
    private bool loop;
    private bool isPlaying;
    private bool isStopping;
    private float playedTime;
    private float volume = 1f;
    private float fade = 1f;
    private bool mute;

    public AudioClip Clip
    {
        get { return clip; }
    }

    public bool IsPlaying
    {
        get { return isPlaying; }
    }

    public float Volume
    {
        get { return volume; }
        set { volume = Mathf.Clamp01(value); }
    }

    public bool Mute
    {
        get { return mute; }
        set { mute = value; }
    }

    // The volume heard now: the player's volume, faded, and none when muted.
    public float OutputVolume
    {
        get { return mute || !isPlaying ? 0f : volume * fade; }
    }

    public void PlaySound(AudioClip whichClip, bool isLoop, bool fadeIn)
    {
        if (whichClip == null)
        {
            return;
        }

        clip = whichClip;
        loop = isLoop;
        isPlaying = true;
        isStopping = false;
        playedTime = 0f;
        fade = fadeIn && fadeTime > 0f ? 0f : 1f;
    }

    public void StopSound(bool fadeOut)
    {
        if (!isPlaying)
        {
            return;
        }

        if (fadeOut && fadeTime > 0f && fade > 0f)
        {
            isStopping = true;
        }
        else
        {
            Finish();
        }
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        float step = fadeTime > 0f ? Time.unscaledDeltaTime / fadeTime : 1f;
        if (isStopping)
        {
            fade = Mathf.Max(0f, fade - step);
            if (fade <= 0f)
            {
                Finish();
            }
            return;
        }

        if (fade < 1f)
        {
            fade = Mathf.Min(1f, fade + step);
        }
        // A clip without loop is played once: it is over once its length is heard.
        playedTime += Time.unscaledDeltaTime;
        if (!loop && playedTime >= clip.length)
        {
            Finish();
        }
    }

    void Finish()
    {
        isPlaying = false;
        isStopping = false;
        fade = 1f;

        if (OnFinished != null)
        {
            OnFinished(this);
        }
    }
}
