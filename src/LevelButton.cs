using UnityEngine;

/// <summary>
/// A level menu button for one level of one theme; its text is the level's number. A click
/// chooses that level and loads the level scene ("game") through the screen transition.
/// </summary>
public class LevelButton : HudElement
{
    public int theme = 0;
    public int level = 0;

    /// <summary>
    /// Sets the theme and level (both from 0) and the text ("1" to "21").
    /// </summary>
    public void SetLevel(int themeID, int levelID)
    {
        theme = themeID;
        level = levelID;
        SetText("" + (levelID + 1));
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        // The menu opens on this theme's page when the player comes back.
        LevelMenu.startingOffset = -1200 * theme;
        Menu.pageOffset = theme;

        LevelLoader.currentTheme = theme;
        LevelLoader.currentLevel = level;

        MenuTransition.Instance.CloseAndLoad("game");
    }
}
