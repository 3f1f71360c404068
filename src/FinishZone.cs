/*
 * Drives each level's timeline and the move to the next level. Start picks the timeline named
 * after the current level, and Update stops it once it reaches that level's serialized second and,
 * from level 2 on, enables jumping. When the player enters the zone, the timeline resumes just
 * past that second, jumping is turned off, and two seconds later ChangeLevel loads the next scene.
 * Level 8 also starts FirstClassManager's end sequence, keeps this zone through the load, and can
 * skip its intro after a death.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class FinishZone: MonoBehaviour
{
    /// <summary>
    /// Set once the intro stop has happened, so Update does not stop the timeline again while it
    /// plays on past the same second.
    /// </summary>
    private bool startAnimationFinish = false;
    /// <summary>
    /// Each levelNSecond splits that level's timeline: playback stops there, and the finish part
    /// plays from just after it.
    /// </summary>
    [SerializeField] private float level1Second;
    [SerializeField] private float level2Second;
    [SerializeField] private float level3Second;
    [SerializeField] private float level4Second;
    [SerializeField] private float level5Second;
    [SerializeField] private float level6Second;
    [SerializeField] private float level7Second;
    [SerializeField] private float level8Second;
    private PlayableDirector finish;

    void Start()
    {
        finish = GameObject.Find("Level " + GlobalValue.onPlayerLevel + " Timeline").GetComponent<PlayableDirector>();
    }

    void Update()
    {
        if (finish != null)
        {
            // DeadZone sets the skip flag on a level 8 death. On the reload, the timeline moves
            // straight to the stop point, the Canvas is hidden and the two floor bugs are placed
            // at fixed positions.
            if (finish.time < level8Second && GlobalValue.onPlayerLevel == 8 && GlobalValue.skipLevel8Animation == true)
            {
                finish.time = level8Second;
                GameObject canvas = GameObject.Find("Canvas");

                if (canvas != null)
                {
                    canvas.SetActive(false);
                }

                GameObject bug1 = GameObject.Find("Floor Bug 1");
                GameObject bug2 = GameObject.Find("Floor Bug 2");

                bug1.transform.position = new Vector2(-6.5f, -2.25f);
                bug2.transform.position = new Vector2(-3.5f, 0.5f);
            }
        }

        switch (GlobalValue.onPlayerLevel)
        {
            case 1:
                // Level 1 only stops the timeline and does not enable jumping here.
                if (finish.time >= level1Second && startAnimationFinish == false)
                {
                    AnimationStop();
                }
                break;
            case 2:
                if (finish.time >= level2Second && startAnimationFinish == false)
                {
                    AnimationStop();
                    PlayerCanJump(true);
                }
                break;
            case 3:
                if (finish.time >= level3Second && startAnimationFinish == false)
                {
                    AnimationStop();
                    PlayerCanJump(true);
                }
                break;
            case 4:
                if (finish.time >= level4Second && startAnimationFinish == false)
                {
                    AnimationStop();
                    PlayerCanJump(true);
                }
                break;
            case 5:
                if (finish.time >= level5Second && startAnimationFinish == false)
                {
                    AnimationStop();
                    PlayerCanJump(true);
                }
                break;
            case 6:
                if (finish.time >= level6Second && startAnimationFinish == false)
                {
                    AnimationStop();
                    PlayerCanJump(true);
                }
                break;
            case 7:
                if (finish.time >= level7Second && startAnimationFinish == false)
                {
                    AnimationStop();
                    PlayerCanJump(true);
                }
                break;
            case 8:
                if (finish.time >= level8Second && startAnimationFinish == false)
                {
                    // Level 8 also starts a separate timeline and clears the skip flag, so a later
                    // death sets it afresh.
                    GameObject timeline = GameObject.Find("Object 8 Transform Timeline 1");

                    timeline.GetComponent<PlayableDirector>().Play();
                    AnimationStop();
                    PlayerCanJump(true);
                    GlobalValue.skipLevel8Animation = false;
                }
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            FindAnyObjectByType<AudioManager>().ArriveFinishZone();

            switch (GlobalValue.onPlayerLevel)
            {
                case 1:
                    // Once the intro stop has happened, resuming 0.1 s past the stop point lets
                    // the finish part play on without Update stopping it again; for example, with
                    // level1Second at 4, playback resumes at 4.1.
                    finish.time = level1Second + .1f;
                    break;
                case 2:
                    finish.time = level2Second + .1f;
                    PlayerCanJump(false);
                    break;
                case 3:
                    finish.time = level3Second + .1f;
                    PlayerCanJump(false);
                    break;
                case 4:
                    finish.time = level4Second + .1f;
                    PlayerCanJump(false);
                    break;
                case 5:
                    finish.time = level5Second + .1f;
                    PlayerCanJump(false);
                    break;
                case 6:
                    finish.time = level6Second + .1f;
                    PlayerCanJump(false);
                    break;
                case 7:
                    finish.time = level7Second + .1f;
                    PlayerCanJump(false);
                    break;
                case 8:
                    // The end-sequence coroutine runs on this component, and the Finish Zone
                    // object is kept through the load to level 9; FinishManager.Return destroys it
                    // later.
                    FirstClassManager firstClassManager = FindObjectOfType<FirstClassManager>();
                    StartCoroutine(firstClassManager.GameEnd());
                    DontDestroyOnLoad(GameObject.Find("Finish Zone"));
                    finish.time = level8Second + .1f;
                    PlayerCanJump(false);
                    break;
            }

            finish.Play();
            // The two-second delay gives the finish part time to play before the scene changes.
            Invoke("ChangeLevel", 2f);
        }
    }

    private void ChangeLevel()
    {
        // Level 8 becomes 9 here, which FirstClassManager treats as the results screen: its timer
        // stops and the results text is filled in.
        GlobalValue.onPlayerLevel += 1;
        GlobalValue.playerMoveSpeed = 6f;
        startAnimationFinish = false;
        SceneManager.LoadScene("Level " + GlobalValue.onPlayerLevel);
    }

    private void AnimationStop()
    {
        startAnimationFinish = true;
        finish.Stop();
    }

    void PlayerCanJump(bool canJump)
    {
        GlobalValue.playerCanJump = canJump;
    }
}
