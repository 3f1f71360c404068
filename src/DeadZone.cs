/*
 * Kills the player on contact: resets speed, key and level 8 state, counts the death, plays the
 * death sound and has FirstClassManager fade and reload the current level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeadZone : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            GlobalValue.playerMoveSpeed = 6f;

            if (GlobalValue.onPlayerLevel == 8)
            {
                FindAnyObjectByType<SpeedUpBoard>().ChangeSpeedDecrease();
                // Lets the reloaded level 8 skip past its intro timeline in FinishZone.
                GlobalValue.skipLevel8Animation = true;
            }

            FindAnyObjectByType<AudioManager>().playerDie();

            GlobalValue.playerHadKey = false;
            GlobalValue.playerDieCount += 1;
            FindAnyObjectByType<FirstClassManager>().ReloadLevel();
            Destroy(other.gameObject);
        }
    }
}
