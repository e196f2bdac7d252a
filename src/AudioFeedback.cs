/*
 * Plays a random clip from one of four clip arrays through the AudioSource on the same object;
 * Start must run before any Play method.
 */
using UnityEngine;

public class AudioFeedback : MonoBehaviour {
    private AudioSource audios;
    public AudioClip[] knor;
    public AudioClip[] cardSound;
    public AudioClip[] selectRow;
    public AudioClip[] shuffle;

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so every index can be picked; an
    /// empty array throws.
    /// </summary>
    AudioClip SelectRandom(AudioClip[] sounds) {
        return sounds[Random.Range(0, sounds.Length)];
    }

    public void PlayKnor() {
        audios.PlayOneShot(SelectRandom(knor));
    }

    public void PlayCardSound() {
        audios.PlayOneShot(SelectRandom(cardSound));
    }

    public void PlayRowSelect() {
        audios.PlayOneShot(SelectRandom(selectRow));
    }

    public void PlayShuffle() {
        audios.PlayOneShot(SelectRandom(shuffle));
    }

    void Start() {
        audios = GetComponent<AudioSource>();
    }

}
