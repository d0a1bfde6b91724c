/*
 * Sends HTTP requests to the game's API through UnityWebRequest. Callers build a RequestParameters
 * with chained setters. SendWebRequest turns it into an APIRequests with the final URL, creates
 * the UnityWebRequest for the chosen method, starts a coroutine, and returns an APIDetails that
 * can stop and dispose it. The coroutine adds headers, attaches the key-matching certificate
 * handler, waits for the reply and passes a ResponseData to the callback. WebServices is a
 * singleton set in Awake, and it also holds a bearer token fetched and retried through
 * WaitAndDownloadAPIToken.
 */
using BestHTTP;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using LitJson;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.Text;
using System;
/// <summary>
/// Chainable builder: each setter changes one field and returns the same object. Defaults are POST,
/// the API timeout from GameConstants, and an empty query string and URL.
/// </summary>
[System.Serializable]
public class RequestParameters
{
    public string deepLinkToken;
    public WebRequestKey webRequestKey;
    public object requestData;
    public Action<ResponseData> callBackMethod;
    public WebRequestMethod webRequestMethod = WebRequestMethod.Post;
    public int timeOut = GameConstants.Web.MAX_API_WAITING_TIME;
    public string param = UtilityScript.Empty;
    public string URL = UtilityScript.Empty;

    public RequestParameters SetURL(string url)
    {
        this.URL = url;
        return this;
    }
    public RequestParameters SetDeepLinkToken(string token)
    {
        this.deepLinkToken = token;
        return this;
    }
    /// <summary>
    /// Appends to the existing query text rather than replacing it, so two calls concatenate both
    /// strings.
    /// </summary>
    public RequestParameters SetParam(string paramString)
    {
        this.param += paramString;
        return this;
    }

    /// <summary>
    /// Starts the query with ? and adds later pairs with &amp;. For example, AddParam("a","1") then
    /// AddParam("b","2") gives ?a=1&amp;b=2. Keys and values are appended exactly as given.
    /// </summary>
    public RequestParameters AddParam(string key, string value)
    {
        if (this.param.Contains("?"))
        {
            this.param += "&" + key + "=" + value;
        } else
        {
            this.param += "?" + key + "=" + value;
        }

        return this;
    }

    public RequestParameters SetCallBack(Action<ResponseData> callBack)
    {
        this.callBackMethod = callBack;
        return this;
    }

    public RequestParameters SetMethodType(WebRequestMethod method)
    {
        this.webRequestMethod = method;
        return this;
    }

    public RequestParameters SetRequestKey(WebRequestKey key)
    {
        this.webRequestKey = key;
        return this;
    }

    public RequestParameters SetRequestData(object request)
    {
        this.requestData = request;
        return this;
    }
    public RequestParameters SetTimeOutTimer(int timer)
    {
        this.timeOut = timer;
        return this;
    }
}

/// <summary>
/// Resolved request handed to the coroutine. SendWebRequest assigns webRequest before the coroutine
/// first runs.
/// </summary>
[System.Serializable]
public class APIRequests
{
    public string deepLinkToken;
    public object requestData;
    public string url;
    public WebRequestKey requestKey;
    public WebRequestMethod requestMethod;
    public Action<ResponseData> callbackMethod;
    public UnityWebRequest webRequest;
    public APIRequests(RequestParameters requestParameters)
    {
        this.requestData = requestParameters.requestData;
        this.requestMethod = requestParameters.webRequestMethod;
        this.deepLinkToken = requestParameters.deepLinkToken;
        // Texture downloads use the caller's full URL. Every other method builds the URL from the
        // API base for the key plus the query text, so URL is ignored for them.
        if (requestParameters.webRequestMethod == WebRequestMethod.GetTexture)
        {
            this.url = requestParameters.URL;
        } else
        {
            this.url = GameConstants.Web.Get_API_URL(requestParameters.webRequestKey) + requestParameters.param;
        }
        this.requestKey = requestParameters.webRequestKey;
        this.callbackMethod = requestParameters.callBackMethod;
    }

    public APIRequests()
    { }

    /// <summary>
    /// Reads the response code of the attached request, so webRequest must already be set.
    /// </summary>
    public long GetRequestCode()
    {
        return webRequest.responseCode;
    }
}

[Serializable]
public class ResponseData
{
    public WebRequestKey requestKey;
    public string errorMessage;
    public string response;
    public Texture2D downloadedTexture;
    public long requestCode;
    public ResponseData(WebRequestKey requestKey, string response, string message, long requestCode)
    {
        this.requestKey = requestKey;
        this.errorMessage = message;
        this.response = response;
        this.requestCode = requestCode;
    }

    public ResponseData()
    { }
}

/// <summary>
/// Handle returned to callers. Stopping the coroutine before the reply arrives also means the
/// callback is never invoked.
/// </summary>
[System.Serializable]
public class APIDetails
{
    public WebRequestKey requestKey;
    public UnityWebRequest webRequest;
    private IEnumerator routine;
    public APIDetails(WebRequestKey requestKey, UnityWebRequest webRequest, IEnumerator routine)
    {
        this.requestKey = requestKey;
        this.webRequest = webRequest;
        this.routine = routine;
    }

    public APIDetails() { }

    public void Dispose()
    {
        if (webRequest != null)
        {
            webRequest.Dispose();
        }
        if (routine != null && WebServices.instance!=null)
        {
            WebServices.instance.StopCoroutine(routine);
        }
    }

}

public class WebServices : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance. APIDetails.Dispose and SendWebRequest
    /// check it for null.
    /// </summary>
    public static WebServices instance;
    /// <summary>
    /// Sent as the Authorization header, with no prefix, for keys that use the auth token.
    /// </summary>
    public string AUTH_TOKEN = "";

    /// <summary>
    /// Filled by WaitAndDownloadAPIToken and empty until then, which is what IsTokenDownloaded
    /// reports.
    /// </summary>
    [SerializeField]
    public string BEARER_TOKEN = UtilityScript.Empty;

    private void Awake()
    {
        instance = this;
    }


    //=============================
    //BEARER TOKEN
    //=============================

    private void Start()
    {
        // The token is fetched at start only when a user id is stored; otherwise DownloadAPIToken
        // must be called later.
        if (!string.IsNullOrEmpty(PlayerDataManager.GetPlayerData().userId))
            StartCoroutine(WaitAndDownloadAPIToken(false));
    }

    public void DownloadAPIToken()
    {
        StartCoroutine(WaitAndDownloadAPIToken(false));
    }


    public bool IsTokenDownloaded()
    {
        return !string.IsNullOrEmpty(BEARER_TOKEN);
    }

    public void CheckSessionValid(Action<bool, string> callBack)
    {
        // Maps the reply to valid or invalid. 200 is valid and 401 is invalid. Any other code with
        // a body is valid only if data is present, the code is not 400 and the body's code field
        // is not "100". Any other code with an empty body counts as valid, for example a 500 with
        // no body.
        SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.SessionValidation)
            .SetRequestData("{}")
            .SetMethodType(WebRequestMethod.Get)
            .SetCallBack((responseData) =>
            {
                if (responseData.requestCode == 200)
                {
                    callBack?.Invoke(true, null);
                } else if (responseData.requestCode == 401)
                {
                    callBack?.Invoke(false, "Server response not found");
                } else if (!string.IsNullOrEmpty(responseData.response))
                {
                    JsonData jsonObj = JsonMapper.ToObject(responseData.response);

                    if (jsonObj["data"] != null && responseData.requestCode != 400 && jsonObj["code"].ToString() != "100")
                    {
                        callBack?.Invoke(true, jsonObj["message"].ToString());
                    }
                    else
                    {
                        callBack?.Invoke(false, jsonObj["message"].ToString());
                    }
                }
                else
                {
                    callBack?.Invoke(true, "Server response not found");
                }
            }));
        
    }

    /// <summary>
    /// Requests a bearer token for the stored user id, or an empty id if there is none. On failure
    /// it starts itself again after 0.1 seconds and a frame, with no retry limit.
    /// </summary>
    public IEnumerator WaitAndDownloadAPIToken(bool isWait)
    {
        if (isWait)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForEndOfFrame();
        APIToken data = new APIToken(!string.IsNullOrEmpty(PlayerDataManager.GetPlayerData().userId) ? PlayerDataManager.GetPlayerData().userId : UtilityScript.Empty);

        SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.GenerateAPIToken)
            .SetRequestData(JsonConvert.SerializeObject(data))
            .SetMethodType(WebRequestMethod.Post)
            .SetCallBack((responseData) =>
        {
            if (!string.IsNullOrEmpty(responseData.errorMessage))
            {
                Debug.LogError("Error while generating API Token");
                StartCoroutine(WaitAndDownloadAPIToken(true));
            }
            else
            {
                JsonData jsonObj = JsonMapper.ToObject(responseData.response);

                // Only a status equal to true stores the token; any other status restarts the
                // download.
                if (jsonObj["status"].Equals(true))
                {
                    BEARER_TOKEN = jsonObj["token"].ToString();
                    Debug.Log("BEARER_TOKEN: received");
                }
                else
                {
                    StartCoroutine(WaitAndDownloadAPIToken(true));
                    Debug.LogError("Error while generating API Token");
                }
            }
        }));
    }

    public APIDetails SendWebRequest(RequestParameters requestParameters)
    {
        APIRequests requests = new APIRequests(requestParameters);

        // The iterator is created here, but its body runs only once started, and by then
        // requests.webRequest has been assigned below. Starting it before that assignment would
        // leave the coroutine with a null request.
        IEnumerator routine = WaitForServerResponse(requests);
        UnityWebRequest webRequest = null;

        if (requests.requestMethod == WebRequestMethod.Post)
        {
            // POST requires requestData to be a string, and null is treated as an empty JSON
            // object.
            if (requests.requestData == null)
            {
                requests.requestData = "{}";
            }
            // The form body passed here is replaced by the raw JSON upload handler set below.
            webRequest = UnityWebRequest.Post(requests.url, "POST");
            // The JSON is sent as UTF-8, so non-ASCII characters such as accented names arrive as typed.
            UploadHandlerRaw uploadHandlerRaw = new UploadHandlerRaw(Encoding.UTF8.GetBytes(((string)requests.requestData).ToCharArray()));
            uploadHandlerRaw.contentType = "application/json";
            webRequest.uploadHandler = uploadHandlerRaw;
        } else if (requests.requestMethod == WebRequestMethod.Get)
        {
            webRequest = UnityWebRequest.Get(requests.url);
        } else if (requests.requestMethod == WebRequestMethod.GetTexture)
        {
            webRequest = UnityWebRequestTexture.GetTexture(requests.url);
        } else
        {
            // Any other method type expects requestData to be a WWWForm.
            webRequest = UnityWebRequest.Post(requests.url, (WWWForm)requests.requestData);
        }

        // UnityWebRequest.timeout is measured in seconds.
        webRequest.timeout = requestParameters.timeOut;
        APIDetails apiDetails = new APIDetails(requests.requestKey, webRequest, routine);

        requests.webRequest = webRequest;
        // With no registered instance, the request is built but never sent.
        if (routine!=null && instance != null)
        {
            StartCoroutine(routine);
        }

        return apiDetails;
    }

    private IEnumerator WaitForServerResponse(APIRequests request)
    {
        // When the device reports no network, the callback receives an error message and an empty
        // body, and no request is sent.
        if (!IsInternetAvailable())
        {
            request.callbackMethod?.Invoke(new ResponseData(request.requestKey, UtilityScript.Empty, "Internet connection not found",request.GetRequestCode()));
            request.webRequest.Dispose();
            yield break;
        }

        // Every request that gets past the network check carries the same x-api-key header.
        request.webRequest.SetRequestHeader("x-api-key", "YOUR_API_KEY");

        // Bearer-token keys are checked first, so a key in both lists gets only the bearer token.
        // All other keys except the six listed in IsIncludeAuthToken send AUTH_TOKEN, while
        // deep-link login sends its own token instead.
        if (IsIncludeBearerToken(request.requestKey))
        {
            request.webRequest.SetRequestHeader("Authorization", "Bearer " + BEARER_TOKEN);
        } else if (IsIncludeAuthToken(request.requestKey))
        {
            if(request.requestKey==WebRequestKey.LoginUsingDeepLinkToken)
                request.webRequest.SetRequestHeader("Authorization", request.deepLinkToken);
            else
                request.webRequest.SetRequestHeader("Authorization", AUTH_TOKEN);
        }

        // Each request gets a new handler that accepts the server only if its public key matches
        // the embedded one.
        request.webRequest.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
        yield return request.webRequest.SendWebRequest();

        if (request.callbackMethod != null)
        {
            string message = UtilityScript.Empty;
            // Texture replies carry no text or error message. A failed download shows up only as a
            // null texture and its response code.
            if (request.requestMethod == WebRequestMethod.GetTexture)
            {
                ResponseData responseData = new ResponseData(request.requestKey, UtilityScript.Empty, message, request.GetRequestCode());
                if (!request.webRequest.isNetworkError && !request.webRequest.isHttpError)
                {
                    responseData.downloadedTexture = ((DownloadHandlerTexture)request.webRequest.downloadHandler).texture;
                } else
                {
                    responseData.downloadedTexture = null;
                }
                request.callbackMethod?.Invoke(responseData);
            } else
            {
                // An empty body uses the request's error text, or a generic text if there is none.
                // A body that is not valid JSON gets the generic text. Valid JSON leaves the
                // message empty even for HTTP error codes, so callers must check requestCode.
                if (string.IsNullOrEmpty(request.webRequest.downloadHandler.text))
                {
                    if (!string.IsNullOrEmpty(request.webRequest.error))
                    {
                        message = request.webRequest.error;

                    } else
                    {
                        message = "Server response not found";
                    }
                } else if (!UtilityScript.IsValidJson(request.webRequest.downloadHandler.text))
                {
                    message = "Server response not found";
                }
                
                request.callbackMethod?.Invoke(new ResponseData(request.requestKey, request.webRequest.downloadHandler.text, message, request.GetRequestCode()));
            }

        }

        // Disposed after the callback, whether or not one was set.
        request.webRequest.Dispose();
    }

    public bool IsInternetAvailable()
    {
        // Reachability only reports whether a network path exists, not whether the server answers.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        } else
        {
            return true;
        }
    }

    /// <summary>
    /// Returns false only for these six keys; every other key gets an Authorization header.
    /// </summary>
    private bool IsIncludeAuthToken(WebRequestKey requestKey)
    {
        switch (requestKey)
        {
            case WebRequestKey.Registration:
            case WebRequestKey.ResendOTP:
            case WebRequestKey.ForgotPassword:
            case WebRequestKey.LoginViaPassword:
            case WebRequestKey.LoginViaOTP:
            case WebRequestKey.UpdateState:
                return false;
            default: return true;
        }
    }

    /// <summary>
    /// Only these nine keys use the bearer token; every other key falls through to false.
    /// </summary>
    private bool IsIncludeBearerToken(WebRequestKey requestKey)
    {
        switch (requestKey)
        {
            case WebRequestKey.Deposit:
            case WebRequestKey.DepositComplete:
            case WebRequestKey.GetRoomDetails:
            case WebRequestKey.Tournaments:
            case WebRequestKey.TournamentJoin:
            case WebRequestKey.TournamentWithdraw:
            case WebRequestKey.Waitlist:
            case WebRequestKey.TournamentStructure:
            case WebRequestKey.TournamentDetails:
            {
                    return true;
            }
        }

        return false;
    }
}
