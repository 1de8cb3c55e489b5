/*
 * Holds the state shared by enemy types and the damage and death handling they inherit. Hit starts
 * HitCoroutine, which takes one HP and flashes the meshes red. BasicEnemyScript's Update calls Die
 * once HPleft reaches zero. Die counts the kill on the Map object's MapBuilderScript, turns the
 * body into a ragdoll and runs Death to fade out and remove the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyScript : MonoBehaviour
{
    protected EnemyState state;
    public bool isAngry;
    protected GameObject target;
    public Animator anim;
    public float speed;
    public float turnSpeed;
    public TriggerDetectorScript floorDetector;
    public TriggerDetectorScript wallDetector;
    public Rigidbody body;
    public int HPleft;
    protected bool isDead;
    public AudioSource shot;
    public List<Rigidbody> bodyParts;

    public virtual void GetAngry(bool angry, GameObject target) { }

    public void Hit()
    {
        StartCoroutine(HitCoroutine());
    }

    public void Die()
    {
        if (isDead)
        {
            return;
        }
        GameObject.Find("Map").GetComponent<MapBuilderScript>().enemiesKilled++;
        isDead = true;

        anim.enabled = false;
        anim.GetComponent<Collider>().enabled = false;

        // With the animator off, each listed part becomes a physics body with a solid collider, so
        // the corpse falls freely.
        foreach (var item in bodyParts)
        {
            item.isKinematic = false;
            if (item.GetComponent<Collider>() != null)
            {
                item.GetComponent<Collider>().isTrigger = false;
            }
        }
        // Destroys the Rigidbody in the last list entry, so bodyParts needs at least one element.
        Destroy(bodyParts[bodyParts.Count - 1]);
        // Stops any running flash or turn so it cannot recolor or rotate the body during Death.
        StopAllCoroutines();
        StartCoroutine(Death());
    }

    public IEnumerator Death()
    {
        SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var item in renderers)
        {
            item.material.color = new Color(1, 1, 1, 1);
        }
        yield return new WaitForSeconds(0.5f);
        foreach (var item in renderers)
        {
            StandardShaderUtils.ChangeRenderMode(item.material, StandardShaderUtils.BlendMode.Fade);
        }
        // Alpha drops by 2 per second, so the fade takes about half a second after the 0.5 s white
        // pause. Only the first renderer's alpha ends the loop.
        while (renderers[0].material.color.a > 0)
        {
            foreach (var item in renderers)
            {
                item.material.color = new Color(item.material.color.r, item.material.color.g, item.material.color.b, item.material.color.a - Time.deltaTime * 2);
            }
            yield return new WaitForEndOfFrame();
        }
        Destroy(gameObject);
    }

    public IEnumerator HitCoroutine()
    {
        HPleft--;
        SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        // Green and blue fall at 5 per second to 0, then rise back to 1, about 0.2 s each way,
        // which shows a red flash. Only the first renderer is checked.
        while (renderers[0].material.color.b > 0)
        {
            foreach (var item in renderers)
            {
                item.material.color = new Color(item.material.color.r, item.material.color.g - Time.deltaTime * 5, item.material.color.b - Time.deltaTime * 5);
            }
            yield return new WaitForEndOfFrame();
        }
        while (renderers[0].material.color.b < 1)
        {
            foreach (var item in renderers)
            {
                item.material.color = new Color(item.material.color.r, item.material.color.g + Time.deltaTime * 5, item.material.color.b + Time.deltaTime * 5);
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
