/*
 * Picker popup that asks NativeFunctionalityIntegration for a gallery or camera photo, hands the
 * resulting sprite to the callback set by SetCallBackMethod, then destroys itself. The native
 * helper is fetched in Start, so the picker methods must not run before that.
 */
using System;
using UnityEngine;

public class ImageCaptureScript : MonoBehaviour
{
    private Action<Sprite> callBackMethod;
    private NativeFunctionalityIntegration nativeFunctionality;

    // Start is called before the first frame update
    private void Start()
    {
        nativeFunctionality = NativeFunctionalityIntegration.SharedInstance;
    }

    public void SetCallBackMethod(Action<Sprite> callBack)
    {
        callBackMethod = callBack;
    }

    private void DestroyScreen()
    {
        Destroy(gameObject);
    }

    public void CloseScreen()
    {
        // A null sprite signals cancellation, so callbacks must handle null.
        OnImageLoaded(null);
        DestroyScreen();
    }
    
    public void TakePictureFromGallary()
    {
        nativeFunctionality.ChoosePhotoFromGallary(OnImageLoaded);
    }

    public void CapturePhotoUsingCamera()
    {
        nativeFunctionality.CapturePhotoUsingCamera(OnImageLoaded);
    }

    public void OnImageLoaded(Sprite loadedSprite)
    {
        callBackMethod?.Invoke(loadedSprite);
        DestroyScreen();
    }

}
