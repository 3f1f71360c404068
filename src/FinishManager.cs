/*
 * Handles the end-screen buttons. Return sets the level to 1, removes the Finish Zone kept from
 * level 8, plays the play-again timeline, clears the timer and loads Level 1 after 1.5 seconds.
 * Quit hands off to FirstClassManager's fading quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class FinishManager: MonoBehaviour
{
    private AudioManager audioManager;
    private FirstClassManager firstClassManager;
    void Start()
    {
        audioManager = FindAnyObjectByType<AudioManager>();
        firstClassManager = FindAnyObjectByType<FirstClassManager>();
    }

    public void Return()
    {
        audioManager.ButtonClickSound();
        GlobalValue.playerCanJump = false;
        GlobalValue.onPlayerLevel = 1;
        Destroy(GameObject.Find("Finish Zone"));
        GameObject.Find("Play Again Timeline").GetComponent<PlayableDirector>().Play();
        FindAnyObjectByType<FirstClassManager>().TimerClean();
        Invoke("LoadScene", 1.5f);
    }

    void LoadScene()
    {
        // The death count is cleared here, just before the new run's first scene loads.
        GlobalValue.playerDieCount = 0;
        SceneManager.LoadScene("Level " + GlobalValue.onPlayerLevel);
    }

    public void Quit()
    {
        audioManager.ButtonClickSound();
        firstClassManager.QuitGame();
    }
}
