using UnityEngine;

/// <summary>
/// A button of the rate screen. It passes its answer ("Yes", "Not Now" or "No Thanks") to
/// RateOurGame and closes the screen. The screen is placed in front of the main camera when it
/// appears.
/// </summary>
public class RateButton : HudElement
{
    public string answer = "Not Now";

    protected override void Awake()
    {
        text = answer;
        base.Awake();
    }

    protected override void Start()
    {
        Transform root = transform.root;
        Camera cam = Camera.main;
        if (root != transform && cam != null)
            root.position = new Vector3(cam.transform.position.x, cam.transform.position.y, cam.transform.position.z + 40);

        base.Start();
    }

    protected override bool WorksUnderRateScreen
    {
        get { return true; }
    }

    bool answered = false;

    public override void MouseReleased()
    {
        if (answered)
            return;
        answered = true;

        base.MouseReleased();

        // The screen stays up a moment, so that this tap's release does not also reach what lies
        // under it (the main menu's tap to start reads the release a frame later).
        Invoke("Answer", 0.1f);
    }

    void Answer()
    {
        if (RateOurGame.Singleton != null)
            RateOurGame.Singleton.ButtonClicked(answer);
        else
            RateOurGame.ShowingRateScreen = false;

        Destroy(transform.root.gameObject);
    }
}
