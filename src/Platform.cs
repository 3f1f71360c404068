/*
 * Works as an elevator platform armed by Elveator. While it is armed its light shows green instead
 * of red. Touching it then raises it at moveSpeed up to targetPoint, where it disarms, turns red
 * and stops, playing the platform sound once per ride.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    private bool turnOnElev;
    private bool startMove;
    [SerializeField] private float targetPoint;
    [SerializeField] private float moveSpeed;

    private bool elevPlatformSEPlay;

    private SpriteRenderer redLight;
    private SpriteRenderer greenLight;
    private void Start()
    {
        redLight = GameObject.Find("Red Light").GetComponent<SpriteRenderer>();
        greenLight = GameObject.Find("Green Light").GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (turnOnElev == true)
        {
            redLight.color = new Color(0f, 0f, 0f);
            greenLight.color = new Color(0f, 1f, 0f);
        }
        else
        {
            redLight.color = new Color(1f, 0f, 0f);
            greenLight.color = new Color(0f, 0f, 0f);
        }

        if (startMove == true)
        {
            if (elevPlatformSEPlay == false)
            {
                FindAnyObjectByType<AudioManager>().ElevatorPlatform();
                elevPlatformSEPlay = true;
            }

            // Clamping between the current y and targetPoint stops the platform from moving down
            // and from overshooting the target within one frame.
            transform.position = new Vector3(transform.position.x, Mathf.Clamp(transform.position.y + moveSpeed * Time.deltaTime, transform.position.y, targetPoint));

            if (transform.position.y >= targetPoint)
            {
                elevPlatformSEPlay = false;
                startMove = false;
                turnOnElev = false;
                redLight.color = new Color(1f, 0f, 0f);

                // Snapping exactly to targetPoint leaves the platform resting at the stop height.
                transform.position = new Vector2(transform.position.x, targetPoint);
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Contact starts the ride only when the platform is armed, so touching it before the
        // switch does nothing.
        if (other.gameObject.CompareTag("Player") && turnOnElev == true)
        {
            startMove = true;
        }
    }

    public void TurnOnElev()
    {
        turnOnElev = true;
    }
}
