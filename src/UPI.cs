/*
 * Binds one UPI app entry to its tile: SetUPIAppsUI stores the entry and sets the icon (loaded
 * from Resources by the app name) and the label, GetData returns the stored entry, and AddListner
 * wires the tile's Button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UPI : MonoBehaviour
{

    GameConfig.UPIAppsData upiAppsData;

    public GameConfig.UPIAppsData GetData()
    {
        return upiAppsData;
    }

    public void SetUPIAppsUI(GameConfig.UPIAppsData data)
    {
        upiAppsData = data;
        transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("UPISprites/" + data.name);
        transform.GetComponentInChildren<Text>(true).text = data.name;
    }


    public void AddListner(Action method)
    {
        if (transform == null)
        {
            Debug.LogError("Cannot add listner");
            return;
        }

        if (transform.TryGetComponent(out Button _button))
        {
            // Existing listeners are cleared first, so each call replaces the action rather than
            // adding another.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => { method?.Invoke(); });
            return;
        }

        Debug.LogError("Cannot add listner");

    }
}
