/*
 * Moves a projectile in a straight line and resolves what it touches. Player bullets damage
 * enemies, enemy bullets hurt and knock back the player, any bullet pushes crates, and floors stop
 * bullets with sparks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BulletScript : MonoBehaviour
{
    public Vector3 direction;
    public float speed;
    public float damage;
    public float hitPower;
    public bool hurtsPlayer;
    public GameObject sparksPrefab;
    private float distance;

    void Start()
    {
        transform.rotation = Quaternion.LookRotation(direction);
    }

    void Update()
    {
        transform.position += direction.normalized * speed * Time.deltaTime;
        // Distance counts path length, so the bullet is removed after 50 units whatever its speed.
        distance += speed * Time.deltaTime;
        if (distance >= 50f)
        {
            Destroy(gameObject);
        }
        transform.rotation = Quaternion.LookRotation(direction);
        // Leaving the z band of ±0.5 removes the bullet with a one-second spark effect. Destroy
        // takes effect after the frame, so the bullet's position is still readable here.
        if (Mathf.Abs(gameObject.transform.position.z) > 0.5f)
        {
            Destroy(gameObject);
            GameObject sparks = Instantiate(sparksPrefab);
            sparks.transform.position = transform.position;
            Destroy(sparks, 1f);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Player" && hurtsPlayer)
        {
            PlayerController player = collider.gameObject.GetComponentInParent<PlayerController>();
            if (player.GetHP() == PlayerController.DEAD)
            {
                return;
            }
            player.hurtTime = 0.5f;
            // Knockback points away from the bullet on x and upward. For a player to the bullet's
            // right, (1, 1, 0) times hitPower is added to velocity.
            player.body.velocity += ((player.transform.position.x > transform.position.x ? Vector3.right : Vector3.left) + Vector3.up) * hitPower;
            player.HurtPlayer(damage, "bullet");
            Destroy(gameObject);
        }
        else if (collider.gameObject.tag == "Enemy" && !hurtsPlayer)
        {
            try
            {
                collider.gameObject.GetComponent<EnemyScript>().Hit();
            }
            catch (System.Exception)
            {
                // If calling Hit on the collider's own object throws, the EnemyScript is taken
                // from a parent instead.
                collider.gameObject.GetComponentInParent<EnemyScript>().Hit();
            }
            Destroy(gameObject);
        }
        else if (collider.gameObject.name.Contains("Crate"))
        {
            collider.gameObject.GetComponent<CrateScript>().GetHit();
            // The impulse uses direction unnormalized, so its strength grows with that vector's
            // length.
            collider.gameObject.GetComponent<Rigidbody>().AddForceAtPosition(direction * 3, transform.position, ForceMode.Impulse);
            Destroy(gameObject);
        }
        else if (collider.gameObject.tag == "floor")
        {
            Destroy(gameObject);
            GameObject sparks = Instantiate(sparksPrefab);
            sparks.transform.position = transform.position;
            Destroy(sparks, 1f);
        }
    }
}
