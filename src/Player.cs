/*
 * Moves the player sideways from input at the shared speed, and jumps when the player is on the
 * floor and jumping is allowed.
 */
using UnityEngine;

public class Player: MonoBehaviour
{
    private bool onFloor;
    private Rigidbody2D playerRig;
    [SerializeField] private float jumpForce;

    void Start()
    {
        playerRig = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        playerRig.velocity = new Vector2(GlobalValue.playerMoveSpeed * Input.GetAxis("Horizontal"), playerRig.velocity.y);
    }

    void Update()
    {
        // A 0.45 × 0.1 box half a unit below the center, checked only against layer 8 (mask 1 <<
        // 8), decides whether the player is on the floor.
        onFloor = Physics2D.OverlapBox(transform.position + new Vector3(0, -.5f), new Vector2(.45f, .1f), 0, 1 << 8);

        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.Space))
        {
            if (onFloor == true && GlobalValue.playerCanJump == true)
            {
                FindAnyObjectByType<AudioManager>().playerJump();
                playerRig.velocity = Vector2.up * jumpForce;
            }
        }
    }
}
