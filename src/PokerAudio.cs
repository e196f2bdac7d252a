/*
 * Plays game sounds through the AudioSource on the same object: a random success or fail clip when
 * the neighbouring PokerGameManager raises Success or Failure, and a roll clip picked by dice
 * count and openness.
 */
using NetworkingTools;
using UnityEngine;

public class PokerAudio : MonoBehaviour {
    public AudioClip[] FailSound;
    public AudioClip[] SuccessSound;
    public AudioClip[] RollOpen;
    public AudioClip[] RollClosed;
    private AudioSource audios;

    // Start is called before the first frame update
    void Start() {
        audios = GetComponent<AudioSource>();
        var gm = GetComponent<PokerGameManager>();
        gm.Success += PlaySuccessSound;
        gm.Failure += PlayFailSound;
    }

    public void RollDice(bool open, int number) {
        AudioClip[] options = open ? RollOpen : RollClosed;

        if (number <= 0) {
            return;
        }
        // Clip i is the sound for i+1 dice; with 3 clips, a roll of 5 dice uses the last clip.
        int index = number <= options.Length ? number - 1 : options.Length - 1;
        audios.PlayOneShot(options[index]);
    }

    public void PlaySuccessSound() {
        PlayRandom(SuccessSound);
    }

    public void PlayFailSound() {
        PlayRandom(FailSound);
    }

    private void PlayRandom(AudioClip[] options, float volume = 1.0f) {
        audios.volume = volume;
        audios.PlayOneShot(options[Random.Range(0, options.Length)]);
    }
}
