/*
 * Makes a pickup bob on a sine wave and spin, then applies its effect when a Player-tagged
 * collider touches it. The PlayerController is looked up on the parent of the touching collider.
 * After a coin, key or heal takes effect, the pickup plays the player's pickup sound and destroys
 * itself.
 */
using UnityEngine;

public class PickupScript : MonoBehaviour {
    private float startPosition;
    public PickupType type;
    public float amount;
    public float AmpCoef;
    public float freqCoef;
    public float rotationSpeed;

    void Start()
    {
        startPosition = transform.position.y;
    }

    void Update()
    {
        // Worked example: with AmpCoef 0.2 and freqCoef 2, y swings 0.2 above and below the start
        // height, one cycle per π seconds. Assigning a Vector2 also sets z to 0.
        transform.position = new Vector2(transform.position.x, startPosition + Mathf.Sin(Time.time * freqCoef) * AmpCoef);
        transform.Rotate(new Vector3(0.0f, rotationSpeed * Time.deltaTime, 0.0f));
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag != "Player")
        {
            return;
        }

        switch (type)
        {
            case PickupType.Coin:
                other.transform.parent.gameObject.GetComponent<PlayerController>().AddCoin();
                break;
            case PickupType.Key:
                // The key looks up the exit by its instantiated name "Exit(Clone)" and turns on
                // its portal.
                GameObject.Find("Exit(Clone)").GetComponent<ExitScript>().portal.SetActive(true);
                other.transform.parent.gameObject.GetComponent<PlayerController>().hasKey = true;
                other.transform.parent.gameObject.GetComponent<PlayerController>().map.gotKey(true);
                break;
            case PickupType.HP:
                var player = other.transform.parent.gameObject.GetComponent<PlayerController>();
                if (player.GetHP() == 100.0f)
                {
                    // A heal at exactly 100 HP returns before the sound and Destroy, so the pickup
                    // stays for later.
                    return;
                }
                // A negative amount passed to HurtPlayer is how the heal is applied.
                other.transform.parent.gameObject.GetComponent<PlayerController>().HurtPlayer(-amount, "heal");
                break;
        }
        other.transform.parent.gameObject.GetComponent<PlayerController>().audioPickup.Play();
        Destroy(gameObject);
    }
}
