using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>The start-up overview, the following camera and the touch cursors.</summary>
public class CameraTests
{
    [Fact]
    public void OverviewShowsTheLevelUntilATapAndScrollingOutShowsItAgain()
    {
        // 1-14 is wider than the overview, so a drag can scroll it.
        Scenes.BootLevel(0, 13);
        Player player = new Player();
        player.Run("wait 3");
        Camera cam = Camera.main;
        Assert.True(cam.GetComponent<CameraFollow>().StartUp);
        Assert.Equal(800f, cam.orthographicSize, 0);
        Assert.Contains("tap to start", Player.Texts());
        Assert.True(OnScreen(Object.FindObjectOfType<BugSpawn>().transform.position));

        float before = cam.transform.position.x;
        player.Run("drag 600 320 200 320");
        player.Run("wait 1");
        Assert.True(cam.transform.position.x > before + 50);
        Assert.True(cam.GetComponent<CameraFollow>().StartUp);

        player.Run("tap 480 320");
        player.Run("wait 2");
        Assert.False(cam.GetComponent<CameraFollow>().StartUp);
        Assert.DoesNotContain("tap to start", Player.Texts());
        Assert.True(cam.orthographicSize < 300);
        Assert.True(OnScreen(Object.FindObjectOfType<Swing>().transform.position));

        player.Run("scroll 1");
        player.Run("wait 2");
        Assert.True(cam.GetComponent<CameraFollow>().StartUp);
        Assert.Equal(800f, cam.orthographicSize, 0);
        Assert.Contains("tap to start", Player.Texts());
    }

    [Fact]
    public void CameraFramesTheLizardAndFlowerThenFollowsItsFall()
    {
        Player player = Start(0, 0);
        Camera cam = Camera.main;
        CameraFollow follow = cam.GetComponent<CameraFollow>();
        Swing lizard = Object.FindObjectOfType<Swing>();
        AnchorPoint flower = Object.FindObjectOfType<AnchorPoint>();
        Assert.True(OnScreen(lizard.transform.position));
        Assert.True(OnScreen(flower.transform.position));
        Assert.InRange(cam.orthographicSize, 200f, 210f);
        float restY = cam.transform.position.y;

        // Swing on the flower, let go early: the lizard drops into the gap.
        player.Run(At("tap", flower.transform.position));
        player.Run("wait 1.2");
        player.Run("tap 480 320");
        float lowest = restY;
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            float size = cam.orthographicSize;
            Vector3 p = cam.transform.position;
            Assert.InRange(size, 200f, 400f);
            Assert.InRange(p.y, follow.YMIN + size - 1, follow.YMAX - size + 1);
            Assert.InRange(p.x, follow.XMIN + size * 1.5f - 1, follow.XMAX - size * 1.5f + 1);
            lowest = Mathf.Min(lowest, p.y);
        }
        Assert.Equal(Swing.State.FALL, lizard.GetState);
        Assert.True(lowest < restY - 150);
    }

    /// <summary>
    /// 1-7: moss and thorns within 787 of the lizard's start are framed; walked 550 to the left
    /// they are out of range, and the view takes the flower alone, below the 400 cap.
    /// </summary>
    [Fact]
    public void WalkingAwayFromMossAndThornsLeavesThemOutOfTheView()
    {
        Player player = Start(0, 6);
        Swing lizard = Object.FindObjectOfType<Swing>();
        player.Run(At("tap", lizard.transform.position + Vector3.left * 300));
        Engine.Run(2);
        player.Run(At("tap", lizard.transform.position + Vector3.left * 250));
        Engine.Run(4);
        Assert.True(lizard.transform.position.x < -640);
        Assert.InRange(Camera.main.orthographicSize, 340f, 360f);
        Assert.True(OnScreen(Object.FindObjectOfType<AnchorPoint>().transform.position));
    }

    /// <summary>
    /// A bug (priority 4) on one side and a star (priority 1) on the other need more than the
    /// largest zoom: the bug is dropped and the view takes the star and the flower at full zoom.
    /// </summary>
    [Fact]
    public void TooBigAViewDropsTheLowestPriority()
    {
        Scenes.BootLevel(0, 0);
        Player player = new Player();
        player.Run("wait 3");
        BugSpawn bug = Object.FindObjectOfType<BugSpawn>();
        bug.transform.position = new Vector3(-790, 130, 0);
        GameObject star = (GameObject)Object.Instantiate(Resources.Load("LevelPieces/Star"), new Vector3(600, 30, 0), Quaternion.identity);
        player.Run("tap 480 320");
        player.Run("wait 3");

        Camera cam = Camera.main;
        Assert.Equal(400f, cam.orthographicSize, 0);
        Assert.True(OnScreen(star.transform.position));
        Assert.True(OnScreen(Object.FindObjectOfType<AnchorPoint>().transform.position));
        Assert.False(OnScreen(bug.transform.position));
    }

    /// <summary>A level narrower than the view is centred; a wider one pushes the view inside it.</summary>
    [Theory]
    [InlineData(0f, 400f, 200f)]
    [InlineData(0f, 2000f, 300f)]
    public void ViewStaysInsideTheLevelsViewBounds(float xViewMin, float xViewMax, float expectedX)
    {
        Start(0, 0);
        CameraFollow follow = Object.FindObjectOfType<CameraFollow>();
        follow.xViewMin = xViewMin;
        follow.xViewMax = xViewMax;
        Engine.Run(4);
        Assert.Equal(expectedX, Camera.main.transform.position.x, 0);
    }

    [Fact]
    public void CursorShowsWhatATouchWouldDo()
    {
        // 1-9: a blue flower while the lizard is green, and the ground it stands on.
        Start(0, 8);
        ChamCursor cursor = Object.FindObjectOfType<ChamCursor>();
        Swing lizard = Object.FindObjectOfType<Swing>();
        AnchorPoint blue = Object.FindObjectsOfType(typeof(AnchorPoint)).Cast<AnchorPoint>().Single(a => a.color == GroundRect.GroundColor.Blue);
        Press(blue.transform.position);
        Assert.Equal(new[] { false, true, false, false }, Shown(cursor));
        Assert.Equal(blue.transform.position.x, cursor.NoAction.transform.position.x);
        Release();

        Press(lizard.transform.position + Vector3.right * 120);
        Assert.Equal(new[] { false, false, true, false }, Shown(cursor));
        Release();

        // 1-11: a fling cannon of the lizard's colour; once inside, a touch aims the launch.
        Start(0, 10);
        cursor = Object.FindObjectOfType<ChamCursor>();
        AnchorPoint cannon = Object.FindObjectOfType<AnchorPoint>();
        Press(cannon.transform.position);
        Assert.Equal(new[] { true, false, false, false }, Shown(cursor));
        Assert.Equal(cannon.transform.position.x, cursor.TongueObject.transform.position.x);
        Release();
        Engine.Run(1.5f);
        Press(Object.FindObjectOfType<Swing>().transform.position + new Vector3(-100, -100, 0));
        Assert.Equal(new[] { false, false, false, true }, Shown(cursor));
        Release();
        Assert.False(cursor.Launch.active);
    }

    static void Press(Vector3 world)
    {
        Engine.SetMouse(Player.ToScreen(world), true);
        for (int i = 0; i < 3; i++)
            Engine.Step();
    }

    static void Release()
    {
        Engine.SetMouse(Input.mousePosition, false);
        Engine.Step();
    }

    static bool[] Shown(ChamCursor c)
    {
        return new[] { c.TongueObject.active, c.NoAction.active, c.Walk.active, c.Launch.active };
    }
}
