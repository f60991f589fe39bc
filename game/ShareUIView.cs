/*
 * Shows a share screen that previews a social image at screen size and sends that image to three
 * social services. Show puts the preview texture on the renderer's material and raises ShowEvent.
 * Hide, also reached from the hide and device back buttons, deactivates the object and raises
 * HideEvent. The Twitter and Instagram buttons render a fixed-size image to a JPEG in a "shared"
 * folder under persistent data and pass on its path; the file name is fixed, so each share
 * overwrites it. The Facebook button hands off without a path. Each share first needs a carrier or
 * local network connection; otherwise a native alert is shown.
 */
using System;
using System.IO;
using UnityEngine;

public class ShareUIView : MonoBehaviour
{
  public event Action ShowEvent = () => {};
  public event Action HideEvent = () => {};
  public SocialScreenshotManager socialScreenshotManager;
  public Renderer shareImagePreview;
  public GameObject twitterButton;

  public void Show()
  {
    // Accessing material gives this renderer its own material instance, so other renderers that
    // share the material keep their texture.
    shareImagePreview.material.SetTexture("_MainTex", socialScreenshotManager.GetSocialImage(Screen.width, Screen.height));
    twitterButton.SetActive(true);
    gameObject.SetActive(true);
    ShowEvent();
  }

  public void Hide()
  {
    gameObject.SetActive(false);
    HideEvent();
  }

  private string GenerateTempShareImagePath(int width, int height, string pathSuffix = ".jpg")
  {
    var socialImage = socialScreenshotManager.GetSocialImage(width, height);

    var imageDir = Path.Combine(Application.persistentDataPath, "shared");
    if (!Directory.Exists(imageDir))
    {
      Directory.CreateDirectory(imageDir);
    }

    var outputImagePath = Path.Combine(imageDir, "social_output" + pathSuffix);
    File.WriteAllBytes(outputImagePath, socialImage.EncodeToJPG());
    Debug.Log("Output social image to " + outputImagePath);

    // The result is only logged; the path is returned whether or not the file exists.
    if (File.Exists(outputImagePath))
    {
      Debug.Log("Temp social image created.");
    }
    else
    {
      Debug.Log("Temp social image could not be created.");
    }
    return outputImagePath;
  }

  public void OnFacebookButtonPressed()
  {
    Debug.Log("OnFacebookButtonPressed");
    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
    {
      SocialManager.ShareImageViaFacebook();
    }
    else
    {
      NativeBridge.DisplayAlertDialogue("Not connected to internet", "Please connect to the internet to use this feature.", "OK");
    }
  }

  public void OnTwitterButtonPressed()
  {
    Debug.Log("OnTwitterButtonPressed");
    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
    {
      if (NativeBridge.CheckPackageInstalled("com.twitter.android"))
      {
        // Twitter gets an 800 by 420 image and Instagram an 820 by 820 one. Without the app
        // installed, the store page opens instead of a share.
        var outputImagePath = GenerateTempShareImagePath(800, 420, ".jpg");
        SocialManager.ShareImageViaTwitter(outputImagePath);
      }
      else
      {
        Application.OpenURL("market://details?id=com.twitter.android");
      }
    }
    else
    {
      NativeBridge.DisplayAlertDialogue("Not connected to internet", "Please connect to the internet to use this feature.", "OK");
    }
  }

  public void OnInstagramButtonPressed()
  {
    Debug.Log("OnInstagramButtonPressed");
    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
    {
      var outputImagePath = GenerateTempShareImagePath(820, 820, ".jpg");
      SocialManager.ShareImageViaInstagram(outputImagePath);
    }
    else
    {
      NativeBridge.DisplayAlertDialogue("Not connected to internet", "Please connect to the internet to use this feature.", "OK");
    }
  }

  public void OnHideButtonPressed()
  {
    Hide();
  }

  public void OnDeviceBackButtonPressed()
  {
    OnHideButtonPressed();
  }
}
