/*
 * Gathers movement scripts one at a time, and on the last one starts an endless wave. Each
 * script's MoveUpAndDown is started in list order, then in reverse order, with pauses between the
 * steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectiveMovementScript : MonoBehaviour
{
    List<MovementScript> movs = new List<MovementScript>();
    const float halfBlock = 0.5f;

    public void FillMovableObject(MovementScript movScript,bool isLast)
    {
        movs.Add(movScript);
        if (isLast)
        {
            // Every step of the wave uses the delay of the first script only.
            waitTime = movs[0].waitTime;
            // Pads the list with extra entries so the wave always has at least three steps.
            while(movs.Count < 3)
            {
                movs.Add(new MovementScript());
            }
            StartCoroutine(Move());
        }
    }

    float waitTime;

    IEnumerator Move()
    {
        for(int i=0;i<movs.Count;i++)
        {
            StartCoroutine(movs[i].MoveUpAndDown());
            yield return new WaitForSeconds(waitTime);
        }
        // Example: with waitTime 1 and three entries, the forward pass takes 3 s and is followed
        // by a 2 s pause, then the backward pass takes 3 s and another 2 s pause. One cycle is 10
        // s, after which Move starts itself again.
        yield return new WaitForSeconds(2*waitTime);
        for (int i = movs.Count-1; i >-1 ; i--)
        {
            StartCoroutine(movs[i].MoveUpAndDown());
            yield return new WaitForSeconds(waitTime);
        }
        yield return new WaitForSeconds(2*waitTime);
        StartCoroutine(Move());
    }
}
