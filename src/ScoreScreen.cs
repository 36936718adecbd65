/*
 * Plays the end-of-level score tally. MoveIn shows the screen, and 0.1 s later SetText sets the
 * star icons and rating title. When the slide-in ends, DoneMoving starts an Invoke chain of
 * StarBonus, FlowerBonus, TimeBonus and TotalScore. Each step adds its bonus to newScoreValue and
 * resets scoreTimer, so UpdateFunction counts the displayed score up over one second. Star and
 * flower steps with nothing to add pass straight to the next step.
 */
using System;

using UnityEngine;
using Object = UnityEngine.Object;

public class ScoreScreen : Menu
{
    public GameObject star1, star2, star3;
    public GameObject totalscore;
    public GameObject timebonus;
    public GameObject starbonus;
    public GameObject flowerbonus;
    public GameObject score;
    public GameObject title;
    public GameObject newHighscore;

    private TextSprite scoreSprite;

    // Use this for initialization
    void Start()
    {
        scoreSprite = score.GetComponent<TextSprite>();

        pageCenter = transform.position;

        SpawnMenuPages();
    }

    void OnDestroy()
    {
    }

    public override void MoveIn(int dir)
    {
        base.MoveIn(dir);

        // Reactivates the whole screen, then hides the stars and bonus panels so they can appear
        // in sequence.
        gameObject.SetActiveRecursively(true);

        totalscore.active = star3.active = star2.active = star1.active = false;

        starbonus.SetActiveRecursively(false);
        timebonus.SetActiveRecursively(false);
        flowerbonus.SetActiveRecursively(false);
        totalscore.SetActiveRecursively(false);

        Invoke("SetText", 0.1f);
    }

    void SetText()
    {

        // Star icons are cumulative: 2 stars show star1 and star2. Counts outside 0–3 leave the
        // title text unchanged.
        int stars = Objective.GetCurrentStars();

        if (stars > 2)
            star3.active = true;
        if (stars > 1)
            star2.active = true;
        if (stars > 0)
            star1.active = true;

        TextSprite ts = title.GetComponent<TextSprite>();
        switch (stars)
        {
            case 0:
                ts.Text = "Passable";
                ts.Init();
                break;
            case 1:
                ts.Text = "Reasonable";
                ts.Init();
                break;
            case 2:
                ts.Text = "Well Done!";
                ts.Init();
                break;
            case 3:
                ts.Text = "Excellent!";
                ts.Init();
                break;
        }



    }

    /// <summary>
    /// Replaces the base hook and starts the bonus chain a quarter second after the slide-in.
    /// </summary>
    protected override void DoneMoving()
    {
        Objective.CheckAchievements();

        Invoke("StarBonus", 0.25f);
    }

    void StarBonus()
    {
        // With no stars there is no star bonus, so FlowerBonus runs on the next Invoke with no
        // pause.
        if (Objective.GetCurrentStars() == 0)
        {
            Invoke("FlowerBonus", 0);
            return;
        }

        starbonus.SetActiveRecursively(true);
        totalscore.SetActiveRecursively(false);
        timebonus.SetActiveRecursively(false);
        flowerbonus.SetActiveRecursively(false);

        oldScoreValue = newScoreValue;
        // Worth 1000 per star; 2 stars add 2000.
        newScoreValue += Objective.GetCurrentStars() * 1000;
        scoreTimer = 0;

        Invoke("FlowerBonus", 1.25f);
    }

    void FlowerBonus()
    {
        int numunclaimed = 0;
        // Counts anchor points whose type is not LOTUS and awards 100 each: 3 such points add 300.
        // With none, the step moves straight to TimeBonus.
        Object[] objs = FindObjectsOfType(typeof(AnchorPoint));
        foreach (AnchorPoint ap in objs)
        {
            if (ap.type != AnchorPoint.AnchorType.LOTUS)
                numunclaimed++;
        }

        if (numunclaimed == 0)
        {
            Invoke("TimeBonus", 0);
            return;
        }

        starbonus.SetActiveRecursively(false);
        totalscore.SetActiveRecursively(false);
        timebonus.SetActiveRecursively(false);
        flowerbonus.SetActiveRecursively(true);

        oldScoreValue = newScoreValue;
        newScoreValue += numunclaimed * 100;
        scoreTimer = 0;

        Invoke("TimeBonus", 1.25f);
    }

    void TimeBonus()
    {
        starbonus.SetActiveRecursively(false);
        totalscore.SetActiveRecursively(false);
        timebonus.SetActiveRecursively(true);
        flowerbonus.SetActiveRecursively(false);

        oldScoreValue = newScoreValue;
        // Worth up to 2000, falling linearly to 0 at 60 seconds. A time of 15 gives (1 - 0.25) ×
        // 2000 = 1500. This step always shows, even when it adds 0.
        newScoreValue += Mathf.Clamp01(1f - Objective.GetCurrentTime() / 60f) * 2000;
        scoreTimer = 0;

        Invoke("TotalScore", 1.25f);
    }

    void TotalScore()
    {
        starbonus.SetActiveRecursively(false);
        totalscore.SetActiveRecursively(true);
        timebonus.SetActiveRecursively(false);
        flowerbonus.SetActiveRecursively(false);

        // The high-score marker's renderer follows Objective.NewHighscore.
        newHighscore.renderer.enabled = Objective.NewHighscore;

        print("NEW HIGH SCORE?: " + newHighscore.renderer.enabled);
    }

    /// <summary>
    /// No buttons are spawned. The parts are hidden at once, and 0.1 s later HideAll deactivates
    /// every child.
    /// </summary>
    protected override void SpawnMenuPages()
    {
        timebonus.active = flowerbonus.active = starbonus.active = totalscore.active = star3.active = star2.active = star1.active = false;

        Invoke("HideAll", 0.1f);
    }

    void HideAll()
    {
        foreach (Transform t in transform)
        {
            t.gameObject.SetActiveRecursively(false);
        }
    }
    
    float scoreTimer = 0;
    float scoreValue, newScoreValue, oldScoreValue;
    protected override void UpdateFunction()
    {
        if (scoreValue != newScoreValue)
        {
            scoreTimer += Time.deltaTime;
            // scoreTimer runs in seconds, so each count-up lasts one second. From 1000 to 3000,
            // half a second in shows 2000. At 1 s the values match and updating stops.
            scoreValue = Mathf.Lerp(oldScoreValue, newScoreValue, scoreTimer);

            scoreSprite.Text = "" + (int)scoreValue;
            scoreSprite.Init();
        }

        base.UpdateFunction();
    }


    protected override void LateUpdateFunction()
    {
        // Follows the camera like the base version, but without scaling to the camera size.
        transform.localPosition = currentPos + (Camera.main.transform.position + Vector3.forward * 50);
    }
}
