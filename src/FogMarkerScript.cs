/*
 * Moves any floor, ladder or player object that enters this trigger, together with all of its
 * descendants, onto the Map layer.
 */
using UnityEngine;

public class FogMarkerScript : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if(!(other.tag=="floor"||other.tag == "ladder"|| other.tag == "Player"))
        {
            return;
        }
        SetLayerRecursively(other.gameObject, LayerMask.NameToLayer("Map"));
    }
    /// <summary>
    /// Walks the hierarchy depth first and sets the layer on each object before visiting its
    /// children.
    /// </summary>
    void SetLayerRecursively(GameObject obj,int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
