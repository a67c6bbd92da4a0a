/*
 * Relays note names through a static event to subscribed instances, which play the matching clip
 * once on a shared AudioSource or log that the note is unknown.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SoundKeyManager : MonoBehaviour
{
    public List<AudioClip> sounds;
    public AudioSource audioObjectPrefab;
    public AudioSource audioSource;
    public delegate void KeyPlayRequest(string _note);
    public static event KeyPlayRequest onPlayRequested;
    Dictionary<string, AudioSource> _audioSources;
    Dictionary<string, AudioClip> _audioClips;

    void Start()
    {
    }

    /// <summary>
    /// Static entry point; with no subscriber the request is silently dropped.
    /// </summary>
    public static void play(string _note)
    {
        if (onPlayRequested != null)
        {
            onPlayRequested(_note);
        }
    }

    public void playKey(string _note)
    {
        //If the note exists in dictionary, the associated audio clip will be played
        if (_audioClips.ContainsKey(_note))
            audioSource.PlayOneShot(_audioClips[_note]);
        else
            Debug.Log(_note + " does not exist");
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static event holds no handler of a destroyed instance.
        SoundKeyManager.onPlayRequested -= playKey;
    }
}
