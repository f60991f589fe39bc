/*
 * Captures a still from a hidden camera into a fixed 1200 by 630 render texture. It then composes
 * that still with a distance readout through a second camera into a readable Texture2D of any
 * requested size. Both cameras stay disabled and draw only when Render is called here. A static
 * instance, set in Awake and cleared in OnDestroy, lets other code trigger the capture.
 * TakeScreenshot or TakeScreenshotAtTransform should run before GetSocialImage, which composes
 * whatever the render texture last held.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialScreenshotManager : MonoBehaviour
{
    
    #region Static Public Methods
    public static void TakeScreenshotAtTransform_Static(Transform targetTransform)
    {
        // Does nothing when no instance is alive, so calls made before Awake or after OnDestroy
        // are dropped.
        if (_instance != null)
        {
            _instance.TakeScreenshotAtTransform(targetTransform);
        }
    }
    #endregion

    #region Inspector Variables
    public Camera screenShotCamera; 

    public Camera finalCompCamera;

    public AspectRatioFitter aspectRatioFitter;

    public Text distanceText;

    [Tooltip("The quad displaying the RT image in the social screenshot comp")]
    public Renderer screenshotCompQuad;
    #endregion

    #region Unity Methods
    public void Awake()
    {
        _instance = this;

        // Disabled cameras skip the normal frame loop; the explicit Render calls below still draw
        // them.
        screenShotCamera.enabled = false;
        finalCompCamera.enabled = false;
        
        // The texture is created before the aspect lines because they read its size: 1200 / 630
        // gives about 1.905 for both cameras.
        screenshotRT = CreateRenderTexture(1200, 630);

        //Update the cameras to match the aspect of the screenshot render texture
        screenShotCamera.aspect = (float) screenshotRT.width / (float)screenshotRT.height;
        finalCompCamera.aspect = (float) screenshotRT.width / (float)screenshotRT.height;

        //Update the scale of the screenshot comp quad
        screenshotCompQuad.GetComponent<ScaleToScreen>().UpdateSize();
    }
	
	public void OnDestroy()
	{
		// Releases the GPU side of the render texture when the manager is destroyed.
		screenshotRT.DiscardContents();
		screenshotRT.Release();
		screenshotRT = null;

		_instance = null;
	}
    #endregion

    #region Public Methods
    public Texture2D GetSocialImage(int width, int height)
    {
        return RenderSocialImage(screenshotRT, width, height);
    }

    public void TakeScreenshot()
    {
        RenderScreenshotImage(screenshotRT);
    }

    public void TakeScreenshotAtTransform(Transform targetTransform)
    {
        //Parent the screenshot camera under the target transform
        Transform originalCamParentTransform = screenShotCamera.transform.parent;
        // Parenting and zeroing the local pose put the camera exactly at the target's position and
        // rotation for the single render.
        screenShotCamera.transform.SetParent(targetTransform);
        
        //Reset the screenshot camera position / rotation / scale
        screenShotCamera.transform.localPosition = Vector3.zero;
        screenShotCamera.transform.localRotation = Quaternion.identity;

        TakeScreenshot();

        //Reparent the screenshot camera to its original parent transform
        screenShotCamera.transform.SetParent(originalCamParentTransform);
        // The camera is left at the zero local pose under its original parent, not at its pose
        // from before the call.
        screenShotCamera.transform.localPosition = Vector3.zero;
        screenShotCamera.transform.localRotation = Quaternion.identity;
    }
    #endregion

    #region Protected/Private Methods
    private void RenderScreenshotImage(RenderTexture rt)
    {
        // The texture is assigned only for this render, so the camera's target is cleared again
        // right after.
        screenShotCamera.targetTexture = rt;
        screenShotCamera.Render();
        screenShotCamera.targetTexture = null;
    }

    /// <summary>
    /// Method to render a social friendly image
    /// </summary>
    private Texture2D RenderSocialImage(RenderTexture rt, int width, int height)
    {
        // The cast truncates and the format pads to eight digits: a distance of 1234.7 shows as
        // 00001234.
        distanceText.text = ((int)ApplicationModel.RunnerGameModel.Distance).ToString("00000000");
        
        //Update the social screenshot comp quad material and render to quad image camera
        screenshotCompQuad.material.SetTexture("_MainTex", rt);

        // Temporary texture at the requested size with no depth buffer and 4x anti-aliasing; it
        // goes back to the pool before returning.
        RenderTexture socialRenderTexture = RenderTexture.GetTemporary(
            width,
            height,
            0, 
            RenderTextureFormat.ARGB32,
            RenderTextureReadWrite.Default,
            4);

        //Update screenshot comp cam aspect and fitter on canvas to keep image aspect
        finalCompCamera.aspect = (float) width / (float) height;
        // Matching the fitter to the camera aspect keeps the image undistorted; for 800 by 400
        // both become 2.
        aspectRatioFitter.aspectRatio = finalCompCamera.aspect;

        // Applies the text and layout changes made above before the camera renders in this same
        // frame.
        Canvas.ForceUpdateCanvases();

        finalCompCamera.targetTexture = socialRenderTexture;
        finalCompCamera.Render();
        finalCompCamera.targetTexture = null;

        //Read pixels from render texture to social texture
        Texture2D socialImage = new Texture2D(width, height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render texture, so that texture is active only for the
        // read; Apply uploads the copied pixels.
        RenderTexture.active = socialRenderTexture;
        socialImage.ReadPixels(new Rect(0, 0, socialRenderTexture.width, socialRenderTexture.height), 0, 0);
        socialImage.Apply();
        RenderTexture.active = null;
        
        RenderTexture.ReleaseTemporary(socialRenderTexture);
        socialRenderTexture = null;

        // The caller owns the returned texture and its memory.
        return socialImage;
    }

    private RenderTexture CreateRenderTexture(int width, int height)
    {
        RenderTexture result = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
        result.useMipMap = false;
        result.wrapMode = TextureWrapMode.Clamp;

        result.Create();
        result.DiscardContents();
        return result;
    }
    #endregion
    
    #region Private/Protected Variables

    private RenderTexture screenshotRT;

    private static SocialScreenshotManager _instance;

    public float scalingFactor = 1.0f;

    #endregion
}
