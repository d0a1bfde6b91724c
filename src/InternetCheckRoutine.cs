/*
 * Polls the platform's reachability flag in an endless coroutine and raises connectionLostEvent on
 * every poll that finds no network, so subscribers are called repeatedly while offline, not once.
 * Subscribers reach it through the static instance set in Awake, which lets other components
 * register in their own Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InternetCheckRoutine : MonoBehaviour
{
    public static InternetCheckRoutine instance;
    public delegate void OnInternetConnectionLost();
    public event OnInternetConnectionLost connectionLostEvent;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        StartCoroutine(WaitAndCheckInternetConnection());
    }

    private IEnumerator WaitAndCheckInternetConnection()
    {
        // The delay is read once when the coroutine starts. With no subscribers the check is
        // skipped, but polling continues.
        int waitingTime = GameConstants.Web.INTERNET_CHECK_DELAY;
        while(true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable &&
                connectionLostEvent != null)
            {
                connectionLostEvent();
            }
            yield return new WaitForSeconds(waitingTime);
        }
    }

    public void Register(OnInternetConnectionLost method)
    {
        connectionLostEvent += method;
    }

    public void UnRegister(OnInternetConnectionLost method)
    {
        connectionLostEvent -= method;
    }
}
