// Stand-in for the native share / web view / photo picker plug-in (no device here): logs what it is asked; the web view only reports what a caller feeds it.
using System;
using UnityEngine;

public class NativeFunctionalityIntegration
{
    public static readonly NativeFunctionalityIntegration SharedInstance = new NativeFunctionalityIntegration();

    /// <summary>The URL the last OpenWebView opened (null when none was opened).</summary>
    public static string LastWebViewUrl;
    /// <summary>The text the last ShareText shared.</summary>
    public static string LastSharedText;
    static Action<string> webViewCallback;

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

    /// <summary>Logs the URL and keeps the callback; the page reports nothing by itself (a payment stays unpaid).</summary>
    public void OpenWebView(string url, RectTransform rect, Action<string> onUrlLoaded)
    {
        Debug.Log("[stand-in] web view opens " + url);
        LastWebViewUrl = url;
        webViewCallback = onUrlLoaded;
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
    }

    public void ShareText(string text)
    {
        Debug.Log("[stand-in] share: " + text);
        LastSharedText = text;
    }
}
