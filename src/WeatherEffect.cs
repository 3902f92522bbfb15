/*
 * Spawns or removes a global fog instance in response to the "onRefreshEnableFog" out-event, which
 * is registered in Start and deregistered in OnDestroy. Calls with an unchanged flag are ignored.
 */
using UnityEngine;

using KBEngine;

public class WeatherEffect : MonoBehaviour
{
    public GameObject fogObj;

    private GameObject fog;

    //是否开启全局迷雾
    bool enableWeather;

    // Use this for initialization
    void Start()
    {
        KBEngine.Event.registerOut("onRefreshEnableFog", this, "onRefreshEnableFog");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    public void onRefreshEnableFog(bool enable)
    {
        if (enableWeather == enable)
        {
            return;
        }
        enableWeather = enable;

        if (enableWeather)
        {
            // Any leftover fog is destroyed before a new copy of fogObj is made, so at most one
            // instance is tracked.
            if (fog != null)
            {
                Destroy(fog);
            }
            fog = Instantiate(fogObj);
        }
        else
        {
            if (fog != null)
            {
                Destroy(fog);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
