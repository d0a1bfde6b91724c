/*
 * Polls every frame for Escape, which Unity also reports for the Android back button.
 */
using UnityEngine;

public class DeviceButtonHandller : MonoBehaviour
{
    public delegate void OnDeviceBackKeyPressed();

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackKeyHit();
        }
    }

    private void OnBackKeyHit()
    {
    }
}
