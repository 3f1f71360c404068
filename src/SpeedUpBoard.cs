/*
 * Raises the shared move speed while the player touches the board and lets it decay after they
 * leave, keeping it between 6 and 9.
 */
using UnityEngine;

public class SpeedUpBoard: MonoBehaviour
{
    private bool speedDecrease;

    void Update()
    {
        // Each stay multiplies speed by 1.5, so 6 becomes 9 and this clamp caps further growth;
        // after exit it falls by 0.8 per second, taking 3.75 seconds to go from 9 back to 6.
        GlobalValue.playerMoveSpeed = Mathf.Clamp(GlobalValue.playerMoveSpeed, 6, 9);
        
        if (speedDecrease == true)
        {
            GlobalValue.playerMoveSpeed -= .8f * Time.deltaTime;
        }

        if (GlobalValue.playerMoveSpeed <= 6f)
        {
            GlobalValue.playerMoveSpeed = 6f;
            speedDecrease = false;
        }
    }
    
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            FindAnyObjectByType<AudioManager>().SpeedUp();
        }
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            speedDecrease = false;
            GlobalValue.playerMoveSpeed *= 1.5f;
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            speedDecrease = true;
        }
    }

    public void ChangeSpeedDecrease()
    {
        speedDecrease = false;
    }
}
