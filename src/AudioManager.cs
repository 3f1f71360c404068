/*
 * Plays the game's music and one-shot sound effects, with both volumes set from two UI sliders.
 * Awake finds the sliders by object name, and each frame Update copies their values into the two
 * audio sources and the percentage labels. Other scripts reach this component with
 * FindAnyObjectByType and call its public methods, each of which plays one assigned clip through
 * the shared effect source.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class AudioManager: MonoBehaviour
{
    private bool volumeChanged;

    private Slider BGMSlider;
    private Slider SESlider;

    public AudioClip BGM;
    public AudioClip buttonClick;
    public AudioClip cancel;
    public AudioClip jump;
    public AudioClip die;
    public AudioClip unlockDoor;
    public AudioClip getKey;
    public AudioClip speedUp;
    public AudioClip arriveFinishZone;
    public AudioClip elevButton;
    public AudioClip elevPlatform;
    public AudioClip pauseUIOpen;

    [SerializeField] private AudioSource musicPlayer;
    [SerializeField] private AudioSource soundEffectPlayer;
    [SerializeField] private TextMeshProUGUI BGMText;
    [SerializeField] private TextMeshProUGUI SEText;

    private void Awake()
    {
        // The sliders are found by exact object name, so renaming either slider object breaks this
        // link.
        BGMSlider = GameObject.Find("BGM Slider").GetComponent<Slider>();
        SESlider = GameObject.Find("SE Slider").GetComponent<Slider>();
    }

    void Update()
    {
        // Slider values are read as percentages: a value of 75 gives a volume of 0.75 and the
        // label "75%".
        musicPlayer.volume = BGMSlider.value / 100f;
        soundEffectPlayer.volume = SESlider.value / 100f;

        BGMText.text = BGMSlider.value.ToString() + "%";
        SEText.text = SESlider.value.ToString() + "%";

        // After VolumeChanged sets the flag, the next release of the left mouse button plays one
        // click and clears the flag, so a run of volume changes gives one sound.
        if (volumeChanged && Input.GetMouseButtonUp(0))
        {
            ButtonClickSound();
            volumeChanged = false;
        }
    }

    public void ButtonClickSound()
    {
        SEPlayer(buttonClick);
    }

    public void CancelSound()
    {
        SEPlayer(cancel);
    }

    public void playerJump()
    {
        SEPlayer(jump);
    }

    public void playerDie()
    {
        SEPlayer(die);
    }

    public void UnlockDoor()
    {
        SEPlayer(unlockDoor);
    }

    public void GetKey()
    {
        SEPlayer(getKey);
    }

    public void SpeedUp()
    {
        SEPlayer(speedUp);
    }

    public void ArriveFinishZone()
    {
        SEPlayer(arriveFinishZone);
    }

    public void ElevatorButton()
    {
        SEPlayer(elevButton);
    }

    public void ElevatorPlatform()
    {
        SEPlayer(elevPlatform);
    }

    public void PauseUIOpen()
    {
        SEPlayer(pauseUIOpen);
    }

    void SEPlayer(AudioClip SE)
    {
        // PlayOneShot lets effects overlap on the one source, and each effect uses that source's
        // current volume.
        soundEffectPlayer.PlayOneShot(SE);
    }

    public void VolumeChanged()
    {
        volumeChanged = true;
    }
}
