/*
 * Start-up screen: it creates the AnimPic folder under the persistent data path, records network
 * reachability every frame in connect, and in OnGUI cycles the indicator frames every 0.2 s while
 * scheduling either a quit or a load of the Slide scene. Update writes the flag and OnGUI reads
 * it, so the message and the scheduled action follow the latest reachability.
 */
using UnityEngine;

public class connection : MonoBehaviour
{
    public GUIStyle text;
    public Texture2D bg;
    public Texture[] con;

    private bool connect;
    private bool con_now;
    private int con_count;

    void Start()
    {
        // The image viewer writes saved JPEGs here, and its file write needs the folder to exist.
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/AnimPic"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/AnimPic");
        }
    }

    void Update()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            connect = true;
        }
        else
        {
            connect = false;
        }
    }

    void OnGUI()
    {
        AutoResize(1920, 1080);
        GUI.DrawTexture(new Rect(0, 0, 1920, 1080), bg);

        // con needs at least four entries, since next() cycles con_count through 0 to 3.
        GUI.DrawTexture(new Rect(710, 290, 550, 500), con[con_count]);
        if (!con_now)
        {
            con_now = true;
            Invoke("next", 0.2f);
        }
        // Invoke is re-queued on every OnGUI call. The first queued call quits after 5 s, or loads
        // "Slide" after 3 s; a connection that comes back cancels the queued quit.
        if (!connect) {GUI.Box(new Rect(890, 720, 200, 200), "No Connection...\nPlease check the connection...", text);Invoke("app_quit",5f);}
        else{GUI.Box(new Rect(890, 720, 200, 200), "Connecting...", text);CancelInvoke("app_quit");Invoke("level_new",3f);}
        
    }

    public static void AutoResize(int screenWidth, int screenHeight)
    {
        Vector2 resizeRatio = new Vector2((float)Screen.width / screenWidth, (float)Screen.height / screenHeight);
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(resizeRatio.x, resizeRatio.y, 1.0f));
    }

    public void level_new()
    {
        Application.LoadLevel("Slide");
    }
    public void app_quit()
    {
        Application.Quit();
    }

    public void next() {if (con_count < 3) { con_count++; } else { con_count = 0; } con_now = false; }
}
