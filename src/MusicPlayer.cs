/*
 * Persistent background music controller. Once SetConfiguration supplies a track list, Update
 * plays its clips randomly or in order, with a random silence between them. Other methods play
 * one-off clips, stop playback, switch AudioMixer snapshots or set exposed volume parameters. The
 * silence countdown runs only while the music source is idle, so each gap starts when a track
 * ends. Low-music and cutscene modes both return to UnpausedMixer, and SetConfiguration leaves
 * both modes.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicPlayer : MonoBehaviour
{
    /// <summary>
    /// The silence length is a whole number drawn from SilenceMin to SilenceMax inclusive,
    /// multiplied by SilenceFactor seconds.
    /// </summary>
    public int SilenceMin = 2, SilenceMax = 6;

    public float SilenceFactor = 2f;

    public AudioClip[] Loops;

    public bool random = true;

    private bool ReadyToPlay;

    private float timeLeftToNextLoop;

    public AudioSource audiosource;

    public AudioSource fxsource;

    public AudioMixer MasterMixer;

    public AudioMixerSnapshot UnpausedMixer;

    public AudioMixerSnapshot PausedMixer;

    public AudioMixerSnapshot FroozenMixer;

    public AudioMixerSnapshot LowMusic;

    public AudioMixerSnapshot Cutscene;

    private bool lowmusic;

    private bool cutscene;

    private int current;

    void Awake()
    {
        // Keeps this player and its audio sources alive across scene loads, so music continues
        // between scenes.
        DontDestroyOnLoad(gameObject);
        ReadyToPlay = false;
    }

    // Use this for initialization
    void Start()
    {
        timeLeftToNextLoop = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (ReadyToPlay && !audiosource.isPlaying)
        {
            // While the timer is still positive, the frame only counts down.
            if (timeLeftToNextLoop <= 0f && Loops.Length > 0)
            {
                // Schedule the next one.
                if (random)
                {       // start random track
                    audiosource.clip = Loops[Random.Range(0, Loops.Length)];
                }
                else
                {    // start in sequence
                    audiosource.clip = Loops[current];
                    current++;
                    // Wraps back to the first clip, so the sequence repeats endlessly.
                    if (current >= Loops.Length)
                    {
                        current = 0;
                    }
                }
                audiosource.Play();
                // The integer Random.Range excludes its upper bound, hence the +1. With 2, 6 and
                // factor 2, the gap is 4, 6, 8, 10 or 12 seconds.
                timeLeftToNextLoop = (Random.Range(SilenceMin, SilenceMax + 1) * SilenceFactor);
                // The decrement below also runs in this same frame, and the timer then stays
                // frozen while the new track plays.
                timeLeftToNextLoop += 5f * Time.deltaTime; // Antecipa um pouco, pra garantir! :D
            }
            timeLeftToNextLoop -= Time.deltaTime;
        }
    }

    public void SetConfiguration(MusicTracksConfiguration config)
    {
        Loops = config.Loops;
        SilenceMin = config.SilenceMin;
        SilenceMax = config.SilenceMax;
        random = config.random;
        // Sequential play restarts at the first clip. SilenceFactor is not taken from the
        // configuration.
        current = 0;

        // Cancel lowmusic effect
        if (this.lowmusic)
        {
            ChangeLowMusic(false);
        }

        // Cancel Cutscene Mixer
        if(this.cutscene)
        {
            ChangeCutscene(false);
        }

        // if needed, stop awake music to let next arrive
        if (config.ForceToPlayAwake)
        {
            // Stopping and zeroing the timer lets the next Update start a clip from the new list
            // at once.
            audiosource.Stop();
            timeLeftToNextLoop = 0f;
        }
        ReadyToPlay = true;
    }

    public void StopPlayer()
    {
        if (audiosource != null)
        {
            ReadyToPlay = false;
            audiosource.Stop();
            timeLeftToNextLoop = 0f;
            // ReadyToPlay is false, so Update idles until SetConfiguration is called again.
            Loops = null;
        }
    }

    public void PlaySoundFx(AudioClip audio)
    {
        fxsource.clip = audio;
        fxsource.Play();
    }

    public void PlayMusic(AudioClip audio)
    {
        audiosource.clip = audio;
        audiosource.Play();
        // Only the low-music mode is left here; a cutscene snapshot stays active.
        if (lowmusic)
        {
            ChangeLowMusic(false);
        }
    }

    public void StopCurrentMusic()
    {
        audiosource.Stop();
        timeLeftToNextLoop = 0f;
    }

    public void ChangeLowMusic(bool isActive)
    {
        if (isActive)
        {
            LowMusic.TransitionTo(.5f);
            this.lowmusic = true;
        }
        else
        {
            UnpausedMixer.TransitionTo(.5f);
            this.lowmusic = false;
        }
    }

    public void ChangeCutscene(bool isActive)
    {
        if (isActive)
        {
            Cutscene.TransitionTo(.5f);
            this.cutscene = true;
        }
        else
        {
            UnpausedMixer.TransitionTo(.5f);
            this.cutscene = false;
        }
    }

    public void ChangeMusicVolume(bool isActive)
    {
        if (isActive)
        {
            // Exposed mixer parameters are in decibels: 0 leaves the level unchanged and -80 is
            // effectively silent.
            MasterMixer.SetFloat("MusicVol", 0f);
        }
        else
        {
            MasterMixer.SetFloat("MusicVol", -80f);
        }
    }

    public void ChangeSoundFxVolume(bool isActive)
    {
        if (isActive)
        {
            MasterMixer.SetFloat("SoundFXVol", 0f);
        }
        else
        {
            MasterMixer.SetFloat("SoundFXVol", -80f);
        }
    }

    public void SetUpFroozenEffect(bool isActive)
    {
        if (isActive)
        {
            FroozenMixer.TransitionTo(.5f);
        }
        else
        {
            // Leaving the frozen effect fades back over one second, twice as long as entering it.
            UnpausedMixer.TransitionTo(1f);
        }
    }

    public void OnPauseGame()
    {
        PausedMixer.TransitionTo(.5f);
    }

    public void OnReloadGame()
    {
        UnpausedMixer.TransitionTo(.5f);
    }
    public void resetTimer()
    {
        // Unlike Update, this adds no frame margin. The new value only counts down once the
        // current track has ended.
        timeLeftToNextLoop = (Random.Range(SilenceMin, SilenceMax + 1) * SilenceFactor);
    }
}
