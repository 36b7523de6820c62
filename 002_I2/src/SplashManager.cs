using UnityEngine;
using System.Collections;

public class SplashManager : MonoBehaviour
{
    #region PRIVATE_MEMBERS

    private const float TEXT_WIDTH = 942;
    private const float TEXT_HEIGHT = 90;

    private const float text_margin_left_ratio = 0.5f;
    private const float text_width_ratio = 0.4f;
    private const float text_margin_bottom_ratio = 0.29f;

    Texture2D backgroundTexture;
    Texture2D vuforiaLogoTexture;

    Rect text_rect;
    #endregion //PRIVATE_MEMBERS

    #region MONOBEHAVIOUR_METHODS

    void Start()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        // One pixel stretched over the whole screen gives a flat background.
        backgroundTexture = new Texture2D(1, 1); // Create A 1x1 Texture
        // Set pixel color of the background
        backgroundTexture.SetPixel(0, 0, new Vector4(23f / 255, 96f / 255, 107f / 255, 1));
        backgroundTexture.Apply();
        
        //Load vuforia logo texture
        vuforiaLogoTexture = (Texture2D)Resources.Load("SplashScreen/vuforia_logo");
        //Set position of the sample logos label replicating the logic used in native
        //The native logic used the same method which unity use for relavtive (anchor-able) views
        float text_width = Screen.width * text_width_ratio;
        // Keeps the logo's 942:90 aspect; on a 1920-wide screen it is 768 wide and about 73 high.
        float text_height = text_width / TEXT_WIDTH * TEXT_HEIGHT;

        float text_x = Screen.width * text_margin_left_ratio;
        // Measured from the bottom; the rect below converts it to GUI's top-left origin.
        float text_y = Screen.height * text_margin_bottom_ratio;

        //Set positions for labels and logos
        text_rect = new Rect(text_x, Screen.height - text_y - text_height, text_width, text_height);

        // Load the Shield Scene after 2 seconds
        StartCoroutine(LoadShield(2f));
    }

    void OnGUI()
    {
        // Display the splash screen
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTexture);
        GUI.DrawTexture(text_rect, vuforiaLogoTexture);
    }

    IEnumerator LoadShield(float secs)
    {
        yield return new WaitForSeconds(2f);
        // Loads by scene name; the scene must be in the build settings.
        Application.LoadLevel("02-Shields");
    }
    #endregion //MONOBEHAVIOUR METHODS
}
