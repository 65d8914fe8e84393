/*
 * Wallpaper browser with two views, a folder menu and a full-screen image preview, switched by the
 * Menu_folder and image_preview flags. Start downloads a folder count, Folder_Count sets start,
 * and the next Update calls LoadConfig, which reads the folders from XML, opens the menu and loads
 * one folder icon. Choosing a folder runs Folder_Load, which downloads a list of image URLs and
 * passes the first to Image_Load; the shared www field then drives the progress bar and gates the
 * preview overlay. All layout is in 1920x1080 units scaled by AutoResize.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Xml;

public class View : MonoBehaviour
{
    /// <summary>
    /// One icon slot: LoadConfig reallocates it at length 1, and the folder_image_count &lt; 1 gate
    /// in image_set fills only index 0.
    /// </summary>
    public Texture2D[] images = new Texture2D[1];
    public string[] countString;
    /// <summary>
    /// Config locations for XmlTextReader, picked like countString by nowCountSet - 1.
    /// </summary>
    public string[] xmlString;
    /// <summary>
    /// One-based: Start and LoadConfig read index nowCountSet - 1, so 0 is out of range.
    /// </summary>
    public int nowCountSet;
    public int[] folder_name_alf;

    public GUIStyle download;
    public GUIStyle size;
    public GUIStyle title_folder;
    public GUIStyle menu_btn;

    /// <summary>
    /// Splits on commas into 27 labels, "0 - 9" then A to Z.
    /// </summary>
    private string folder_alf_string ="0 - 9,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z";
    /// <summary>
    /// Folder count, set by Folder_Count's download and overridden by a leading count_pic element
    /// in the config; it sizes every folder array in LoadConfig.
    /// </summary>
    public int Lenght_pack;
    public string[] full_text;
    public Texture bg_title;
    public Texture bg;
    public Texture2D home;
    private int image_count;
    private int folder_image_count;
    private float folder_loader;
    /// <summary>
    /// Current full-image request; Update, OnGUI and the Escape handler read its progress, and
    /// Image_Load replaces it for each image.
    /// </summary>
    private WWW www;
    private WWW pic_www;
    private WWW image_www;
    private WWW new_image_www;
    private string pr;
    private string result;
    public Texture vk, gp, site;
    public GUIStyle btn;
    public GUIStyle button_new;
    public GUIStyle button;
    public GUIStyle left;
    public GUIStyle right;
    public Texture MenuOpen;
    public GUIStyle text_title;
    public GUIStyle text;
    public GUIStyle text_new;
    public GUIStyle text_img;

    public object pictures;
    public Texture2D now_image;

    private string[] list;
    private string[] list_name;
    private string[] folder;
    private string[] folder_link;
    private string[] folder_ico;
    private int[] folder_img_count;
    private string[] folder_alf;
    private int folder_lenght;
    private int folder_count;
    private TextAsset xmlAsset;

    private bool Menu_folder;
    private bool image_preview;
    private int row_count, cow_count;
    /// <summary>
    /// alpha is the preview overlay's opacity; alpha_time is the moment its fade may begin.
    /// </summary>
    private float alpha, alpha_time;
    private float load_width;
    public Texture load_image;
    private float scroll_y, scroll_start_y, scroll_end;
    private float scroll_start;
    private bool position_set;

    private bool creatingFile = false;
    private bool saveImageStatus = false;
    private bool loadImageStatus = false;
    private bool start = false;
    private bool exit = false;
    private bool button_active = false;
    private bool next_clear;
    private bool once;
    private string Debug_Info;
    private string file_name;
    private string select_name_folder;
    private bool saved;
    private bool saved_complete;
    private bool didSave;

    private bool menu_open;
    /// <summary>
    /// Left edge of the side menu, eased toward menu_pos_B: 1920 keeps it off-screen, 1560 shows a
    /// 360-unit strip.
    /// </summary>
    private float menu_pos;
    private float menu_pos_A;
    private float menu_pos_B;
    /// <summary>
    /// Index of the folder shown in the menu; pos is added to it for every folder lookup.
    /// </summary>
    private int now_col;
    private int btn_cow_count, btn_row_count;

    /// <summary>
    /// Added to now_col for folder lookups and used as the icon index; with one icon slot,
    /// images[pos] needs pos to be 0.
    /// </summary>
    public int pos;
    public GUIStyle LogText;
    public string LodString;

    void Ads()
    {
        PlayHavenManager.instance.ContentRequest("pause_menu");
    }
    void Start()
    {
        // First request 30 s after the scene starts, then every 120 s.
        InvokeRepeating("Ads", 30, 120);

        folder_alf = folder_alf_string.Split(',');
        // Both start at 1920, so the side menu begins closed and off-screen.
        menu_pos = 1920;
        menu_pos_B = 1920;
        now_col = 0;
        // Keeps the screen from dimming; alpha 1 makes the preview overlay opaque at first.
        Screen.sleepTimeout = SleepTimeout.NeverSleep; alpha = 1;
        
        // The folder count is fetched first; LoadConfig waits for it through the start flag.
        string countUrl = countString[nowCountSet-1];
        LodString += "+++" + countUrl + "folder";
        StartCoroutine(Folder_Count(countUrl));
        EtceteraAndroid.initTTS();
    }
    void Update()
    {
        // Folder_Count sets start from its coroutine; LoadConfig runs here on the following frame
        // and the flag clears so it runs once.
        if (start)
        {
            LoadConfig();
            start = false;
        }

        // button_active blocks repeated Escape presses for 0.2 s, until Button_Set clears it.
        if (Input.GetKeyDown(KeyCode.Escape) && !button_active)
        {
            button_active = true;
            Invoke("Button_Set", 0.2f);
            // From the menu, Escape opens the quit dialog and asks for a review; from a preview it
            // returns to the menu, but only once the current image has fully downloaded.
            if (Menu_folder)
            {
                GC.Collect();
                Destroy(home);
                exit = true;
                EtceteraAndroid.askForReviewNow("Please rate Anime Art Wallpapers ANIMPIC!", "It will really make me happy if you do...");
            }
            else if(image_preview && www != null && www.progress*100 == 100)
            {
                GC.Collect();
                Destroy(home);
                Menu_folder = true;
                image_preview = false;
            }
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if (image_count > 0)
            {
                image_count--;
                file_name = GetFileName(list[image_count]);
                StartCoroutine(Image_Load(list[image_count]));
            }

        }else if (Input.GetKeyDown(KeyCode.RightArrow) && list != null && image_count < list.Length - 1)
        {
            image_count++;
            file_name = GetFileName(list[image_count]);
            StartCoroutine(Image_Load(list[image_count]));   
        }

        if (www != null)
        {
            // Bar width in layout units: progress 0.5 gives 19.2 * 50 = 960, and 1 fills all 1920.
            load_width = 19.2f * (www.progress * 100);
        }

        if (Input.GetMouseButtonDown(0) && image_preview)
        {
            // A tap shows the overlay fully for 2 s before OnGUI starts fading it.
            alpha = 1; alpha_time = Time.time + 2;
        }

        // Menu key or B toggles the side menu, the same as the on-screen button.
        if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.B))
        {

            if (!menu_open)
            {
                menu_open = true;
                menu_pos_A = 1920;
                menu_pos_B = 1920 - 360;
            }
            else
            {
                menu_open = false;
                menu_pos_A = 0;
                menu_pos_B = 1920;
            }
            print(menu_open);
        }

        // Moves deltaTime * 3 of the remaining distance each frame; at 60 fps that is 5%, so
        // menu_pos nears the target without landing exactly on it.
        menu_pos = Mathf.Lerp(menu_pos, menu_pos_B, (Time.deltaTime * 3));
        
    }
    /// <summary>
    /// Loads the icon for folder now_col into images[0]. Folder_Image raises folder_image_count and
    /// calls back here, so the second call takes the else branch and sets next_clear.
    /// </summary>
    void image_set()
    {
        if (folder_image_count < 1)
        {
            // folder_image_count is 0 here, so the URL is folder_ico[now_col].
            StartCoroutine(Folder_Image(folder_ico[folder_image_count + now_col]));

            if (image_www.progress == 1)
            {
                images[folder_image_count] = now_image;

                image_set();
            }
        }
        else
        {
            next_clear = true;
        }
    }

    void OnGUI()
    {
        // Maps the layout to the real screen; on 1280x720 both ratios are 2/3, so x 960 lands on
        // pixel 640.
        AutoResize(1920, 1080);
        GUI.DrawTexture(new Rect(0, 0, 1920, 1080), bg);
        // The current full image, fitted over the background.
        if (home != null){GUI.DrawTexture(new Rect(0, 0, 1920, 1080), home, ScaleMode.ScaleToFit);}
        
        if (Menu_folder)
        {
            // Dropping home here keeps the last preview image from drawing on later passes.
            home = null;
                row_count = 0;
                cow_count = 0;

                // The folder card is a button whose style background is the loaded icon.
                text.normal.background = images[pos];
                text.hover.background = images[pos];

            if (!exit && !menu_open)
            {
                // A click opens folder pos + now_col: its list URL goes to Folder_Load and the
                // view switches to preview at image 0.
                if (GUI.Button(new Rect(251, 140, 1418, 800), string.Empty, text) && !position_set)
                {
                    Destroy(home);
                    // The last folder's finished request is dropped, so the view waits for this
                    // folder's list and first image.
                    www = null;
                    select_name_folder = folder[pos + now_col].ToString();
                    StartCoroutine(Folder_Load(folder_link[pos + now_col].ToString()));
                    image_count = 0;
                    Menu_folder = false;
                    image_preview = true;

                    if (GoogleAnalytics.instance){GoogleAnalytics.instance.LogScreen(folder[pos + now_col]);}
                }

                // Title and picture count appear only while the index is inside the folder arrays.
                if (pos + now_col < folder.Length)
                {
                    if (GUI.Button(new Rect(251, 900, 1418, 80), folder[pos + now_col].ToString(), title_folder)){}

                    GUI.Box(new Rect(900, 480, 760, 80), "Pic: " + folder_img_count[pos + now_col], text_img);
                }
            }
            else if (exit)
            {
                // With the quit dialog open, the card is drawn as plain boxes, so it stays visible
                // but takes no clicks.
                GUI.Box(new Rect(251, 140, 1418, 800), string.Empty, text);
                GUI.Box(new Rect(251, 900, 1418, 80), folder[pos + now_col].ToString(), title_folder);
                GUI.Box(new Rect(900, 480, 760, 80), "Pic: " + folder_img_count[pos + now_col], text_img);
            }
            else if(menu_open && pos + now_col < folder.Length)
            {
                // With the side menu open, a smaller card sits left of it and takes no clicks.
                GUI.Box(new Rect(400, 335, 760, 410), string.Empty, text);
                GUI.Box(new Rect(400, 750, 760, 80), folder[pos + now_col].ToString(), title_folder);
            }

            // Arrows and the menu button draw at 90% opacity; opacity returns to 1 after them.
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 0.9f);

            if (!menu_open)
            {
                // Changing folders stops every running coroutine, pending image downloads
                // included, destroys the old icon and loads the new one; now_col stays within 0 to
                // folder.Length - 1.
                if (now_col > 0 && GUI.Button(new Rect(0, 290, 200, 500), string.Empty, left))
                {
                    now_col -= 1;
                    folder_image_count = 0;
                    StopAllCoroutines();
                    Destroy(images[0]);
                    image_set();
                }
                if (now_col < folder.Length - 1 && GUI.Button(new Rect(1920-200, 290, 200, 500), string.Empty, right))
                {
                    now_col += 1;
                    folder_image_count = 0;
                    StopAllCoroutines();
                    Destroy(images[0]);
                    image_set();
                }
            }

            if (GUI.Button(new Rect(40, 20, 150, 150), MenuOpen, string.Empty))
            {

                if (!menu_open)
                {
                    menu_open = true;
                    menu_pos_A = 1920;
                    menu_pos_B = 1920-360;
                }
                else
                {
                    menu_open = false;
                    menu_pos_A = 0;
                    menu_pos_B = 1920;
                }
            }
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);

            btn_cow_count = 0;
            btn_row_count = 0;

            // Link buttons sit at menu_pos + 80: x 2000, off-screen, when closed and 1640 when
            // open.
            if (GUI.Button(new Rect(menu_pos + 80, 120, 200, 200), vk, string.Empty)) { Application.OpenURL("https://vk.com/wallpaper_gallery"); }
            if (GUI.Button(new Rect(menu_pos + 80, 120 + 320, 200, 200), gp, string.Empty)) { Application.OpenURL("https://plus.google.com/000000000000000000000/posts"); }
            if (GUI.Button(new Rect(menu_pos + 80, 120 + 320 + 320, 200, 200), site, string.Empty)) { Application.OpenURL("http://wallpaper-gallery.example/"); }
        }

        if (image_preview)
        {
            if (www != null)
            {
                // Thin bar along the top while the current image downloads.
                if (www.progress * 100 != 100)
                {
                    GUI.DrawTexture(new Rect(0, 0, load_width, 20), load_image);
                }

                if (www.progress * 100 == 100)
                {
                    // After alpha_time, opacity drops 0.01 per OnGUI call, and Unity calls OnGUI
                    // several times per frame, so the fade takes about 100 calls. The colour stays
                    // set for the rest of the preview block, save pop-ups included.
                    if (Time.time > alpha_time)
                    {
                        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
                        alpha -= 0.01f;
                    }

                    GUI.DrawTexture(new Rect(0, 0, 1920, 130), bg_title);

                    // The on-screen arrows also set alpha to 0, so the overlay stays hidden on the
                    // next image until a tap.
                    if (GUI.Button(new Rect(0 - 40, 290, 300, 500), string.Empty, left))
                    {
                        if (image_count > 0)
                        {
                            image_count--;
                            file_name = GetFileName(list[image_count]);
                            StartCoroutine(Image_Load(list[image_count]));
                            alpha = 0;
                        }
                    }
                    if (GUI.Button(new Rect(1920 - 260, 290, 300, 500), string.Empty, right))
                    {
                        if (image_count < list.Length - 1)
                        {
                            image_count++;
                            file_name = GetFileName(list[image_count]);
                            StartCoroutine(Image_Load(list[image_count]));
                            alpha = 0;
                        }
                    }

                    // The delay lets the Saving pop-up draw before save_start runs the encoding
                    // and file write on the main thread.
                    if (GUI.Button(new Rect(1770, 10, 100, 100), string.Empty, download))
                    {
                        saved = true;
                        Invoke("save_start", 0.3f);
                    }

                    // One-based counter: image_count 0 in a 12-line list reads 1/12.
                    GUI.Box(new Rect(20, 30, 400, 60), select_name_folder + " - " + (image_count + 1) + "/" + list.Length, text_title);

                    GUI.Box(new Rect(1300, 30, 400, 60), "Size: " + home.width + "x" + home.height + " pixel", size);
                }
            }

            if (saved)
            {
                GUI.DrawTexture(new Rect(1920 / 2 - 250, 440, 500, 200), bg_title);
                // text_title is shared with the title bar, so its size and alignment are put back
                // after this box.
                text_title.fontSize = 65;
                text_title.alignment = TextAnchor.MiddleCenter;
                GUI.Box(new Rect(1920 / 2 - 300, 490, 600, 100), "Saving...", text_title);
                text_title.alignment = TextAnchor.MiddleLeft;
                text_title.fontSize = 45;
            }
            if (saved_complete)
            {
                GUI.DrawTexture(new Rect(1920 / 2 - 250, 440, 500, 200), bg_title);
                text_title.fontSize = 45;
                text_title.alignment = TextAnchor.MiddleCenter;
                GUI.Box(new Rect(1920 / 2 - 300, 490, 600, 100), "Image saved in\nAnimPic folder", text_title);
                text_title.alignment = TextAnchor.MiddleLeft;
                text_title.fontSize = 45;
                // Queued again on every call while the flag holds; the first call, 2 s later,
                // clears it.
                Invoke("save_comp", 2f);
            }
        }

        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
        // Quit confirmation; OK loads the End scene, which closes the app after its own delay.
        if (exit)
        {
            text_new.alignment = TextAnchor.MiddleCenter;
            text_new.fontSize = 40;
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 0.6f);
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
            GUI.DrawTexture(new Rect(1920 / 2 - 300, 390, 600, 300), load_image);
            GUI.Box(new Rect(1920 / 2 - 300 + 10, 390 + 75, 600, 50), "Are you sure\nyou want to quit?", text_new);
            text_new.fontSize = 25;
            text_new.alignment = TextAnchor.MiddleRight;

            if (GUI.Button(new Rect(690, 590, 250, 80), "Cancel", button_new))
            {
                exit = false;
            }
            if (GUI.Button(new Rect(980, 590, 250, 80), "OK", button_new))
            {
                Application.LoadLevel("End");
                exit = false;
            }

        }

        if (home)
        {
            text_new.fontSize = 65;
            GUI.Box(new Rect(0, 0, 1000, 100), "" + Debug_Info, text_new);
            text_new.fontSize = 25;
        }
    }

    IEnumerator Image_Load(string url)
    {
        // Replacing the shared www makes the progress bar and preview checks follow this request.
        www = new WWW(url); LodString += "+++" + www + "Image_Load";
        yield return www;
        GC.Collect();
        // Frees the previous image's texture before replacing it.
        Destroy(home);
        home = www.texture;

        // The name without .jpg is logged with the folder name as "Folder Image: name".
        file_name = GetFileName(list[image_count]).Replace(".jpg", "");
        if (GoogleAnalytics.instance){GoogleAnalytics.instance.LogScreen(folder[pos + now_col].ToString() + " Image: " + file_name);}

        GC.Collect();
    }
    
    IEnumerator Folder_Image(string url)
    {
        image_www = new WWW(url); LodString += "+++" + image_www + "Folder_Image";
        yield return image_www;
        // Frees the previous icon and keeps the new one compressed to lower its memory use.
        Destroy(images[folder_image_count]);
        images[folder_image_count] = image_www.texture;
        images[folder_image_count].Compress(true);
        // Counting up before image_set makes that call take its else branch, so one icon loads per
        // folder change.
        folder_image_count += 1;
        folder_loader = image_www.progress;
        image_set();
        GC.Collect();
    }

    IEnumerator Folder_Count(string url)
    {
        // A local www, so this request leaves the field used for image progress alone.
        WWW www = new WWW(url); LodString += "+++" + www + "Folder_Count";
        yield return www;
        // A failed download or anything but a bare integer keeps Lenght_pack; the config is read
        // anyway, and its count_pic sets the length.
        int count;
        if (int.TryParse(www.data, out count)) { Lenght_pack = count; }
        // Update sees this flag and calls LoadConfig on its next frame.
        start = true; LodString += "+++" + start;
    }

    IEnumerator Folder_Load(string url)
    {
        pic_www = new WWW(url); LodString += "+++" + url + "Folder_Load";
        yield return pic_www;
        LodString += "+++" + pic_www.data;
        // One URL per line; LF or CRLF, and empty lines are skipped.
        list = pic_www.data.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        // list_name holds the same lines as list.
        list_name = pic_www.data.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        // Needs at least one URL; with none, list[0] throws and no image loads.
        StartCoroutine(Image_Load(list[0]));
    }
    void LoadConfig()
    {
        // The reader opens the config as a URL or file path; with DTDs prohibited, a document that
        // has a DOCTYPE throws when read.
        using (XmlTextReader xmlReader = new XmlTextReader(xmlString[nowCountSet-1])) { LodString += "+++" + xmlReader + "xml";
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;
            // Only the first node is checked: a count_pic element there overrides the downloaded
            // count, while an XML declaration or any other first node leaves it. A missing or
            // non-numeric lenght attribute throws here, outside the try.
            if (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if ("count_pic" == xmlReader.Name)
                    {
                        Lenght_pack = int.Parse(xmlReader.GetAttribute("lenght"));
                        
                    }
                }
            }
            try
            {
                int ii = 0;
                // Arrays take Lenght_pack entries; with fewer folder elements the rest stay null
                // or 0, and folder.Length is still Lenght_pack.
                folder = new string[Lenght_pack];
                folder_link = new string[Lenght_pack];
                folder_ico = new string[Lenght_pack];
                folder_img_count = new int[Lenght_pack];
                images = new Texture2D[1];

                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if ("folder" == xmlReader.Name)
                        {
                            folder[ii] = xmlReader.GetAttribute("name").ToString();
                            folder_link[ii] = xmlReader.GetAttribute("link").ToString();
                            folder_ico[ii] = xmlReader.GetAttribute("image").ToString();
                            // A missing name, link or image attribute throws on ToString, a bad
                            // count throws in int.Parse, and a folder past Lenght_pack throws on
                            // the index.
                            folder_img_count[ii] = int.Parse(xmlReader.GetAttribute("count"));

                            ii++;
                        }
                    }
                }
            }
            catch
            {
                // A bad folder element ends the loop here; the menu shows the folders read before it.
            }
            // Runs even when reading stopped early, so the menu opens with whatever was read.
            Menu_folder = true;
            image_set();
        }
    }

    void Button_Set()
    {
        button_active = false;
    }

    void save_comp()
    {
        saved_complete = false;
    }
    void save_start()
    {
        // Writes the file first, then passes its path to the gallery save; didSave holds that
        // call's result.
        string FilenameOfSavedImage = saveScreenshotToSDCard();
        didSave = EtceteraAndroid.saveImageToGallery( FilenameOfSavedImage, "My image from Unity" );
        Debug.Log( "did save to gallery: "+didSave);
    }

    string saveScreenshotToSDCard()
    {
        // create our encoder for the texture
        JPGEncoder encoder = new JPGEncoder(home, 100);

        // The connection scene creates this folder at start-up; the file write needs it to exist.
        string folderName =  Application.persistentDataPath + "/AnimPic";
        // The name holds the date and the 24-hour time to the millisecond, so saves do not overwrite
        // each other.
        string path = Path.Combine(folderName, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff")+".jpg");
        
        LodString += "+++" + path;

        // The bytes come from the encoder built on home, the downloaded full image, not from the
        // screen.
        File.WriteAllBytes(path, encoder.GetBytes());

        // Switches the pop-up from Saving to saved; save_comp clears it 2 s later.
        saved = false;
        saved_complete = true;
        return path;
    }
    string GetFileName(string hrefLink)
    {
        return Path.GetFileName(hrefLink.Replace(@"/", @"\"));
    }
    public static void AutoResize(int screenWidth, int screenHeight)
    {
        Vector2 resizeRatio = new Vector2((float)Screen.width / screenWidth, (float)Screen.height / screenHeight);
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(resizeRatio.x, resizeRatio.y, 1.0f));
    }

}
