/*
 * Drives game components through the Play helpers and checks what they visibly do. The ZipToMouse
 * tongue hangs on a wall, pulls its lizard or pushes a loose ball. Performance counts scene
 * objects only every sixty frames and survives a level load. RandomText rebuilds its glyphs,
 * Plot's private marker follows a bulging path, and GiftizButton mirrors static binding state.
 * Each test builds its scene with Start or Scenes.Boot, advances time with Engine.Step, Engine.Run
 * or player wait commands, and reads results from components, Engine.Labels and Engine.Errors.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>The tools and editor aids: ZipToMouse, Performance, RandomText, Plot and GiftizButton.</summary>
public class ToolTests
{
    /// <summary>What ZipToMouse needs on its lizard: a rigidbody, the lizard's sprite with Lick and Hang, a tongue child.</summary>
    static GameObject ZipLizard(Vector3 position)
    {
        GameObject lizard = new GameObject("ZipLizard", typeof(Rigidbody), typeof(MeshRenderer), typeof(PackedSprite));
        lizard.transform.position = position;
        lizard.rigidbody.useGravity = false;
        lizard.GetComponent<PackedSprite>().animations = new[] {
            new TextureAnim { name = "Idle", frames = 1, loop = true },
            new TextureAnim { name = "Lick", frames = 14, fps = 40 },
            new TextureAnim { name = "Hang", frames = 4, fps = 10, loop = true } };
        // The tongue as the lizard's prefab has it: a base edge and a tip edge.
        GameObject tongue = new GameObject("Tongue", typeof(MeshFilter), typeof(MeshRenderer));
        // The tongue stays inactive while its edges are attached, so the Tongue component's
        // startup runs only after every transform field is assigned.
        tongue.active = false;
        tongue.transform.parent = lizard.transform;
        tongue.transform.localPosition = new Vector3(10, 10, -1);
        Tongue line = tongue.AddComponent<Tongue>();
        line.Tip = Part("Tip", tongue.transform, 0);
        line.botLeft = Part("BotLeft", tongue.transform, -5);
        line.botRight = Part("BotRight", tongue.transform, 5);
        // The top edges are children of Tip so they travel with it: the base is 10 wide (-5 to 5)
        // and the tip end 12 wide (-6 to 6).
        line.topLeft = Part("TopLeft", line.Tip, -6);
        line.topRight = Part("TopRight", line.Tip, 6);
        tongue.active = true;
        lizard.AddComponent<ZipToMouse>();
        return lizard;
    }

    /// <summary>
    /// Makes a bare child offset only along the parent's local x axis, with no rotation.
    /// </summary>
    static Transform Part(string name, Transform parent, float x)
    {
        Transform part = new GameObject(name).transform;
        part.parent = parent;
        part.localPosition = new Vector3(x, 0, 0);
        return part;
    }

    [Fact]
    public void ZipToMouseHangsOnAWallPullsTheBodyAndPushesARigidbody()
    {
        Player player = Start(0, 0);

        GameObject wall = (GameObject)Object.Instantiate(Resources.Load("LevelPieces/GroundGreen"), new Vector3(250, 100, 0), Quaternion.identity);
        // A kinematic body stays fixed, so a tap on this wall takes the hang-and-pull path rather
        // than the push path the free ball takes below.
        wall.AddComponent<Rigidbody>().isKinematic = true;
        GameObject lizard = ZipLizard(new Vector3(100, 60, 0));
        PackedSprite sprite = lizard.GetComponent<PackedSprite>();
        Rigidbody body = lizard.rigidbody;

        player.Run(At("tap", wall.transform.position));
        player.Run("wait 0.1");
        // After 0.1 s the lick is still running and the lizard has not moved.
        Assert.Equal("Lick", sprite.animations[sprite.CurAnimIndex].name);
        Assert.Equal(Vector3.zero, body.velocity);

        // Records the largest change in velocity over a single step. It must equal 5000 times the
        // fixed step, which means a constant pull; at a 0.02 step that is 100 per step.
        float maxStep = 0;
        for (int i = 0; i < 20; i++)
        {
            Vector3 v = body.velocity;
            Engine.Step();
            maxStep = Mathf.Max(maxStep, (body.velocity - v).magnitude);
        }
        Assert.Equal("Hang", sprite.animations[sprite.CurAnimIndex].name);
        Assert.Equal(5000f * Time.fixedDeltaTime, maxStep, 1);
        Assert.True(body.velocity.x > 0 && lizard.transform.position.x > 100);

        // A click while hanging lets go: no more pull.
        player.Run(At("tap", wall.transform.position));
        // The lizard is put back at rest so that any later velocity could only come from a pull
        // that should have ended.
        lizard.transform.position = new Vector3(100, 60, 0);
        body.velocity = Vector3.zero;
        Engine.Run(0.2f);
        Assert.Equal(Vector3.zero, body.velocity);

        // A ball with a rigidbody is pushed along the tongue.
        Object.Destroy(wall);
        GameObject ball = new GameObject("Ball", typeof(SphereCollider), typeof(Rigidbody));
        ball.transform.position = new Vector3(250, 100, 0);
        ball.GetComponent<SphereCollider>().radius = 30;
        ball.rigidbody.useGravity = false;
        // One step lets the new collider join the physics world before the tap aims at it.
        Engine.Step();
        player.Run(At("tap", ball.transform.position));
        player.Run("wait 0.4");
        Assert.True(ball.rigidbody.velocity.x > 0);
        // The push adds at most 500 times the fixed step. The 0.01 allows for float error, and the
        // lizard's own body stays still.
        Assert.True(ball.rigidbody.velocity.magnitude <= 500f * Time.fixedDeltaTime + 0.01f);
        Assert.Equal(Vector3.zero, body.velocity);

        // A wall 370 away, past the first frame's 333 of tongue, is still reached within 450.
        Object.Destroy(ball);
        wall = (GameObject)Object.Instantiate(Resources.Load("LevelPieces/GroundGreen"), new Vector3(530, 60, 0), Quaternion.identity);
        wall.AddComponent<Rigidbody>().isKinematic = true;
        // Half a second passes so the earlier lick has time to end before this tap.
        Engine.Run(0.5f);
        player.Run(At("tap", wall.transform.position));
        player.Run("wait 0.5");
        Assert.Equal("Hang", sprite.animations[sprite.CurAnimIndex].name);
        // Joins any logged errors into the failure message.
        Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
    }

    [Fact]
    public void PerformanceCountsEverySixtyFramesAndSurvivesLoads()
    {
        Scenes.Boot();
        Performance performance = Object.FindObjectOfType(typeof(Performance)) as Performance;
        Engine.Step();
        // Steps until the frame count is a multiple of 60, the only frames on which the labels are
        // refreshed.
        while (Time.frameCount % 60 != 0)
            Engine.Step();
        int counted = Count("GameObject");
        Assert.True(Count("Materials") > 0 && Count("Textures") > 0 && Count("Meshes") > 0 && counted > 0);

        for (int i = 0; i < 50; i++)
            new GameObject("Extra");
        // One frame later the count is still the old one, because no refresh has happened yet.
        Engine.Step();
        Assert.Equal(counted, Count("GameObject"));
        while (Time.frameCount % 60 != 0)
            Engine.Step();
        // At the next multiple of 60 the count takes in the 50 extra objects.
        Assert.True(Count("GameObject") >= counted + 50);

        Application.LoadLevel("game");
        Engine.Run(1.1f);
        Assert.True(performance != null);
        // After the load there is still exactly one Performance, so the surviving instance was not
        // duplicated.
        Assert.Single(Object.FindObjectsOfType(typeof(Performance)));
        Assert.Contains("Screen: 960 / 640", Engine.Labels);
    }

    /// <summary>
    /// Parses a label of the form "name: number". For "GameObject: 42", Substring(12) yields "42".
    /// Single throws if no label, or more than one, starts with the prefix.
    /// </summary>
    static int Count(string what)
    {
        string label = Engine.Labels.Single(l => l.StartsWith(what + ": "));
        return int.Parse(label.Substring(what.Length + 2));
    }

    [Fact]
    public void RandomTextRebuildsItsTextEveryFrame()
    {
        Scenes.Boot();
        GameObject go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/HUD/TextSprite"));
        TextSprite text = go.GetComponent<TextSprite>();
        text.Text = "abc";
        go.AddComponent<RandomText>();
        Engine.Step();
        // Keeps the first glyph so the test can show it is destroyed rather than reused.
        FontRect first = go.GetComponentsInChildren<FontRect>()[0];
        Assert.Equal(3, go.GetComponentsInChildren<FontRect>().Length);

        text.Text = "hello";
        Engine.Step();
        // A destroyed Unity object compares equal to null.
        Assert.True(first == null);
        Assert.Equal(5, go.GetComponentsInChildren<FontRect>().Length);
        Assert.Contains(Engine.Labels, l => l.StartsWith("Meshes "));
    }

    [Fact]
    public void PlotMovesItsMarkerAlongThePathToTheTangentPoint()
    {
        Scenes.Boot();
        Plot plot = new GameObject("Plot").AddComponent<Plot>();
        plot.launchPosition = Vector3.zero;
        plot.anchorPoint = new Vector3(300, 300, 0);
        plot.Radius = 100;
        // currentPos is private, so it is read through reflection.
        FieldInfo marker = typeof(Plot).GetField("currentPos", BindingFlags.Instance | BindingFlags.NonPublic);

        Engine.Step();
        Vector3 start = (Vector3)marker.GetValue(plot);
        Assert.True(start.magnitude < 5);
        Vector3 end = start;
        var path = new System.Collections.Generic.List<Vector3>();
        // Stops after 45 steps or once the marker is within 101 of the anchor, which is the radius
        // plus a margin of 1.
        for (int i = 0; i < 45 && (end - plot.anchorPoint).magnitude > 101; i++)
        {
            Engine.Step();
            end = (Vector3)marker.GetValue(plot);
            path.Add(end);
        }
        // The path ends where a line from the launch touches the circle about the anchor.
        Assert.Equal(100f, (end - plot.anchorPoint).magnitude, 0);
        // A dot product of 0 means the line from the launch is perpendicular to the radius, so it
        // is a tangent.
        Assert.Equal(0f, Vector3.Dot((end - plot.launchPosition).normalized, (end - plot.anchorPoint).normalized), 2);
        // On the way it bulges to the right of that line by a tenth of its width.
        Vector3 chord = (end - plot.launchPosition).normalized;
        // Turns the chord a quarter clockwise: a chord of (1, 0) gives a right of (0, -1).
        Vector3 right = new Vector3(chord.y, -chord.x, 0);
        // The largest sideways offset along the path must equal a tenth of the horizontal span,
        // rounded to whole units.
        Assert.Equal(0.1f * Mathf.Abs(end.x - plot.launchPosition.x), path.Max(p => Vector3.Dot(p - plot.launchPosition, right)), 0);
    }

    [Fact]
    public void GiftizButtonFollowsTheBindingAndReportsAClick()
    {
        // These statics are set before Start, so the scene begins with them in place.
        RateOurGame.market = AndroidMarket.APPLE;
        GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Badge;
        GiftizBinding.clicks = 0;
        try
        {
            Player player = Start();
            GiftizButton button = Object.FindObjectOfType(typeof(GiftizButton)) as GiftizButton;
            PackedSprite sprite = button.GetComponent<PackedSprite>();
            Assert.True(button.renderer.enabled);
            Assert.Equal("Badge", sprite.animations[sprite.CurAnimIndex].name);

            GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Invisible;
            Engine.Step();
            Assert.False(button.renderer.enabled);
            GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Warning;
            Engine.Step();
            Assert.True(button.renderer.enabled);
            Assert.Equal("Warning", sprite.animations[sprite.CurAnimIndex].name);

            // The tap returns the player's log line, which must mention the button sound.
            string line = player.Run(At("tap", button.transform.position));
            Assert.Equal(1, GiftizBinding.clicks);
            Assert.Contains("sound Knop_indruk", line);
        }
        finally
        {
            // Puts the shared statics back even if an assertion fails, so later tests start from
            // the defaults.
            RateOurGame.market = AndroidMarket.GOOGLE_PLAY;
            GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Invisible;
            GiftizBinding.clicks = 0;
        }
    }
}
