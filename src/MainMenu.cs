/*
 * Runs the title screen and its single page of three buttons, built on the paging and sliding
 * logic of Menu. The static flags firstBoot and introShowing outlive a scene reload, so only the
 * first visit shows the tap-to-start splash; later visits reveal the small title and social
 * buttons at once. Start sets the frame rate, applies the saved music setting, spawns the buttons
 * and opens the scene transition, and a second later syncs iCloud. Each frame, once the intro
 * ends, UpdateFunction does a one-time Game Center sign-in, shows any queued rating prompt and
 * drives the splash fade before handing over to the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class MainMenu : Menu
{
    private Object menuButtonPrefab;
    private List<Type[]> menu = new List<Type[]>();
    Type[] page1 = new Type[]
    {
        typeof(StartButton),
        typeof(OptionsButton),
        typeof(CreditsButton),
    };

    public GameObject Title, TitleHD;
    public GameObject GCButton;
    public GameObject FBButton;
    public GameObject TWButton;
    public GameObject FollowUs;
    public GameObject Privolix;
    public GameObject TitleSmall;
    public GameObject giftizButton;

    float alpha = 1f;
    
    public static bool firstBoot = true;

    public static bool introShowing = true;

    /// <summary>
    /// Ends the intro and applies the saved music choice: a stored 0 stops the music, while a
    /// missing key or any other value plays it.
    /// </summary>
    public static void IntroOver()
    {
        introShowing = false;
        if (PlayerPrefs.HasKey("Music") && PlayerPrefs.GetInt("Music") == 0)
        {
            GameObject.Find("Music").audio.Stop();
        }
        else
        {
            GameObject.Find("Music").audio.Play();
        }
    }

    public static bool ShowRatingAfterGame = false;
    static bool authenticatedPlayed = false;

    /// <summary>
    /// Sends up to two queued entries, keys "eatbug0" and "eatbug1", one at a time. A successful
    /// post deletes its key so it is not sent again. The first error stops the loop, so that entry
    /// and any later ones stay stored for another attempt.
    /// </summary>
    IEnumerator PostEatbugMultiple()
    {
        for (int i = 0; i < 2; ++i)
        {
            if (PlayerPrefs.HasKey("eatbug"+i))
            {
                string msg = PlayerPrefs.GetString("eatbug"+i);

                WWWForm postForm = new WWWForm();

                postForm.AddField("eatbug_multiple", msg);

                WWW upload = new WWW("http://scores.example/munchtime", postForm);

                // Wait until the upload is done
                yield return upload;

                if (upload.error == null)
                {
                    PlayerPrefs.DeleteKey("eatbug"+i);
                }
                else{
                    print("error?: " + upload.error);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Same queue-and-retry pattern as PostEatbugMultiple, for the keys "retry0" and "retry1"
    /// posted as the "retry_multiple" field.
    /// </summary>
    IEnumerator PostRetryMultiple()
    {
        for (int i = 0; i < 2; ++i)
        {
            if (PlayerPrefs.HasKey("retry" + i))
            {
                string msg = PlayerPrefs.GetString("retry" + i);
                WWWForm postForm = new WWWForm();

                postForm.AddField("retry_multiple", msg);

                WWW upload = new WWW("http://scores.example/munchtime", postForm);

                // Wait until the upload is done
                yield return upload;

                if (upload.error == null)
                {
                    PlayerPrefs.DeleteKey("retry" + i);
                }
                else{
                    print("error?: " + upload.error);
                    break;
                }
            }
        }
    }



    void OnDestroy()
    {
        menuButtonPrefab = new Object();
        menuButtonPrefab = null;
    }

	// Use this for initialization
    void Start()
    {
        // Caps the frame rate at 60 on devices and sets 1000 in the editor.
        if (!Application.isEditor)
            Application.targetFrameRate = 60;
        else
            Application.targetFrameRate = 1000;

        // On a return visit the splash is skipped: the pulsing tap-to-start renderers are turned
        // off and the object is deactivated before the first frame.
        if (!firstBoot)
        {

            GameObject tts = GameObject.Find("TapToStart");

            Renderer[] rends = tts.GetComponent<AlphaPulse>().rends;

            foreach (Renderer r in rends)
            {
                r.enabled = false;
            }

            tts.active = false;
        }
        
        // A stored 0 silences the music. On first boot the music is otherwise left alone, because
        // IntroOver starts it when the intro ends.
        if (PlayerPrefs.HasKey("Music") && PlayerPrefs.GetInt("Music") == 0)
        {
            GameObject.Find("Music").audio.Stop();
        }
        else if (!firstBoot)
        {
            GameObject.Find("Music").audio.Play();
        }

        // The pages are left-to-right
        menu.Add(page1);

        // pageCenter and PAGE_COUNT must be set before SpawnMenuPages. Here PAGE_COUNT is 1, and
        // the override below never calls the base version, so no page dots are made.
        pageCenter = transform.position;

        PAGE_COUNT = menu.Count;

        menuButtonPrefab = Resources.Load("Prefabs/HUD/GreenButton");
        SpawnMenuPages();

        MenuTransition.Instance.Open();

        // Deferred by one second via Invoke, which needs the method name as a string.
        Invoke("SynchronizeCloud", 1);
    }

    /// <summary>
    /// The first run with no stored choice turns iCloud on (stores 1) and syncs. After that it
    /// syncs only while the stored value is 1.
    /// </summary>
    void SynchronizeCloud()
    {
        if (iCloudBinding.isiCloudAvailable())
        {
            if (PlayerPrefs.HasKey("iCloud"))
            {
                if (PlayerPrefs.GetInt("iCloud") == 1)
                    iCloudBinding.synchronize();
            }
            else
            {
                PlayerPrefs.SetInt("iCloud", 1);
                iCloudBinding.synchronize();
            }
        }
    }

    /// <summary>
    /// Does nothing while the intro plays. After that, sign-in runs once per process because
    /// authenticatedPlayed is static; a queued rating prompt shows on whichever visit finds it.
    /// </summary>
    protected override void UpdateFunction()
    {
        if (introShowing)
            return;

        if (!authenticatedPlayed)
        {
            if (GameCenterBinding.isGameCenterAvailable() && !GameCenterBinding.isPlayerAuthenticated())
            {
                GameCenterBinding.authenticateLocalPlayer();
                GameCenterBinding.showCompletionBannerForAchievements();
            }

            authenticatedPlayed = true;
        }

        if (ShowRatingAfterGame)
        {

            ShowRatingAfterGame = false;
            RateOurGame.Singleton.Ask(true);
        }

        // GOING FROM SPLASH TO MENU ON TAP
        if (firstBoot)
        {
            // A release starts the fade only if the rating screen is not covering the menu. The
            // started flag makes this run once.
            if (ChamInput.MouseReleased && !started && !RateOurGame.ShowingRateScreen)
            {
                started = true;

                GameObject tts = GameObject.Find("TapToStart");

                Renderer[] rends = tts.GetComponent<AlphaPulse>().rends;

                foreach (Renderer r in rends)
                {
                    r.enabled = false;
                }

                tts.active = false;
            }

            if (started && !faded)
            {
                // Alpha drops by 4 per second, so the title fades from 1 to 0 in about a quarter
                // of a second. Title and TitleHD share the same colour each frame.
                alpha -= Time.deltaTime * 4;

                Color tempColor = Title.GetComponent<Sprite>().color;
                tempColor.a = alpha;

                Title.GetComponent<Sprite>().SetColor(tempColor);
                TitleHD.GetComponent<Sprite>().SetColor(tempColor);

                // When the fade finishes, the menu swaps to the small title and social buttons and
                // opens the first menu. Clearing firstBoot sends every later load of this scene
                // down the instant branch.
                if (alpha <= 0)
                {
                    faded = true;
                    Title.SetActiveRecursively(false);
                    TitleSmall.SetActiveRecursively(true);

                    if (RateOurGame.market == AndroidMarket.APPLE)
                    {
                        giftizButton.active = true;
                    }
                    FBButton.active = true;
                    TWButton.active = true;
                    FollowUs.active = true;
                    Privolix.active = true;


                    HudManager.OpenFirstMenu(1);

                    firstBoot = false;
                }
            }
        }
        // insta 
        else if (!started)
        {
            // Return visits do the same reveal in one frame. The small title appears here only if
            // the menu is already active; otherwise DoneMoving shows it once the slide-in ends.
            Title.SetActiveRecursively(false);
            if (menuActive)
            {
                TitleSmall.SetActiveRecursively(true);
                if (RateOurGame.market == AndroidMarket.APPLE)
                {
                    giftizButton.active = true;
                }
            }
            FBButton.active = true;
            TWButton.active = true;
            FollowUs.active = true;
            Privolix.active = true;
            
            HudManager.OpenFirstMenu(1);

            started = true;

            // Back from a game: the first rating prompt (no-op once asked or rated).
            RateOurGame.Singleton.Ask(false);
        }


        // The base class animates slides and page swipes. The early return during the intro skips
        // this too.
        base.UpdateFunction();
    }

    /// <summary>
    /// menuActive is cleared by MoveOut and set by MoveIn, so this shows the small title only at
    /// the end of a slide-in.
    /// </summary>
    protected override void DoneMoving()
    {
        if (menuActive)
        {
            TitleSmall.SetActiveRecursively(true);
            if (RateOurGame.market == AndroidMarket.APPLE)
            {
                giftizButton.active = true;
            }
        }

        base.DoneMoving();
    }

    /// <summary>
    /// Builds one button per listed type on a copy of the green button prefab. Each page's column
    /// is offset by ScreenWidth per page index, which is 1200 until LateUpdateFunction rescales it.
    /// </summary>
    protected override void SpawnMenuPages()
    {
        for(int i = 0; i < menu.Count; i++)
        {
            GameObject[] temp = new GameObject[menu[i].Length];
            for (int j = 0; j < menu[i].Length; j++)
            {
                GameObject menuButton = Instantiate(menuButtonPrefab) as GameObject;

                if (!touched)
                    touched = menuButton.renderer.material.mainTexture.width == menuButton.renderer.material.mainTexture.width;

                menuButton.transform.parent = transform;

                menuButton.AddComponent(menu[i][j]);

                Sprite menuButtonSprite = menuButton.GetComponent<Sprite>();

                // With 3 buttons and spacing 140, y is 50 - h/2 + 210 - 140j, where h is the
                // sprite height. That gives 260 - h/2, 120 - h/2 and -20 - h/2 for j = 0, 1 and 2.
                menuButton.transform.localPosition = new Vector3(ScreenWidth * i, 50 - menuButtonSprite.height * 0.5f + 0.5f * menu[i].Length * spacing - spacing * j, 0);

                // Buttons start hidden. The base class's ActivatePages and DisableInactivePages
                // turn them on during a slide-in.
                menuButton.SetActiveRecursively(false);

                temp[j] = menuButton;
            }

            menuButtons.Add(temp);
        }
    }

    static bool touched = false;

    /// <summary>
    /// Per-instance flags, reset on each scene load, unlike the static firstBoot. started marks
    /// that the reveal has run; faded marks the end of the splash fade.
    /// </summary>
    bool started = false;
    bool faded = false;
}
