/*
 * These tests boot a level through Scenes.BootLevel, run the engine for a few frames and then look
 * up the built objects to check each piece got its fields from the level file. The second test
 * writes its own level text into a temporary copy of the Resources folder. It points
 * Engine.ResourcesPath at that copy, so Resources.Load reads the text from there. It runs under
 * two cultures to show the numbers in the file are read the same way whatever the phone's decimal
 * separator is.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>Level load: LevelLoader builds the level file's pieces and opens the level.</summary>
public class LevelLoadTests
{
    [Fact]
    public void LevelFileBuildsItsPiecesAndOpensTheLevel()
    {
        // mystic_level_18: camera bounds and theme 1, a wind funnel, an arrow, a flesh eater.
        Scenes.BootLevel(1, 17);
        Engine.Run(2);

        Assert.Empty(Engine.Errors);
        Assert.Equal("2-18", GameObject.Find("LevelName").GetComponent<TextSprite>().Text);
        Assert.False(MenuTransition.Covering);

        CameraFollow cam = Object.FindObjectOfType<CameraFollow>();
        // The level's bounds are expected twice, in the four limit fields and in the four view
        // fields, so the view starts out as large as the limits.
        Assert.Equal(new[] { -800f, 1500f, -500f, 1200f, -800f, 1500f, -500f, 1200f },
            new[] { cam.XMIN, cam.XMAX, cam.YMIN, cam.YMAX, cam.xViewMin, cam.xViewMax, cam.yViewMin, cam.yViewMax });
        Assert.Equal(CameraFollow.Theme.MYSTIC, cam.theme);
        // The Replace drops the " (Instance)" suffix that a renderer's own material copy carries,
        // so only the asset name is compared.
        Assert.Equal("Sky Mystic", cam.GetComponentInChildren<LoadSkyMaterial>().renderer.material.name.Replace(" (Instance)", ""));

        WindFunnel funnel = Object.FindObjectOfType<WindFunnel>();
        Assert.Equal(3, funnel.sections);
        Assert.True(funnel.shouldSpawnSteel);
        TutorialArrow arrow = Object.FindObjectOfType<TutorialArrow>();
        Assert.Equal(30f, arrow.distance);
        Assert.Equal(4f, arrow.speed);

        AnchorPoint eater = Object.FindObjectsOfType(typeof(AnchorPoint)).Cast<AnchorPoint>().Single(a => a.FleshEating);
        Assert.Equal(150f, eater.distance);
        Assert.True(eater.LookingRight);
        Assert.Equal(new Vector3(950, 920, 0), eater.transform.position);

        Assert.Equal("FlowerBlue", eater.name);
        Assert.Equal("WindFunnel", funnel.name);
        Assert.NotNull(Object.FindObjectOfType<OptionsMenuInGame>());
        Assert.NotNull(Object.FindObjectOfType<ScoreScreen>());
    }

    /// <summary>
    /// Each line is a piece name followed by semicolon fields; the {0} to {4} slots are where
    /// string.Format puts the optional fields, so an empty argument gives a line without them.
    /// </summary>
    const string Level =
        "Camera;-100;30;-100;0;0;0;1;1;1;-800;1400;-700;700;-800;1400;-700;700{0}\n" +
        "GroundGreen;-350;-150;0;0;0;0;7;3;1\n" +
        "Chameleon;-100;30;-5;0;0;0;1;1;1\n" +
        "ParralaxNear;300;-50;300;0;0;0;1;1;1{1}\n" +
        "SwingBall;480;420;5;0;0;0;1;1;1{2}\n" +
        "Text;300;500;-10;0;0;0;1;1;1;1;Hello;1{3}\n" +
        "FlowerGreen;200;270;0;0;0;0;1;1;1{4}\n" +
        "Bug;1000;-110;0;0;0;0;1;1;1\n";

    /// <summary>
    /// The optional fields (camera theme, parallax modifier, swing ball pivot, text scale, flesh
    /// eater with reach and facing) are applied when the line has them, on a phone whose language
    /// writes decimals with a comma too.
    /// </summary>
    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]
    public void OptionalFieldsApply(string culture)
    {
        // The five arguments are the theme 1 (checked as MYSTIC), parallax modifier 0.5, swing
        // pivot (0, 200, 0), text scale 2, and a flesh eater with reach 150 facing right.
        string text = string.Format(Level, ";1", ";0.5", ";0;200;0", ";2", ";1;150;1");
        string resources = Path.Combine(Path.GetTempPath(), "levelload-" + Guid.NewGuid().ToString("N"));
        // The level is written into a copy, so the real Resources folder is never changed; the
        // test relies on BootLevel(0, 0) opening terrarium_level_1.
        Copy(Path.Combine(AppContext.BaseDirectory, "Resources"), resources);
        File.WriteAllText(Path.Combine(resources, "Levels", "terrarium_level_1.txt"), text);
        CultureInfo phone = CultureInfo.CurrentCulture;
        try
        {
            // In de-DE a half is written "0,5", so reading "0.5" with the current culture would
            // fail or give a wrong value; both cultures must give 0.5.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            // Resources rebuilds its file index whenever this root differs from the one it
            // indexed, so no reset is needed here.
            Engine.ResourcesPath = resources;
            Scenes.BootLevel(0, 0);
            Engine.Run(1);

            Assert.Empty(Engine.Errors);
            Assert.Equal(CameraFollow.Theme.MYSTIC, Object.FindObjectOfType<CameraFollow>().theme);
            Assert.Equal(0.5f, Object.FindObjectOfType<Parralax>().parralaxModifier);
            Assert.Equal(new Vector3(0, 200, 0), Object.FindObjectOfType<SwingBall>().anchorOffset);
            // The tutorial font draws its glyphs at 0.6; scale 2 doubles them.
            TextSprite hello = Object.FindObjectsOfType(typeof(TextSprite)).Cast<TextSprite>().Single(t => t.Text == "Hello");
            // 0.6 × 2 = 1.2, compared to three decimal places.
            Assert.Equal(1.2f, hello.GetComponentInChildren<FontRect>().transform.localScale.x, 3);
            AnchorPoint flower = Object.FindObjectOfType<AnchorPoint>();
            Assert.True(flower.FleshEating);
            Assert.Equal(150f, flower.distance);
            Assert.True(flower.LookingRight);
        }
        finally
        {
            // This runs even when an assert fails; setting ResourcesPath back to null makes
            // Resources use the Resources folder under the base directory again.
            CultureInfo.CurrentCulture = phone;
            Engine.ResourcesPath = null;
            Directory.Delete(resources, true);
        }
    }

    static void Copy(string from, string to)
    {
        // Each path is mapped by replacing the source prefix with the target, and directories are
        // made before files so every File.Copy has a folder to write into.
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        // Creates the root even when the source has no subfolders.
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to));
    }
}
