using UnityEngine;

/// <summary>
/// Screen transition between scenes and levels. Close covers the screen over a short time and then
/// fires `transition`; Open uncovers it again. The cover is a plain object in front of the main
/// camera (placeholder, no art). Lives on a "MenuTransition" object that survives level loads.
/// The screen starts covered: the first opening is the game's intro, and once it has uncovered the
/// main menu the intro is over (MainMenu.IntroOver starts the music and lets the menu take taps).
/// </summary>
public class MenuTransition : MonoBehaviour
{
    public delegate void TransitionEvent();

    /// <summary>
    /// Fired once the screen is fully covered. Handlers usually remove themselves.
    /// </summary>
    public TransitionEvent transition;

    public enum State
    {
        OPEN,
        CLOSING,
        CLOSED,
        OPENING
    }

    /// <summary>
    /// Seconds to cover or uncover the screen.
    /// </summary>
    const float DURATION = 0.5f;

    static MenuTransition instance = null;

    public static MenuTransition Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("MenuTransition");
                instance = go.AddComponent<MenuTransition>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    /// <summary>
    /// True while the screen is covered or being covered or uncovered: HUD buttons ignore taps.
    /// </summary>
    public static bool Covering
    {
        get { return instance != null && instance.state != State.OPEN; }
    }

    State state = State.CLOSED;

    /// <summary>
    /// 0 when the screen is clear, 1 when it is fully covered.
    /// </summary>
    float amount = 1;

    int direction = 1;

    string sceneToLoad;

    GameObject cover;

    void Awake()
    {
        cover = new GameObject("Cover");
        cover.transform.parent = transform;
    }

    /// <summary>
    /// Starts covering the screen, sliding in from the side opposite dir. When covered,
    /// `transition` fires. Closing an already covered screen fires it on the next frame.
    /// </summary>
    public void Close(int dir)
    {
        direction = dir >= 0 ? 1 : -1;

        if (state == State.CLOSED)
            amount = 1;

        state = State.CLOSING;
    }

    /// <summary>
    /// Starts uncovering the screen.
    /// </summary>
    public void Open()
    {
        if (state == State.OPEN)
        {
            EndIntro();
            return;
        }

        state = State.OPENING;
    }

    /// <summary>
    /// Covers the screen and then loads the scene.
    /// </summary>
    public void CloseAndLoad(string scene)
    {
        sceneToLoad = scene;
        transition -= LoadScene;
        transition += LoadScene;
        Close(1);
    }

    void LoadScene()
    {
        transition -= LoadScene;
        Application.LoadLevel(sceneToLoad);
    }

    void Update()
    {
        float step = Time.deltaTime / DURATION;

        if (state == State.CLOSING)
        {
            amount += step;

            if (amount >= 1)
            {
                amount = 1;
                state = State.CLOSED;

                if (transition != null)
                    transition();
            }
        }
        else if (state == State.OPENING)
        {
            amount -= step;

            if (amount <= 0)
            {
                amount = 0;
                state = State.OPEN;

                EndIntro();
            }
        }
    }

    /// <summary>
    /// Ends the main menu's intro after the first opening over it.
    /// </summary>
    void EndIntro()
    {
        if (!MainMenu.introShowing || FindObjectOfType(typeof(MainMenu)) == null)
            return;

        if (GameObject.Find("Music") != null)
            MainMenu.IntroOver();
        else
            MainMenu.introShowing = false;
    }

    /// <summary>
    /// Keeps the cover in front of the camera, sized to the view and slid in by `amount`.
    /// </summary>
    void LateUpdate()
    {
        cover.active = amount > 0;

        Camera cam = Camera.main;
        if (cam == null || amount <= 0)
            return;

        float height = cam.orthographicSize * 2;
        float width = height * Screen.width / Mathf.Max(1, Screen.height);

        cover.transform.position = cam.transform.position + Vector3.forward * 10 - Vector3.right * (direction * (1 - amount) * width);
        cover.transform.localScale = new Vector3(width, height, 1);
    }
}
