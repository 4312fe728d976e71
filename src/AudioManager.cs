/*
 * Plays audio clips on one AudioManager that is created on first use and kept across scene loads;
 * each track gets its own AudioSource on that object. Play records a track with a new GUID and its
 * path, then starts Run, which waits out the delay, plays the clip and removes and destroys the
 * source once playback ends. Stop removes the matching tracks from m_tracks and destroys their
 * sources. Run checks whether its track is still listed before it starts and again on every frame,
 * so stopping a track ends its coroutine too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips from Resources by path. Effects stop by path; PlayMusic returns an id to stop by.
/// </summary>
public class AudioManager : MonoBehaviour
{
    class Track
    {
        public string id;
        public string path;
        public AudioSource source;
    }

    static AudioManager m_instance;
    List<Track> m_tracks = new List<Track>();

    public static AudioManager Instance
    {
        get
        {
            // The first access builds the object, and DontDestroyOnLoad keeps this one instance
            // alive through Player.LoadScene calls.
            if (m_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    public void PlaySoundEffect(string path, float volume = 1, float delay = 0)
    {
        Play(Resources.Load<AudioClip>(path), path, volume, delay, false);
    }

    public void PlaySoundEffect(AudioClip clip, float volume = 1, float delay = 0)
    {
        Play(clip, clip ? clip.name : null, volume, delay, false);
    }

    public string PlayMusic(string path, float volume = 1, bool loop = false)
    {
        return Play(Resources.Load<AudioClip>(path), path, volume, 0, loop);
    }

    public string PlayMusic(AudioClip clip, float volume = 1, bool loop = false)
    {
        return Play(clip, clip ? clip.name : null, volume, 0, loop);
    }

    public void StopSoundEffect(string path)
    {
        // This stops every track with this path, looping music included; for clip-based plays the
        // path is the clip's name.
        Stop(t => t.path == path);
    }

    public void StopMusicByPath(string path)
    {
        Stop(t => t.path == path);
    }

    public void StopMusicByGUID(string id)
    {
        Stop(t => t.id == id);
    }

    // The id is returned even for a missing clip, which plays nothing.
    string Play(AudioClip clip, string path, float volume, float delay, bool loop)
    {
        Track track = new Track { id = Guid.NewGuid().ToString(), path = path };
        if (clip == null) return track.id;
        track.source = gameObject.AddComponent<AudioSource>();
        track.source.clip = clip;
        track.source.volume = volume;
        track.source.loop = loop;
        m_tracks.Add(track);
        StartCoroutine(Run(track, delay));
        return track.id;
    }

    IEnumerator Run(Track track, float delay)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);
        // A sound stopped during its delay never starts.
        if (!m_tracks.Contains(track)) yield break;
        track.source.Play();
        while (m_tracks.Contains(track) && track.source.isPlaying) yield return null;
        // Remove returns false when Stop has already removed the track and destroyed its source,
        // so a source is destroyed only once.
        if (m_tracks.Remove(track)) Destroy(track.source);
    }

    void Stop(Predicate<Track> match)
    {
        // FindAll returns a separate list, so removing from m_tracks inside this loop does not
        // change the list being looped over.
        foreach (Track track in m_tracks.FindAll(match))
        {
            m_tracks.Remove(track);
            track.source.Stop();
            Destroy(track.source);
        }
    }
}
