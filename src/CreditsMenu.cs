/*
 * Builds a credits screen as one menu page. Start records the page centre and a page count of one,
 * loads the button prefab, then spawns the page. Each non-blank credits line becomes a TextSprite
 * child, placed lineSpacing lower for each line index, and a back button cloned from the prefab is
 * added last. Every object starts inactive, and the whole set goes into menuButtons as a single
 * array.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Single-page credits menu: the credits text, one line under the other, and a back button.
/// </summary>
public class CreditsMenu : Menu
{
    private Object menuButtonPrefab;

    public string credits = "Credits\n\nMade with love\nby a small team\n\nThanks for playing!";

    Vector3 textPosition = new Vector3(0, 250, -50);
    float lineSpacing = 60;
    Vector3 backButtonPosition = new Vector3(0, -250, 0);

    // Use this for initialization
    void Start()
    {
        pageCenter = transform.position;

        PAGE_COUNT = 1;

        menuButtonPrefab = Resources.Load("Prefabs/HUD/GreenButton");
        SpawnMenuPages();
    }

    protected override void SpawnMenuPages()
    {
        List<GameObject> pageObjects = new List<GameObject>();

        // One text a line, from the top down.
        string[] lines = credits.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length == 0)
                continue;

            // i still counts skipped blank lines, so a blank line leaves a gap. With the default
            // text, "Made with love" is index 2 and sits at y = 250 - 60 * 2 = 130.
            pageObjects.Add(MakeLine(lines[i], textPosition + Vector3.down * lineSpacing * i));
        }

        GameObject backButton = Instantiate(menuButtonPrefab, transform.position, Quaternion.identity) as GameObject;

        backButton.layer = gameObject.layer;
        backButton.transform.parent = transform;
        backButton.AddComponent(typeof(BackButtonOptions));
        backButton.transform.localPosition = backButtonPosition;
        backButton.GetComponent<HudElement>().depth = -50;
        backButton.SetActiveRecursively(false);

        pageObjects.Add(backButton);

        menuButtons.Add(pageObjects.ToArray());
    }

    GameObject MakeLine(string line, Vector3 position)
    {
        TextSprite lineText = TextSprite.Make(transform, position);
        lineText.Text = line;
        lineText.Scale = 0.75f;
        lineText.Init();

        lineText.gameObject.SetActiveRecursively(false);
        return lineText.gameObject;
    }
}
