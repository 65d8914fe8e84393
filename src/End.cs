/*
 * Closing scene: each GUI pass scales a 1920x1080 layout to the screen, draws the background
 * centred, and queues app_quit, so the app closes two seconds after the first pass.
 */
using UnityEngine;

public class end : MonoBehaviour
{
    public GUIStyle text;
    public Texture2D bg;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnGUI()
    {
        AutoResize(1920, 1080);
        // Centring in layout units: x = 960 - 500 = 460 and y = 540 - 350 = 190.
        GUI.DrawTexture(new Rect((1920 / 2) - 1000 / 2, (1080 / 2) - 700 / 2, 1000, 700), bg);
        Invoke("app_quit", 2);
    }

    public void app_quit()
    {
        Application.Quit();
    }
    public static void AutoResize(int screenWidth, int screenHeight)
    {
        Vector2 resizeRatio = new Vector2((float)Screen.width / screenWidth, (float)Screen.height / screenHeight);
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(resizeRatio.x, resizeRatio.y, 1.0f));
    }
}
