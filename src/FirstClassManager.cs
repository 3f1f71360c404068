/*
 * Runs the game's persistent shell: pause and settings state, mute toggles, the run timer, scene
 * fades and level loading. Awake keeps the pause menu, setting menu, fade overlay and Manager
 * Script objects across scene loads, and Start hides both menus. Update applies the mute flags,
 * handles Escape and time scale, advances the timer on levels 1 to 8 and fills in the results on
 * level 9. Scene changes go through coroutines that fade in, load or quit after one second, then
 * fade out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Playables;


public class FirstClassManager: MonoBehaviour
{
    private bool muteBGM;
    private bool muteSE;

    [SerializeField] private Image BGMImage;
    [SerializeField] private Image SEImage;

    /// <summary>
    /// Set true only in ReloadLevelIEnumerator and false in QuitGame; Escape is ignored while it is
    /// false.
    /// </summary>
    private bool canOpenPauseMenu;

    private bool openPauseMenu;
    private GameObject pauseMenu;

    private bool openSettingMenu;
    private GameObject settingMenu;

    private GameObject sceneLoadFade;
    private CanvasGroup sceneLoadFadeCG;

    [SerializeField] private AudioSource BGMPlayer;
    [SerializeField] private AudioSource SEPlayer;

    private int minutes;
    private int seconds;
    private int milliseconds;
    private float elapsedTime;

    private void Awake()
    {
        pauseMenu = GameObject.Find("Pause Menu");
        settingMenu = GameObject.Find("Setting Menu");
        sceneLoadFade = GameObject.Find("Scene Load Fade");
        sceneLoadFadeCG = sceneLoadFade.GetComponent<CanvasGroup>();

        DontDestroyOnLoad(pauseMenu);
        DontDestroyOnLoad(settingMenu);
        DontDestroyOnLoad(sceneLoadFade);
        DontDestroyOnLoad(GameObject.Find("Manager Script"));
    }

    void Start()
    {
        pauseMenu.SetActive(false);
        settingMenu.SetActive(false);
    }

    void Update()
    {
        BGMImage.enabled = muteBGM;
        SEImage.enabled = muteSE;

        BGMPlayer.mute = muteBGM;
        SEPlayer.mute = muteSE;

        // Escape toggles pause only while pausing is allowed, the setting menu is closed and the
        // level 9 results are not showing; the open sound is skipped when the effect volume is
        // zero.
        if (Input.GetKeyDown(KeyCode.Escape) && canOpenPauseMenu == true && openSettingMenu == false && GlobalValue.onPlayerLevel != 9)
        {
            if (SEPlayer.volume != 0)
            {
                FindAnyObjectByType<AudioManager>().PauseUIOpen();
            }

            openPauseMenu = !openPauseMenu;
            pauseMenu.SetActive(!pauseMenu.activeSelf);
        }

        // Time scale is reapplied each frame from the flag, so PauseMenuClose unpauses on the next
        // frame just by clearing it.
        if (openPauseMenu == true)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }


        if (GlobalValue.onPlayerLevel >= 1 && GlobalValue.onPlayerLevel <= 8)
        {
            // Unscaled time keeps the timer running while the game is paused.
            elapsedTime += Time.unscaledDeltaTime;

            // For elapsedTime 61.5: minutes 1, seconds 1, milliseconds 500.
            minutes = Mathf.FloorToInt(elapsedTime / 60);
            seconds = Mathf.FloorToInt(elapsedTime % 60);
            milliseconds = Mathf.FloorToInt((elapsedTime * 1000) % 1000);
        }

        if (GlobalValue.onPlayerLevel == 9)
        {
            TextMeshProUGUI dieCount = GameObject.Find("Player Dies Count").GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI timer = GameObject.Find("Timer").GetComponent<TextMeshProUGUI>();

            // Zero deaths shows a perfect message, one to three an amber count ("ball" for one),
            // and more a red count.
            if (GlobalValue.playerDieCount == 0)
            {
                dieCount.text = "<color=#00FF80>Perfect !</color>";
            }
            else if (GlobalValue.playerDieCount >= 1 && GlobalValue.playerDieCount <= 3)
            {
                string ball = GlobalValue.playerDieCount == 1 ? "ball" : "balls";
                dieCount.text = "You used <color=#FFC000>" + GlobalValue.playerDieCount + "</color> " + ball + "!";
            }
            else
            {
                dieCount.text = "You used <color=#FF0000>" + GlobalValue.playerDieCount + "</color> " + "balls!";
            }

            // Minutes and seconds are printed without zero padding, milliseconds with three digits,
            // e.g. "2 : 5 . 078".
            timer.text = "Total time spent: " + minutes + " : " + seconds + " . " + milliseconds.ToString("000");
        }
    }

    public void BGMMuted()
    {
        muteBGM = !muteBGM;
    }

    public void SEMuted()
    {
        muteSE = !muteSE;
    }

    public void PauseMenuClose()
    {
        openPauseMenu = false;
    }

    public void OpenSettingMenu()
    {
        openSettingMenu = true;
    }

    public void CloseSettingMenu()
    {
        openSettingMenu = false;
    }

    public void QuitGame()
    {
        openPauseMenu = false;
        canOpenPauseMenu = false;
        pauseMenu.SetActive(false);

        StartCoroutine(QuitFadeLoadIEnumerator());
    }

    IEnumerator QuitFadeLoadIEnumerator()
    {
        // The fade runs as its own coroutine, so the one-second wait overlaps it.
        StartCoroutine(FadeIn());

        yield return new WaitForSeconds(1f);

        Application.Quit();
    }

    public void LoadLevel()
    {
        GlobalValue.onPlayerLevel++;
        StartCoroutine(ReloadLevelIEnumerator());
    }

    public void ReloadLevel()
    {
        StartCoroutine(ReloadLevelIEnumerator());
    }

    IEnumerator ReloadLevelIEnumerator()
    {
        StartCoroutine(FadeIn());

        yield return new WaitForSeconds(1f);

        // The overlay was kept across loads in Awake, so the FadeOut started after the load
        // reveals the new scene.
        SceneManager.LoadScene("Level " + GlobalValue.onPlayerLevel);

        StartCoroutine(FadeOut());
        canOpenPauseMenu = true;
    }

    IEnumerator FadeIn()
    {
        sceneLoadFadeCG.blocksRaycasts = true;

        // Lerp(0, 1, deltaTime) equals deltaTime, so at 60 frames per second alpha rises by about
        // 0.0167 per frame and is opaque after about a second; blocking raycasts stops clicks on
        // the UI beneath during the fade.
        while (sceneLoadFadeCG.alpha < 1)
        {
            sceneLoadFadeCG.alpha += Mathf.Lerp(0f, 1f, Time.deltaTime);
            if (sceneLoadFadeCG.alpha >= 1)
            {
                break;
            }
            yield return null;
        }
    }

    IEnumerator FadeOut()
    {
        while (sceneLoadFadeCG.alpha > 0)
        {
            sceneLoadFadeCG.alpha -= Mathf.Lerp(0f, 1f, Time.deltaTime);
            yield return null;
            if (sceneLoadFadeCG.alpha <= 0)
            {
                break;
            }
        }
        // Input through the overlay is allowed again only once it is fully transparent.
        sceneLoadFadeCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Started by FinishZone on level 8: the 2.5-second fade covers the two-second wait before
    /// level 9 loads, then the view fades out and the Level 9 Timeline plays a second later.
    /// </summary>
    public IEnumerator GameEnd()
    {
        StartCoroutine(FadeIn());
        yield return new WaitForSeconds(2.5f);
        StartCoroutine(FadeOut());
        yield return new WaitForSeconds(1f);
        GameObject.Find("Level 9 Timeline").GetComponent<PlayableDirector>().Play();
    }

    /// <summary>
    /// Called by FinishManager.Return so the next run's timer starts from zero.
    /// </summary>
    public void TimerClean()
    {
        elapsedTime = 0f;
    }
}
