/*
 * Counts in canClimbLadder how many ladder triggers hold the player's capsule, and resets
 * fallcounter on each enter and exit. With overlapping ladders the count stays above zero while
 * any of them still holds the player.
 */
using UnityEngine;

public class LadderScript : MonoBehaviour
{
    public MapBuilderScript map;
    void OnTriggerEnter(Collider other)
    {
        if (other==map.player.capsule)
        {
            map.player.fallcounter = 0;
            map.player.canClimbLadder++;
            // Clamping at zero keeps an exit with no matching enter from pushing the count
            // negative.
            if (map.player.canClimbLadder < 0)
            {
                map.player.canClimbLadder = 0;
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other == map.player.capsule)
        {
            map.player.canClimbLadder--;
            map.player.fallcounter = 0;
            if (map.player.canClimbLadder < 0)
            {
                map.player.canClimbLadder = 0;
            }
        }
    }
}
