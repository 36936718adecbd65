/*
 * Drives the lizard through whole levels with a Player that sends press, release and tap commands,
 * steps the engine, and asserts on the Swing state, its rigidbody and the logged sounds. The
 * helpers at the top are shared by every test. Run appends each status line to the static printed
 * text, and Heard searches that text and Engine.Events. SwingFrom and LetGo move the lizard into
 * and out of SWING, so later steps start from a known state. Lizard is looked up afresh on each
 * read, which lets the restart tests tell a destroyed lizard from its replacement.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>
/// Tongue and swing, walking, paint, death and restart, played on the terrarium levels: a tap ends
/// the overview, then taps at the screen positions of the level's pieces.
/// </summary>
public class LizardTests
{
    /// <summary>Status lines since the test began (each line takes the engine's events with it).</summary>
    static string printed = "";

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one and empties the
    /// static text; without it Heard could find a sound logged by an earlier test.
    /// </summary>
    public LizardTests()
    {
        printed = "";
    }

    /// <summary>
    /// Found on every read rather than stored. After a restart the held Swing is destroyed, so it
    /// tests false, while this lookup returns the new lizard.
    /// </summary>
    static Swing Lizard => Object.FindObjectOfType<Swing>();

    static void Run(Player player, string command)
    {
        // Each status line is appended with a newline, so printed keeps every line of the test in
        // order.
        printed += player.Run(command) + "\n";
    }

    /// <summary>
    /// Name of the animation the lizard's sprite is playing now, such as "Lowshot", "Lick", "Hang"
    /// or "Roll" below.
    /// </summary>
    static string Anim(Swing lizard) => lizard.Sprite.animations[lizard.Sprite.CurAnimIndex].name;

    static bool Heard(string clip)
    {
        // Both places are searched because a sound event may already have gone into a printed
        // status line. The trailing space makes the clip match exactly: "Tong" would not match a
        // line reading "sound Tong_schiet2 ...".
        return Engine.Events.Any(e => e.StartsWith("sound " + clip + " ")) || printed.Contains("sound " + clip + " ");
    }

    /// <summary>Taps the flower and waits until the lizard hangs from it.</summary>
    static void SwingFrom(Player player, Swing lizard, AnchorPoint flower)
    {
        Run(player, At("tap", flower.transform.position));
        // The lizard has up to one second after the tap to reach SWING, which covers the tongue's
        // flight.
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.SWING, 1f));
    }

    /// <summary>A tap on empty sky lets go.</summary>
    static void LetGo(Player player, Swing lizard)
    {
        Run(player, "press 100 100");
        Run(player, "release");
        // Steps at most three frames and stops early once the lizard leaves SWING, so the assert
        // sees the state the release led to.
        for (int i = 0; i < 3 && lizard.GetState == Swing.State.SWING; i++)
            Engine.Step();
        Assert.Equal(Swing.State.FALL, lizard.GetState);
    }

    [Fact]
    public void TongueSwingLetGoFallAndLand()
    {
        Player player = Start(0, 0);
        Swing lizard = Lizard;
        AnchorPoint flower = Object.FindObjectOfType<AnchorPoint>();
        Tongue tongue = lizard.GetComponentInChildren<Tongue>();

        Run(player, At("press", flower.transform.position));
        Run(player, "release");
        // The time is read right after the release, so the delay checked below runs from the
        // moment the finger lifts.
        float shot = Time.time;
        Assert.True(StepUntil(() => tongue.isVisible, 1f));
        // Its strip runs from the mouth right up to the tip.
        Assert.Equal(tongue.Tip.localPosition.y, tongue.GetComponent<MeshFilter>().mesh.vertices.Max(v => v.y), 1);
        // A shot closer to level than 45 degrees uses Lowshot; as from Lick, the tongue leaves on
        // its frame 10: a quarter second in, at 40 frames a second.
        Assert.Equal("Lowshot", Anim(lizard));
        // Rounded to two decimals, the tongue must show between about 0.245 and 0.255 seconds
        // after the release.
        Assert.Equal(0.25f, Time.time - shot, 2);
        Assert.True(Heard("Tong_schiet2"));

        Assert.True(StepUntil(() => lizard.GetState == Swing.State.SWING, 1f));
        // The rope holds the body on its circle about the flower (its head, less the head's offset)
        // while it swings over the gap.
        Func<float> radius = () => Vector2.Distance(lizard.transform.position, flower.FlowerPos - flower.Offset);
        // The rope length is sampled only after a tenth of a second of swinging.
        Engine.Run(0.1f);
        float length = radius();
        // On every step the body must stay within 4 of that length. The wait ends, within 4
        // seconds, once the lizard is past x 450 and moving up, on the far side of its arc.
        Assert.True(StepUntil(() =>
        {
            Assert.InRange(radius(), length - 4f, length + 4f);
            return lizard.transform.position.x > 450f && lizard.rigidbody.velocity.y > 0f;
        }, 4f));

        LetGo(player, lizard);
        // Two velocities one step apart after letting go: x must not change to 3 decimals, and y
        // must drop by 735.75 / 60 ≈ 12.26 to 2 decimals, so only a vertical pull acts in the
        // fall.
        Vector3 v1 = lizard.rigidbody.velocity;
        Engine.Step();
        Vector3 v2 = lizard.rigidbody.velocity;
        Assert.Equal(v1.x, v2.x, 3);
        Assert.Equal(-735.75f / 60f, v2.y - v1.y, 2);

        // The events are cleared before the fall, so what Engine.Events holds afterwards comes
        // from here on.
        Engine.Events.Clear();
        Assert.True(StepUntil(() => lizard.GetState != Swing.State.FALL, 3f));
        // Any state but FALL ends the wait. That state must be STATIONARY, on the piece whose x is
        // exactly 925.
        Assert.Equal(Swing.State.STATIONARY, lizard.GetState);
        Assert.Equal(925f, lizard.SittingOn.transform.position.x);
        Assert.True(Heard("Grondplof"));
    }

    [Fact]
    public void WalkOnTheFloorThenAlongAMossyWallAndFallWhereTheMossEnds()
    {
        Player player = Start(0, 6);
        Swing lizard = Lizard;
        Vector3 start = lizard.transform.position;

        // On the floor: there and back, stopping where tapped.
        Run(player, At("tap", start + Vector3.left * 150f));
        // The state and the walk cursor change on the tap itself, before any step.
        Assert.Equal(Swing.State.WALK, lizard.GetState);
        Assert.True(lizard.WalkCursor.active);
        // When the walk ends, the cursor is hidden and the lizard stands 150 left of its start, to
        // one decimal.
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.STATIONARY, 2f));
        Assert.False(lizard.WalkCursor.active);
        Assert.Equal(start.x - 150f, lizard.transform.position.x, 1);
        // A pause of 1.5 seconds separates the two walks; the walk back must end within 1 of the
        // start.
        Engine.Run(1.5f);
        Run(player, At("tap", start));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.STATIONARY, 2f));
        Assert.InRange(lizard.transform.position.x, start.x - 1f, start.x + 1f);

        // Swinging and letting go towards the wall: its mossy left face holds the lizard.
        SwingFrom(player, lizard, Object.FindObjectOfType<AnchorPoint>());
        // The release waits until x passes 370, so the fall carries the lizard to the wall.
        Assert.True(StepUntil(() => lizard.transform.position.x > 370f, 3f));
        LetGo(player, lizard);
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.STATIONARY, 2f));
        // An UpDirection of Vector3.left shows it clings sideways to the wall. Half a second later
        // it is still there at x 570 to 3 decimals, so the moss holds it rather than letting it
        // slide.
        Assert.Equal(Vector3.left, lizard.UpDirection);
        Engine.Run(0.5f);
        Assert.Equal(Swing.State.STATIONARY, lizard.GetState);
        Assert.Equal(570f, lizard.transform.position.x, 3);

        // A tap on the wall below walks it down; the moss ends at y -400 and it falls there.
        Run(player, At("tap", new Vector3(650f, -500f, 0f)));
        // The tap below turns the state to WALK_WALL at once; y is recorded to prove the walk goes
        // down.
        Assert.Equal(Swing.State.WALK_WALL, lizard.GetState);
        float y = lizard.transform.position.y;
        Assert.True(StepUntil(() => lizard.GetState != Swing.State.WALK_WALL, 2f));
        Assert.True(lizard.transform.position.y < y);
        Assert.Equal(Swing.State.FALL, lizard.GetState);
        // Leaving WALK_WALL must mean FALL, with the lizard at most 70 below the moss's end when
        // the wait sees it.
        Assert.InRange(lizard.transform.position.y, -470f, -400f);
    }

    [Fact]
    public void PaintIsCaughtPulledInAndItsColourTaken()
    {
        // Booted without Start so the colour can be read on the first step, before the ground
        // acts: Blue first, Green a second later.
        Scenes.BootLevel(0, 1);
        Engine.Step();
        Chameleon cham = Lizard.GetComponent<Chameleon>();
        Assert.Equal(GroundRect.GroundColor.Blue, cham.currentColor);
        Player player = new Player();
        Engine.Run(1f);
        // The ground under the lizard gives its first colour.
        Assert.Equal(GroundRect.GroundColor.Green, cham.currentColor);
        player.Run("tap 480 320");
        Engine.Run(2.5f);

        Swing lizard = Lizard;
        AnchorPoint blueFlower = Object.FindObjectOfType<AnchorPoint>();
        Paint paint = Object.FindObjectOfType<Paint>();
        // The blue flower stays closed while the lizard is green.
        Assert.False(blueFlower.open);

        // A tap on the paint plays Lick, not Lowshot, and gives CATCH_BUG once the tongue holds
        // it.
        Run(player, At("tap", paint.transform.position));
        Assert.True(StepUntil(() => lizard.TongueTransform.GetComponent<Tongue>().isVisible, 1f));
        Assert.Equal("Lick", Anim(lizard));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.CATCH_BUG, 1f));
        Assert.True(Heard("opgelikt"));
        // The paint's distance from the tongue's base must shrink within one step, so the tongue
        // pulls the paint towards the lizard.
        float far = Vector3.Distance(paint.transform.position, lizard.TongueTransform.position);
        Engine.Step();
        Assert.True(Vector3.Distance(paint.transform.position, lizard.TongueTransform.position) < far);

        Assert.True(StepUntil(() => lizard.GetState == Swing.State.STATIONARY, 1f));
        // One step after the lizard is still, the paint object is destroyed (Unity's bool test is
        // false), the lizard is Blue and the blue flower is open.
        Engine.Step();
        Assert.False(paint);
        Assert.Equal(GroundRect.GroundColor.Blue, cham.currentColor);
        Assert.True(blueFlower.open);
    }

    [Fact]
    public void ThornsKillAndTheLevelRestartsCountedAfresh()
    {
        // Index 4 is the level shown as "1-5" below: the indexes count from zero, the name from
        // one.
        Player player = Start(0, 4);
        Swing lizard = Lizard;
        SwingFrom(player, lizard, Object.FindObjectOfType<AnchorPoint>());
        // Swinging 0.7 seconds before letting go sends the fall onto the thorns.
        Engine.Run(0.7f);
        LetGo(player, lizard);

        Assert.True(StepUntil(() => lizard.GetState == Swing.State.DEAD, 3f));
        Assert.True(Heard("Doorn-Hit"));
        // The "(Clone)" suffix shows a Doorn object was instantiated at the hit.
        Assert.NotNull(GameObject.Find("Doorn(Clone)"));
        // The dead lizard still exists 0.9 seconds later, so the restart is not immediate.
        Engine.Run(0.9f);
        Assert.True(lizard);

        // Ends once the held lizard is destroyed and a new one is found; half a second later it
        // stands at the spawn point.
        Assert.True(StepUntil(() => !lizard && Lizard, 4f));
        Engine.Run(0.5f);
        Assert.Equal(new Vector3(-100f, 30f, -5f), Lizard.transform.position);
        Assert.Equal("1-5", GameObject.Find("LevelName").GetComponent<TextSprite>().Text);
        // One flower counted and one star: counts start again from the rebuilt level instead of
        // adding to the old ones.
        Assert.Equal(1, AnchorPoint.numFlowers);
        Assert.Single(Object.FindObjectsOfType<Star>());
    }

    /// <summary>Falling, the Restart button, or both before the level closes: the level is built once again.</summary>
    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(true, true)]
    public void FallingBelowTheLevelOrTheRestartButtonRestarts(bool fall, bool button)
    {
        Player player = Start(0, 0);
        Swing lizard = Lizard;
        SwingFrom(player, lizard, Object.FindObjectOfType<AnchorPoint>());
        // With fall, the lizard is let go past x 50 and waited on until below y -700. One more
        // step is needed before the fall sound is logged.
        if (fall)
        {
            Assert.True(StepUntil(() => lizard.transform.position.x > 50f, 2f));
            LetGo(player, lizard);
            Assert.True(StepUntil(() => lizard.transform.position.y < -700f, 3f));
            Engine.Step();
            Assert.True(Heard("Voice_fall"));
        }
        if (button)
        {
            // With both, the button comes 0.6 seconds after the fall; with the button alone it is
            // tapped with no wait.
            Engine.Run(fall ? 0.6f : 0f);
            Run(player, At("tap", Object.FindObjectOfType<ResetButton>().transform.position));
            Assert.True(Heard("Knop_indruk"));
        }
        // The flower count is already zero right after the fall or tap, before the new level is
        // built.
        Assert.Equal(0, AnchorPoint.numFlowers);

        // However the restart began, one new lizard stands still on "1-1" with one flower counted.
        // The case with both shows the level is not built twice.
        Assert.True(StepUntil(() => !lizard && Lizard, 4f));
        Engine.Run(0.5f);
        Assert.Equal(Swing.State.STATIONARY, Lizard.GetState);
        Assert.Equal(1, AnchorPoint.numFlowers);
        Assert.Single(Object.FindObjectsOfType<Swing>());
        Assert.Equal("1-1", GameObject.Find("LevelName").GetComponent<TextSprite>().Text);
    }

    [Theory]
    [InlineData(460f, "Roll")]
    [InlineData(495f, "LandNoHop")]
    public void LandingMoreThan16DegreesOffVerticalRolls(float letGoX, string landing)
    {
        Player player = Start(0, 0);
        Swing lizard = Lizard;
        SwingFrom(player, lizard, Object.FindObjectOfType<AnchorPoint>());
        // The release comes on the first step past letGoX that follows reaching letGoX - 150, e.g.
        // past 460 after 310.
        Assert.True(StepUntil(() => lizard.transform.position.x > letGoX - 150f, 3f));
        Assert.True(StepUntil(() => lizard.transform.position.x > letGoX, 3f));
        LetGo(player, lizard);

        // Updated on every step still in FALL, so last ends as the velocity of the final falling
        // step, before the landing changes it.
        Vector3 last = lizard.rigidbody.velocity;
        Assert.True(StepUntil(() =>
        {
            if (lizard.GetState == Swing.State.FALL)
                last = lizard.rigidbody.velocity;
            return lizard.GetState != Swing.State.FALL;
        }, 3f));
        // Angle between up and the reversed velocity, i.e. how far the fall lies from straight
        // down: a straight drop gives 0. More than 16 must go with Roll, 16 or less with the other
        // animation.
        float angle = Mathf.Abs(MathUtils.AbsoluteAngleBetween(Vector3.up, -last.normalized));
        Assert.Equal(landing, Anim(lizard));
        Assert.Equal(landing == "Roll", angle > 16f);

        // A roll slows down and stops on the ground.
        Engine.Run(2f);
        Assert.Equal(0f, lizard.rigidbody.velocity.x);
        Assert.NotEqual("Roll", Anim(lizard));
        Assert.Equal(Swing.State.STATIONARY, lizard.GetState);
    }

    [Fact]
    public void LettingGoAbove450IsCappedTo600()
    {
        Player player = Start(0, 0);
        Swing lizard = Lizard;
        SwingFrom(player, lizard, Object.FindObjectOfType<AnchorPoint>());
        // The release waits for a speed above 455; right after letting go the speed must be
        // exactly 600 to 2 decimals.
        Assert.True(StepUntil(() => lizard.rigidbody.velocity.magnitude > 455f, 4f));

        LetGo(player, lizard);
        Assert.Equal(600f, lizard.rigidbody.velocity.magnitude, 2);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AShotInTheAirHoldsOnlyAFlowerOfTheLizardsColour(bool recolour)
    {
        Player player = Start(0, 3);
        Swing lizard = Lizard;
        // Sorted by x, so flowers[0] is the leftmost and flowers[1] the next.
        AnchorPoint[] flowers = Object.FindObjectsOfType<AnchorPoint>().OrderBy(f => f.transform.position.x).ToArray();
        SwingFrom(player, lizard, flowers[0]);
        // Let go past x 480 while rising, then 0.3 seconds of flight.
        Assert.True(StepUntil(() => lizard.transform.position.x > 480f && lizard.rigidbody.velocity.y > 0f, 4f));
        LetGo(player, lizard);
        Engine.Run(0.3f);

        AnchorPoint second = flowers[1];
        // The second flower must be 105 to 450 from the tongue's base, so the press makes a real
        // shot (SHOOT_TONGUE) rather than an instant hang.
        Assert.InRange(Vector3.Distance(second.transform.position, lizard.TongueTransform.position), 105f, 450f);
        Run(player, At("press", second.transform.position));
        Assert.Equal(ChamInput.Action.SHOOT_TONGUE, ChamInput.CurrentAction);
        // Taking another colour before the finger lifts: the shot still goes, the hold does not.
        if (recolour)
            lizard.GetComponent<Chameleon>().SetColor(GroundRect.GroundColor.Blue);
        Run(player, "release");

        Engine.Run(0.5f);
        // Half a second after release: without recolour the lizard hangs from the second flower;
        // with it, it keeps falling and stuckTo is null.
        Assert.Equal(recolour ? Swing.State.FALL : Swing.State.SWING, lizard.GetState);
        Assert.Equal(recolour ? null : second, lizard.stuckTo);
    }

    /// <summary>A shot whose flower turns to another colour before the tongue leaves misses; the next one still goes.</summary>
    [Fact]
    public void AMissedShotLetsTheNextOneGo()
    {
        Player player = Start(0, 0);
        Swing lizard = Lizard;
        Chameleon cham = lizard.GetComponent<Chameleon>();
        AnchorPoint flower = Object.FindObjectOfType<AnchorPoint>();
        // The colour turns Blue between press and release, so the flower differs when the tongue
        // leaves; a second later the lizard still stands.
        Run(player, At("press", flower.transform.position));
        cham.SetColor(GroundRect.GroundColor.Blue);
        Run(player, "release");
        Engine.Run(1f);
        Assert.Equal(Swing.State.STATIONARY, lizard.GetState);

        // Green again, and after a second's wait the same flower must still catch, so the missed
        // shot left nothing blocking.
        cham.SetColor(GroundRect.GroundColor.Green);
        Engine.Run(1f);
        SwingFrom(player, lizard, flower);
    }

    [Fact]
    public void AFlowerWithin105AttachesAtOnceAndOneOfAnotherColourCannotBeShot()
    {
        Player player = Start(0, 1);
        Swing lizard = Lizard;
        AnchorPoint blue = Object.FindObjectOfType<AnchorPoint>();
        Run(player, At("press", blue.transform.position));
        // A press on a flower of another colour is classed CANT_SHOOT at once; after release no
        // tongue shows and no shot sound plays.
        Assert.Equal(ChamInput.Action.CANT_SHOOT, ChamInput.CurrentAction);
        Run(player, "release");
        Engine.Run(0.5f);
        Assert.Equal(Swing.State.STATIONARY, lizard.GetState);
        Assert.False(lizard.TongueTransform.GetComponent<Tongue>().isVisible);
        Assert.False(Heard("Tong_schiet2"));

        // Blue now, with the flower moved next to its mouth: no shot, it hangs there at once.
        lizard.GetComponent<Chameleon>().SetColor(GroundRect.GroundColor.Blue);
        // The offset 60, 60, 6 puts the flower about √(60² + 60² + 6²) ≈ 85.1 from the tongue's
        // base, inside 105.
        blue.transform.position = lizard.TongueTransform.position + new Vector3(60f, 60f, 6f);
        Engine.Run(0.5f);
        Run(player, At("press", blue.transform.position));
        Run(player, "release");
        // The state must leave STATIONARY within 0.05 seconds and go straight to SWING on the blue
        // flower.
        Assert.True(StepUntil(() => lizard.GetState != Swing.State.STATIONARY, 0.05f));
        Assert.Equal(Swing.State.SWING, lizard.GetState);
        Assert.Equal(blue, lizard.stuckTo);
        Assert.Equal("Hang", Anim(lizard));
        Assert.False(Heard("Tong_schiet2"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void MossCountsOnlyOnItsOwnSide(int side)
    {
        Scenes.BootLevel(0, 0);
        Engine.Step();
        Swing lizard = Lizard;
        Vector3[] sides = { Vector3.up, Vector3.down, Vector3.left, Vector3.right };
        // InMoss is private, so it is reached by reflection and wrapped as a Func.
        MethodInfo inMoss = typeof(Swing).GetMethod("InMoss", BindingFlags.Instance | BindingFlags.NonPublic);
        Func<Vector3, bool> InMoss = d => (bool)inMoss.Invoke(lizard, new object[] { d });

        // Placed on the lizard and turned by side: 0 keeps 0°, 1 turns 180°, 2 turns 90°, 3 turns
        // -90°, matching up, down, left and right in sides.
        GameObject moss = (GameObject)Object.Instantiate(Resources.Load("LevelPieces/Moss"),
            lizard.transform.position, Quaternion.Euler(0f, 0f, new[] { 0f, 180f, 90f, -90f }[side]));
        Engine.Step();
        // Only the moss's own side returns true, and the diagonal (1, 1) normalized returns false
        // as well.
        for (int i = 0; i < 4; i++)
            Assert.Equal(i == side, InMoss(sides[i]));
        Assert.False(InMoss(new Vector3(1f, 1f, 0f).normalized));

        // Just after leaving a surface no side counts.
        lizard.inMoss = 2;
        Assert.False(InMoss(sides[side]));

        // With the moss destroyed and inMoss back to 0, a tenth of a second later the same side no
        // longer counts.
        Object.Destroy(moss);
        lizard.inMoss = 0;
        Engine.Run(0.1f);
        Assert.False(InMoss(sides[side]));
    }
}
