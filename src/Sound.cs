/*
 * A serializable pairing of a name and an AudioClip, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;

    public AudioClip clip;
}
