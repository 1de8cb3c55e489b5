/*
 * Moves a row of blocks as one unit along z when the player comes near. FillMovableBlock is called
 * once per block, and the call with isLast set centres this object on the row and adds a trigger
 * collider. Entering or leaving the trigger starts Move, which slides every block toward z 1 while
 * the player is inside and back toward z 0 once they leave. isCRRunning keeps only one Move
 * running, and because the loop rereads isPlayerIn each frame, a running move turns around on its
 * own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingBlockScript : MovementScript
{
    private const float halfBlock = 0.5f;
    private bool isPlayerIn = false;
    private bool isCRRunning = false;
    public float vol;
    private List<GameObject> movs = new List<GameObject>();


    void Start()
    {
        waitTime = 0.5f;
    }

    /// <summary>
    /// Only the first block's sound gets the volume, because Move plays only movs[0]'s sound.
    /// </summary>
    public void FillMovableBlock(GameObject block, bool isLast)
    {
        movs.Add(block);
        if (movs.Count == 1)
        {
            movs[0].GetComponent<SmartBlockScript>().movBlock.volume = vol;
        }
        if (isLast)
        {
            // For an even count there is no single middle block, so this takes block count/2 and
            // moves half a block left. With four blocks that is index 2, shifted by 0.5.
            if (movs.Count % 2 == 0)
            {
                transform.position = new Vector3(movs[movs.Count / 2].transform.position.x - halfBlock,
                    movs[movs.Count / 2].transform.position.y);
            }
            else
            {
                transform.position = movs[movs.Count / 2].transform.position;
            }
            var coll = gameObject.AddComponent<BoxCollider>();
            gameObject.layer = 14;
            coll.center = new Vector3(0f, 1f);
            // The trigger is four units wider than the row, so the move starts before the player
            // reaches the blocks.
            coll.size = new Vector3(movs.Count + 4, 3.5f, 1f);
            coll.isTrigger = true;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            isPlayerIn = true;
            if (!isCRRunning)
            {
                StartCoroutine(Move());
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            isPlayerIn = false;
            if (!isCRRunning)
            {
                StartCoroutine(Move());
            }
        }
    }

    IEnumerator Move()
    {
        movs[0].GetComponent<SmartBlockScript>().movBlock.Play();
        isCRRunning = true;
        // This stops once movs[0] passes z 1 while the player is inside, or drops to z 0 after
        // they leave. All blocks move together, so the first block stands for the row.
        while (movs[0].transform.position.z < 1f && isPlayerIn || movs[0].transform.position.z > 0f && !isPlayerIn)
        {
            // The speed is two units per second, so a full move takes about half a second.
            var delta = Vector3.forward * Time.deltaTime / halfBlock * (isPlayerIn ? 1: -1);
            foreach (var mov in movs)
            {
                mov.transform.position += delta;
            }
            if (movs[0].transform.position.z > 1f)
            {
                foreach (var mov in movs)
                {
                    // Snapping to 1.01 rather than 1 keeps z above 1, which ends the loop on its
                    // next check.
                    mov.transform.position = new Vector3(mov.transform.position.x, mov.transform.position.y, 1.01f);
                }
            }
            if (movs[0].transform.position.z < 0f)
            {
                foreach (var mov in movs)
                {
                    mov.transform.position = new Vector3(mov.transform.position.x, mov.transform.position.y, 0f);
                }
            }
            yield return new WaitForEndOfFrame();
        }
        isCRRunning = false;
    }
}
