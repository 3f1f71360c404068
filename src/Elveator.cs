/*
 * Acts as a one-use switch: on player contact it plays the button sound, arms the elevator
 * Platform and destroys itself.
 */
using UnityEngine;

public class Elveator: MonoBehaviour
{
    private Platform platform;
    void Start()
    {
        platform = FindAnyObjectByType<Platform>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            FindAnyObjectByType<AudioManager>().ElevatorButton();
            platform.TurnOnElev();
            Destroy(gameObject);
        }
    }
}
