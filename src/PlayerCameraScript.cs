using UnityEngine;

public class PlayerCameraScript : MonoBehaviour
{
    public Light mapLight;

    /// <summary>
    /// The light is off from culling until this camera finishes rendering, so only this view
    /// renders without it.
    /// </summary>
    void OnPreCull() //перед рендером камеры (тут будем отключать свет)
    {
        if (mapLight != null) //если у нас определён свет
            mapLight.enabled = false; //выключаем его
    }

    void OnPreRender() //перед рендером камеры (тут будем отключать свет)
    {
        if (mapLight != null) ////если у нас определён свет
            mapLight.enabled = false; //выключаем его
    }

    void OnPostRender() //после рендера камеры (тут будем включать свет)
    {
        if (mapLight != null) ////если у нас определён свет
            mapLight.enabled = true; //включаем его
    }
}
