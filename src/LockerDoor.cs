/*
 * Makes a locked door open when the player bumps into it while holding the key. The collision uses
 * up the key and marks it used. Update then schedules the unlock sound a second later and runs
 * UnlockProcess, which moves the key to the door, fades both sprites and destroys them.
 */
using System.Collections;
using UnityEngine;

public class LockerDoor : MonoBehaviour
{
    private bool playerUnlockDoor = false;

    private bool unlockSEPlay;

    private float colorAlpha = 1f;

    private SpriteRenderer keySpr;
    private SpriteRenderer lockerDoorSpr;

    private void Start()
    {
        keySpr = GameObject.Find("Key").GetComponent<SpriteRenderer>();
        lockerDoorSpr = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (playerUnlockDoor == true)
        {
            if (unlockSEPlay == false)
            {
                Invoke("UnlockSEPlay", 1f);
                unlockSEPlay = true;
            }

            // A new UnlockProcess starts on every frame while the flag is set, so the key takes
            // one more lerp step each frame, and a second later each run lowers the alpha once
            // more.
            StartCoroutine(UnlockProcess());
        }
    }
    
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player") && GlobalValue.playerHadKey == true)
        {
            playerUnlockDoor = true;
            GlobalValue.playerHadKey = false;
            keySpr.gameObject.GetComponent<Key>().KeyUsed();
        }
    }

    IEnumerator UnlockProcess()
    {
        // With its collider off, the moving key cannot set playerHadKey again.
        keySpr.gameObject.GetComponent<PolygonCollider2D>().enabled = false;

        keySpr.gameObject.transform.position = Vector2.Lerp(keySpr.gameObject.transform.position, transform.position, 3 * Time.deltaTime);
        yield return new WaitForSeconds(1f);

        colorProcess();
        yield return new WaitForSeconds(1f);

        Destroy(keySpr.gameObject);
        Destroy(lockerDoorSpr.gameObject);
    }

    void colorProcess()
    {
        // Alpha drops by the frame time on each call and is clamped to the range 0 to 1.
        colorAlpha = Mathf.Clamp01(colorAlpha - 1 * Time.deltaTime);
        keySpr.color = new Color(keySpr.color.r, keySpr.color.g, keySpr.color.b, colorAlpha);
        lockerDoorSpr.color = new Color(lockerDoorSpr.color.r, lockerDoorSpr.color.g, lockerDoorSpr.color.b, colorAlpha);
    }

    void UnlockSEPlay()
    {
        FindAnyObjectByType<AudioManager>().UnlockDoor();
    }
}
