/*
 * Makes the key bob in place until the player touches it and then trail behind the player; once
 * LockerDoor marks it used, Update no longer moves it.
 */
using UnityEngine;

public class Key: MonoBehaviour
{
    private bool keyUsed = false;
    [SerializeField] private float setY;
    private bool getKeySEPlay;
    GameObject player;

    void Start()
    {
        player = GameObject.Find("Player");
    }

    void Update()
    {
        if (keyUsed == false)
        {
            if (GlobalValue.playerHadKey && player != null)
            {
                if (getKeySEPlay == false)
                {
                    FindAnyObjectByType<AudioManager>().GetKey();
                    getKeySEPlay = true;
                }

                // Each frame moves the key a 3 × frame-time share of the way toward a point 1.25
                // units left of the player, so it eases along behind.
                transform.position = Vector2.Lerp(transform.position, player.transform.position + new Vector3(-1.25f, 0), 3 * Time.deltaTime);
            }
            else
            {
                // Clearing the flag lets the pickup sound play again if the key is picked up anew.
                getKeySEPlay = false;
                // PingPong keeps y between setY and setY + 0.5.
                transform.position = new Vector3(transform.position.x, Mathf.PingPong(Time.time, .5f) + setY);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            if (GlobalValue.playerHadKey == false)
            {
                GlobalValue.playerHadKey = true;
            }
        }
    }

    public void KeyUsed()
    {
        keyUsed = true;
    }
}
