using System;
using UnityEngine;

[Serializable]
public partial class Music : MonoBehaviour
{
    public float currentMusicTime;

    // Use this for initialization
    public virtual void Start()
    {
        // Keeps this object alive across scene loads so the music does not stop.
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    public virtual void Update()
    {
        currentMusicTime = audio.time;
    }

    public virtual void OnLevelWasLoaded(int lvl)
    {
        // Restores the saved playback position after a scene load.
        audio.time = currentMusicTime;
    }
}
