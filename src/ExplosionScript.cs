/*
 * Acts as the blast zone of an exploding crate. It does nothing until CrateScript sets isExploded,
 * then kills the player and enemies and breaks crates that enter it.
 */
using UnityEngine;

public class ExplosionScript : MonoBehaviour
{
    public bool isExploded;

    void OnTriggerEnter(Collider collider)
    {
        if (!isExploded)
        {
            return;
        }
        if (collider.gameObject.tag == "Player")
        {
            collider.gameObject.GetComponentInParent<PlayerController>().Die("exlopsion");
        }
        else if (collider.gameObject.tag == "Enemy")
        {
            // EnemyScript may be on the collider's own object or on a parent. If the first lookup
            // throws, the parent search is tried.
            try
            {
                collider.gameObject.GetComponent<EnemyScript>().Die();
            }
            catch(System.Exception)
            {
                collider.gameObject.GetComponentInParent<EnemyScript>().Die();
            }
        }
        else if(collider.gameObject.name.Contains("Crate"))
        {
            // Lowers HP a long way below zero, so the hit breaks the crate.
            collider.gameObject.GetComponent<CrateScript>().HP -= 1488;
            // The crate's own type decides how it breaks, so a TNT crate caught in the blast
            // explodes too and passes the chain on.
            collider.gameObject.GetComponent<CrateScript>().GetHit();
        }
    }
}
