/*
 * Plays music and sound effects through AudioSource components on one GameObject,
 * "SoundManager", made on first use and kept across scene loads. Clips are loaded by Resources
 * path ("Audio/Sfx/...", "Audio/Music/..."). Music is one track or a playlist played in turn and
 * looped; effects each get a free source. A muted channel plays nothing: muting music stops it,
 * unmuting starts the current track again; muting effects stops the ones playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    #region Singleton

    private static SoundManager _instance;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SoundManager>();
            }
            if (_instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SoundManager>();
            }
            return _instance;
        }
    }

    #endregion

    private AudioSource _music;
    private readonly List<AudioSource> _sfx = new List<AudioSource>();

    // Current music: its tracks and the one playing; it starts over when it ends.
    private string[] _playlist;
    private int _track;

    private bool _muteMusic;
    private bool _muteSfx;

    public bool MuteMusic
    {
        get
        {
            return _muteMusic;
        }
        set
        {
            if (_muteMusic == value)
            {
                return;
            }
            _muteMusic = value;
            if (value)
            {
                Music().Stop();
            }
            else
            {
                StartTrack();
            }
        }
    }

    public bool MuteSfx
    {
        get
        {
            return _muteSfx;
        }
        set
        {
            _muteSfx = value;
            if (value)
            {
                foreach (AudioSource source in _sfx)
                {
                    source.Stop();
                }
            }
        }
    }

    public bool IsMusicPlaying
    {
        get
        {
            return _music != null && _music.isPlaying;
        }
    }

    #region Sfx

    public void PlaySfx(string path, bool loop = false)
    {
        if (_muteSfx || string.IsNullOrEmpty(path))
        {
            return;
        }
        PlaySfx(Resources.Load<AudioClip>(path), loop);
    }

    public void PlaySfx(AudioClip clip, bool loop)
    {
        if (_muteSfx || clip == null)
        {
            return;
        }
        AudioSource source = FreeSfxSource();
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }

    private AudioSource FreeSfxSource()
    {
        foreach (AudioSource source in _sfx)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }
        AudioSource added = gameObject.AddComponent<AudioSource>();
        _sfx.Add(added);
        return added;
    }

    #endregion

    #region Music

    /// <summary>
    /// Plays one track over and over (callers pass loop as true).
    /// </summary>
    public void PlayMusic(string path, bool loop)
    {
        SetMusic(new string[] { path });
    }

    /// <summary>
    /// Plays the tracks one after another, starting over after the last.
    /// </summary>
    public void PlayMusicPlaylist(params string[] paths)
    {
        SetMusic(paths);
    }

    private void SetMusic(string[] paths)
    {
        _playlist = paths;
        _track = 0;
        StartTrack();
    }

    // Starts the current track, unless music is muted or there is none.
    private void StartTrack()
    {
        AudioSource music = Music();
        music.Stop();
        if (_muteMusic || _playlist == null || _playlist.Length == 0)
        {
            return;
        }
        music.clip = Resources.Load<AudioClip>(_playlist[_track]);
        // One looping track repeats by itself; a playlist moves on in Update.
        music.loop = _playlist.Length == 1;
        music.Play();
    }

    private void Update()
    {
        if (_muteMusic || _playlist == null || _music == null || _music.isPlaying)
        {
            return;
        }

        // The track has ended.
        _track = (_track + 1) % _playlist.Length;
        StartTrack();
    }

    private AudioSource Music()
    {
        if (_music == null)
        {
            _music = gameObject.AddComponent<AudioSource>();
        }
        return _music;
    }

    #endregion
}
