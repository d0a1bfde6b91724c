// Stand-in for the native share / web view / photo picker plug-in (no device here): logs what it is asked; the web view loads the page from the stand-in server and reports where it redirects (or what a caller feeds it).
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class NativeFunctionalityIntegration
{
    public static readonly NativeFunctionalityIntegration SharedInstance = new NativeFunctionalityIntegration();

    /// <summary>The URL the last OpenWebView opened (null when none was opened).</summary>
    public static string LastWebViewUrl;
    /// <summary>The text the last ShareText shared.</summary>
    public static string LastSharedText;
    static Action<string> webViewCallback;
    static volatile int session;
    static NativeFunctionalityIntegration() => EngineLoop.Resetting += () => { webViewCallback = null; session++; LastWebViewUrl = LastSharedText = null; };

    public void ChoosePhotoFromGallary(Action<Sprite> onPicked) => AnswerPhoto("gallery", onPicked);
    public void CapturePhotoUsingCamera(Action<Sprite> onPicked) => AnswerPhoto("camera", onPicked);

    static void AnswerPhoto(string source, Action<Sprite> onPicked)
    {
        Debug.Log("[stand-in] photo from " + source);
        EngineLoop.Post(() =>
        {
            var texture = new Texture2D(64, 64);
            onPicked?.Invoke(Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)));
        });
    }

    static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    /// <summary>Logs the URL, keeps the callback and reloads the page every 0.3 s until it redirects (a payment page does once the payment is paid or given up); the redirect URL is reported as loaded.</summary>
    public void OpenWebView(string url, RectTransform rect, Action<string> onUrlLoaded)
    {
        Debug.Log("[stand-in] web view opens " + url);
        LastWebViewUrl = url;
        webViewCallback = onUrlLoaded;
        int mine = ++session;
        Task.Run(async () =>
        {
            while (session == mine)
            {
                string next = null;
                try { using (var r = await http.GetAsync(HostMap.Map(url))) next = r.Headers.Location?.ToString(); } catch (Exception) { return; }
                if (next != null) { EngineLoop.Post(() => { if (session == mine) FeedWebView(next); }); return; }
                await Task.Delay(300);
            }
        });
    }

    /// <summary>Lets a caller (a test, the start) play the open web view loading `pageResult` (e.g. the page's result URL); false when no web view is open.</summary>
    public static bool FeedWebView(string pageResult)
    {
        if (webViewCallback == null) return false;
        Debug.Log("[stand-in] web view loads " + pageResult);
        webViewCallback(pageResult);
        return true;
    }

    public void DestroyWebView()
    {
        Debug.Log("[stand-in] web view closed");
        webViewCallback = null;
        session++;
    }

    public void ShareText(string text)
    {
        Debug.Log("[stand-in] share: " + text);
        LastSharedText = text;
    }
}
