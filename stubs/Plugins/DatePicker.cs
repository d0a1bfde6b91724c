// Stand-in for a native date-picker widget (no device here): a "DatePicker" object under the caller that answers when Pick is called.
using System;
using UnityEngine;

public class DatePicker : MonoBehaviour
{
    Action<DateTime, bool> onPicked;

    /// <summary>Creates a GameObject "DatePicker" under parent holding the picker and returns it.</summary>
    public static GameObject Show(Transform parent, DateTime initial, Action<DateTime, bool> onPicked, DateTime? limitDate = null)
    {
        var go = new GameObject("DatePicker");
        go.transform.SetParent(parent, false);
        var picker = go.AddComponent<DatePicker>();
        picker.onPicked = onPicked;
        return go;
    }

    /// <summary>The user picks `date`: calls onPicked(date, true) and destroys the picker.</summary>
    public void Pick(DateTime date)
    {
        var callback = onPicked;
        onPicked = null;
        callback?.Invoke(date, true);
        Destroy(gameObject);
    }
}
