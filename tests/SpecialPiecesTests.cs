/*
 * Checks pieces that change how the lizard moves or how the scene looks, each on a level that
 * holds it: the cannon, wind funnel, lotus, drifting and flesh-eating flowers, tutorial trigger,
 * arrow, fading texts and sign, bushes, swing ball and parallax layer. Small helpers find pieces
 * by type, by their FleshEating flag and by sprite name. Private state is read by reflection where
 * no public member exposes it. A few tests move or reconfigure a piece after the level starts,
 * then drive the lizard at it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>
/// The special flowers, the wind funnel and the tutorial and scenery pieces, played on the levels
/// that hold them: the level starts, a tap ends the overview, then taps at the pieces' screen
/// positions.
/// </summary>
public class SpecialPiecesTests
{
    static IEnumerable<T> All<T>() where T : Object
    {
        // Every live object of type T, cast from the untyped search result.
        return Object.FindObjectsOfType(typeof(T)).Cast<T>();
    }

    static AnchorPoint Flower(bool fleshEating)
    {
        // First throws if no flower has the wanted FleshEating value.
        return All<AnchorPoint>().First(a => a.FleshEating == fleshEating);
    }

    static Sprite Ring(AnchorPoint fleshEater)
    {
        // The eater's range ring is its first child sprite whose name starts with RadiusSprite.
        return fleshEater.GetComponentsInChildren<Sprite>().First(s => s.name.StartsWith("RadiusSprite"));
    }

    [Fact]
    public void FlingCannonHidesTheLizardShowsTheAimAndLaunchesIt()
    {
        Player player = Start(0, 10);
        Swing lizard = Object.FindObjectOfType<Swing>();
        AnchorPoint cannon = Object.FindObjectOfType<AnchorPoint>();
        Vector3 mouth = cannon.transform.position;
        player.Run(At("tap", mouth));
        // Tapping the cannon puts the lizard in AWAIT_LAUNCH, with its sprite hidden and the
        // cannon shown.
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.AWAIT_LAUNCH, 2f));
        Assert.False(lizard.Sprite.gameObject.active);
        Assert.True(cannon.Cannon.active);

        // The aim is 300 right and 300 up of the mouth. After 0.2 seconds of holding, nine aim
        // dots show and the cannon's z angle is within 3° of -45.
        Vector3 aim = mouth + new Vector3(300, 300, 0);
        player.Run(At("press", aim));
        Engine.Run(0.2f);
        Sprite[] dots = All<Sprite>().Where(s => s.name.StartsWith("ingamepagedot")).ToArray();
        Assert.Equal(9, dots.Length);
        Assert.All(dots, d => Assert.True(d.gameObject.active));
        Assert.InRange(Mathf.DeltaAngle(cannon.transform.eulerAngles.z, -45f), -3f, 3f);
        // launchVelocity is private and read by reflection; it must exceed 300 while the finger is
        // still down.
        Vector3 kept = (Vector3)typeof(Swing).GetField("launchVelocity", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lizard);
        Assert.True(kept.magnitude > 300f);

        player.Run("release");
        // After release the lizard falls within 0.2 seconds, is shown again, and the cannon is
        // destroyed (Unity's == null test is true).
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.FALL, 0.2f));
        Assert.Contains("sound Chameleon_Zip_shoot", player.Status());
        Assert.True(lizard.Sprite.gameObject.active);
        Assert.True(cannon == null);
        Vector3 launched = lizard.rigidbody.velocity;
        // Launch speed within 30 of the kept velocity, direction within 5° of the aim line.
        Assert.InRange(launched.magnitude, kept.magnitude - 30f, kept.magnitude + 30f);
        Assert.InRange(Vector3.Angle(launched, aim - mouth), 0f, 5f);

        // The flight passes through every aim dot.
        List<Vector3> path = new List<Vector3>();
        // Sixty positions are recorded, one per step; each dot must lie within 15, in x and y, of
        // one of them.
        for (int i = 0; i < 60; i++)
        {
            path.Add(lizard.transform.position);
            Engine.Step();
        }
        foreach (Sprite dot in dots)
            Assert.True(path.Min(p => Vector2.Distance(p, dot.transform.position)) < 15f, "dot off the flight: " + dot.transform.position);
    }

    [Fact]
    public void WindFunnelLiftsTheLizardToHoverOnTopWhereTheTongueShoots()
    {
        Player player = Start(0, 7);
        Swing lizard = Object.FindObjectOfType<Swing>();
        WindFunnel funnel = Object.FindObjectOfType<WindFunnel>();
        player.Run(At("tap", new Vector3(funnel.transform.position.x, 0, 0)));
        // Tapped at the funnel's x and y 0, the lizard reaches FUNNEL within 3 seconds, then
        // FUNNEL_TOP at least 500 higher within 8.
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.FUNNEL, 3f));
        float entered = lizard.transform.position.y;
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.FUNNEL_TOP, 8f));
        Assert.True(lizard.transform.position.y > entered + 500f);
        Vector3 hover = lizard.transform.position;
        // At the top it hovers: a second later it is still FUNNEL_TOP and has moved less than 1.
        Engine.Run(1f);
        Assert.Equal(Swing.State.FUNNEL_TOP, lizard.GetState);
        Assert.True(Vector3.Distance(hover, lizard.transform.position) < 1f);

        AnchorPoint flower = Flower(false);
        player.Run(At("tap", flower.transform.position));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.SWING, 2f));
        Assert.Equal(flower, lizard.stuckTo);
    }

    [Fact]
    public void TutorialLevelArrowBobsTextsFadeAndTheTriggerTextAppears()
    {
        Player player = Start(0, 0);
        Swing lizard = Object.FindObjectOfType<Swing>();
        EnableOnTrigger trigger = Object.FindObjectOfType<EnableOnTrigger>();
        TextSprite bugText = trigger.GetComponent<TextSprite>();
        Renderer[] glyphs = trigger.GetComponentsInChildren<Renderer>();
        // One glyph per non-space character, so "Eat the bug!" needs 10, all hidden at first.
        Assert.Equal("Eat the bug!".Count(c => c != ' '), trigger.GetComponentsInChildren<FontRect>().Length);
        Assert.All(glyphs, r => Assert.False(r.enabled));
        Assert.False(bugText.Visible);
        FadeTextsprite[] fading = All<FadeTextsprite>().ToArray();
        // The level's two fading texts show at first and are gone after 4 seconds.
        Assert.Equal(2, fading.Length);
        Assert.All(fading, f => Assert.True(f.GetComponent<TextSprite>().Visible));
        Engine.Run(4f);
        Assert.All(fading, f => Assert.False(f.GetComponent<TextSprite>().Visible));

        Vector3 arrow = Object.FindObjectOfType<TutorialArrow>().transform.position;
        AnchorPoint flower = Object.FindObjectOfType<AnchorPoint>();
        player.Run(At("tap", flower.transform.position));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.SWING, 1f));
        // The swing must pass the flower's x by 150 with vertical speed under 100; by then the
        // arrow has moved.
        Assert.True(StepUntil(() => lizard.transform.position.x > flower.transform.position.x + 150f && lizard.rigidbody.velocity.y < 100f, 3f));
        Assert.NotEqual(arrow, Object.FindObjectOfType<TutorialArrow>().transform.position);

        // This tap lets go; once the lizard stands still, the trigger's text shows.
        player.Run("tap 480 320");
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.STATIONARY, 4f));
        Assert.All(glyphs, r => Assert.True(r.enabled));
        Assert.Contains("Eat the bug!", Player.Texts());
    }

    [Fact]
    public void LotusSpinsWithTheSwingAndSpeedsItUp()
    {
        // Level 16: the paint makes the lizard the lotus's colour first.
        Player player = Start(0, 15);
        Swing lizard = Object.FindObjectOfType<Swing>();
        AnchorPoint lotus = Object.FindObjectOfType<AnchorPoint>();
        RopeSim rope = lizard.GetComponent<RopeSim>();
        // The paint is tapped first, so the lizard takes the lotus's colour before the lotus is
        // tapped.
        Tap(Object.FindObjectOfType<Paint>(), 2f);
        player.Run(At("tap", lotus.transform.position));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.SWING, 1f));
        // Catching the lotus sets accelerateSwing on the rope.
        Assert.True(rope.accelerateSwing);

        // Over 120 steps the flower's z angle is summed through Mathf.DeltaAngle, so a wrap from
        // 359 to 1 adds 2 rather than -358; the top speed is kept as well.
        float turned = 0f, fastest = 0f, last = lotus.Flower.transform.eulerAngles.z;
        for (int i = 0; i < 120; i++)
        {
            Engine.Step();
            // It stays open, and so spinning, for the whole swing.
            Assert.True(lotus.open, "closed after " + i + " frames");
            float now = lotus.Flower.transform.eulerAngles.z;
            turned += Mathf.DeltaAngle(last, now);
            last = now;
            fastest = Mathf.Max(fastest, lizard.rigidbody.velocity.magnitude);
        }
        Assert.Equal(Swing.State.SWING, lizard.GetState);
        // A plain swing from this rope reaches about 450; the lotus pushes it well past that.
        Assert.True(fastest > 700f, "fastest " + fastest);
        // It turns one way round per second, the way the lizard goes round it.
        Assert.True(Mathf.Abs(turned) > 500f, "turned " + turned);
        // The summed turn must have the same sign as the rope's _rotateDirection.
        Assert.Equal(Mathf.Sign(rope._rotateDirection), Mathf.Sign(turned));
    }

    [Theory]
    [InlineData(12, false)]
    [InlineData(13, true)]
    public void DriftingFlowersCarryTheLizardAndDropIt(int level, bool rises)
    {
        // The level number counts from one, so 12 is index 11; on that level the flower sinks, on
        // 13 it rises.
        Player player = Start(0, level - 1);
        Swing lizard = Object.FindObjectOfType<Swing>();
        AnchorPoint flower = Object.FindObjectOfType<AnchorPoint>();
        CameraFollow cam = Object.FindObjectOfType<CameraFollow>();
        player.Run(At("tap", flower.transform.position));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.SWING, 1f));
        // After five seconds of swinging, one second of drift must move the flower 90 to 110 in x
        // and more than 30 up or down.
        Engine.Run(5f);
        Vector3 from = flower.FlowerPos;
        Engine.Run(1f);
        Vector3 drift = flower.FlowerPos - from;
        Assert.InRange(drift.x, 90f, 110f);
        Assert.True(rises ? drift.y > 30f : drift.y < -30f, "drift " + drift);

        // last follows the flower until the lizard leaves SWING, because one step later the flower
        // is destroyed.
        Vector3 last = from;
        Assert.True(StepUntil(() =>
        {
            if (flower)
                last = flower.FlowerPos;
            return lizard.GetState != Swing.State.SWING;
        }, 15f));
        Engine.Step();
        Assert.True(flower == null);
        // A rising flower must have got within 10 of the camera's YMAX. After a sinking one, a
        // collider on layer 8 (mask 1 << 8 = 256) must lie within 60 below the lizard.
        if (rises)
            Assert.True(last.y > cam.YMAX - 10f);
        else
            Assert.True(Physics.Raycast(lizard.transform.position, Vector3.down, 60f, 1 << 8));
    }

    [Fact]
    public void FleshEaterGrabsItsColourPullsItInAndEatsIt()
    {
        Player player = Start(0, 8);
        Swing lizard = Object.FindObjectOfType<Swing>();
        Vector3 start = lizard.transform.position;
        AnchorPoint eater = Flower(true);
        Sprite ring = Ring(eater);
        // Tapped 50 left of the eater at y 0, the lizard is grabbed within 3 seconds; the ring is
        // at full alpha because the colours match.
        player.Run(At("tap", new Vector3(eater.transform.position.x - 50, 0, 0)));
        Assert.True(StepUntil(() => lizard.stuckTo == eater, 3f));
        float width = ring.width;
        Color colour = ring.color;
        Assert.Equal(1f, colour.a);

        // Once the lizard is dead, wormvreet is heard and the ring is under half its width. It has
        // also reddened: green down by more than 0.4, red at 1.
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.DEAD, 5f));
        string heard = player.Run("wait 0.1");
        Assert.Contains("sound wormvreet", heard);
        Assert.True(ring.width < width * 0.5f);
        Assert.True(ring.color.g < colour.g - 0.4f && ring.color.r == 1f);

        // A new lizard replaces the eaten one, at the first one's start position.
        Assert.True(StepUntil(() => Object.FindObjectOfType<Swing>() != lizard && Object.FindObjectOfType<Swing>() != null, 4f));
        Assert.Equal(start, Object.FindObjectOfType<Swing>().transform.position);
    }

    /// <summary>
    /// 1-18 has a plain flower before its flesh eater. The eater, moved 218 above where the funnel
    /// ends, out of its 150 reach but within 250, grabs the lizard once it drops from the top.
    /// </summary>
    [Fact]
    public void FleshEaterGrabsALizardLeavingAFunnelNearIt()
    {
        Player player = Start(0, 17);
        Swing lizard = Object.FindObjectOfType<Swing>();
        AnchorPoint eater = Flower(true);
        eater.transform.position = new Vector3(200, 960, 0);
        player.Run(At("tap", new Vector3(Object.FindObjectOfType<WindFunnel>().transform.position.x, 0, 0)));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.FUNNEL_TOP, 8f));

        player.Run(At("tap", Flower(false).transform.position));
        Assert.True(StepUntil(() => lizard.GetState == Swing.State.SWING, 2f));
        // After 0.15 seconds of swinging from the plain flower, a tap at 100, 100 lets go; within
        // a second the eater has the lizard.
        Engine.Run(0.15f);
        player.Run("tap 100 100");
        Assert.True(StepUntil(() => lizard.stuckTo == eater, 1f));
    }

    [Fact]
    public void FleshEaterOfAnotherColourDimsItsRingAndLeavesTheLizard()
    {
        Player player = Start(0, 8);
        Swing lizard = Object.FindObjectOfType<Swing>();
        Chameleon cham = lizard.GetComponent<Chameleon>();
        AnchorPoint eater = Flower(true);
        player.Run(At("tap", Object.FindObjectOfType<Paint>().transform.position));
        // The paint turns the lizard Blue, and the eater, now another colour, dims its ring to
        // alpha 0.35.
        Assert.True(StepUntil(() => cham.currentColor == GroundRect.GroundColor.Blue, 3f));
        Assert.Equal(0.35f, Ring(eater).color.a, 3);

        player.Run(At("tap", new Vector3(eater.transform.position.x, 0, 0)));
        // After walking under it, the lizard stands within the eater's distance yet has nothing
        // stuck to it.
        Engine.Run(3f);
        Assert.Equal(Swing.State.STATIONARY, lizard.GetState);
        Assert.True(Vector3.Distance(lizard.transform.position, eater.transform.position) < eater.distance);
        Assert.Null(lizard.stuckTo);
    }

    [Fact]
    public void WindFunnelBuildsItsPartsAndStalksReachTheGround()
    {
        Start(0, 7);
        WindFunnel funnel = Object.FindObjectOfType<WindFunnel>();
        Vector3 centre = funnel.transform.position;
        List<Transform> parts = funnel.transform.Cast<Transform>().ToList();
        // Section children lie at -239, 0 and 239 from the funnel's centre, so the capsule's
        // height is 3 × 239 = 717.
        float[] sections = parts.Where(t => t.name.StartsWith("Section")).Select(t => Mathf.Round(t.position.y - centre.y)).OrderBy(y => y).ToArray();
        Assert.Equal(new[] { -239f, 0f, 239f }, sections);
        Assert.Equal(239f * 3, ((CapsuleCollider)funnel.collider).height);
        // The bottom flower sits at centre - 358.5 + 30 = centre - 328.5 and the top one at centre
        // + 358.5; the bottom one carries a Steel sprite.
        Transform bottom = parts.Single(t => t.name == "Flower(Clone)");
        Assert.Equal(centre.y - 239f * 1.5f + 30f, bottom.position.y, 2);
        Assert.Equal(centre.y + 239f * 1.5f, parts.Single(t => t.name.StartsWith("FlowerTop")).position.y, 2);
        Assert.NotNull(bottom.GetComponentsInChildren<Sprite>().FirstOrDefault(s => s.name.StartsWith("Steel")));

        // The flower's stalk starts at the flower and its far end lies in a ground block.
        Vector3 flower = Object.FindObjectOfType<AnchorPoint>().transform.position;
        // The stalk is the Steel sprite with no parent. Its ends lie at offset.x ± width / 2 along
        // its right axis, and the near end must meet the flower within 1 in x and y.
        Sprite stalk = All<Sprite>().Single(s => s.name.StartsWith("Steel") && s.transform.parent == null);
        Vector3 near = stalk.transform.position + stalk.transform.right * (stalk.offset.x + stalk.width / 2);
        Vector3 far = stalk.transform.position + stalk.transform.right * (stalk.offset.x - stalk.width / 2);
        Assert.True(Vector2.Distance(near, flower) < 1f);
        Assert.Contains(All<GroundRect>(), g =>
        {
            Bounds b = g.collider.bounds;
            // Bounds.Contains is three-dimensional, so far takes the block's z and only x and y
            // decide.
            far.z = b.center.z;
            return b.Contains(far);
        });
    }

    [Fact]
    public void EnableOnTriggerWithIgnoreOnceActsOnTheSecondEntry()
    {
        Start(0, 0);
        EnableOnTrigger trigger = Object.FindObjectOfType<EnableOnTrigger>();
        trigger.ignoreOnce = true;
        Renderer[] glyphs = trigger.GetComponentsInChildren<Renderer>();
        Vector3 inside = trigger.collider.bounds.center, outside = inside + Vector3.up * 1000f;
        // A box with a rigidbody and gravity off stays where it is placed and can set off the
        // trigger.
        GameObject body = new GameObject("Body", typeof(BoxCollider), typeof(Rigidbody));
        body.rigidbody.useGravity = false;
        body.transform.position = outside;
        // One step outside first. Then in, out and in again, a tenth of a second each: the first
        // entry leaves the glyphs hidden, the second shows them.
        Engine.Step();

        body.transform.position = inside;
        Engine.Run(0.1f);
        Assert.All(glyphs, r => Assert.False(r.enabled));
        body.transform.position = outside;
        Engine.Run(0.1f);
        body.transform.position = inside;
        Engine.Run(0.1f);
        Assert.All(glyphs, r => Assert.True(r.enabled));
    }

    [Fact]
    public void FadeSpriteFadesOutAfterItsTime()
    {
        // Level 21 starts with a sign that fades.
        Scenes.BootLevel(0, 20);
        Assert.True(StepUntil(() => Object.FindObjectOfType<FadeSprite>() != null, 1f));
        FadeSprite fader = Object.FindObjectOfType<FadeSprite>();
        Sprite sign = fader.GetComponent<Sprite>();
        float time = fader.time, shown = Time.time;
        // Alpha must start falling within 0.05 of fader.time after the sign appears. The fade then
        // lasts 1 / fadeSpeed within 0.05 (half a second at fadeSpeed 2) and ends at alpha 0 or
        // below.
        Assert.True(StepUntil(() => sign.color.a < 1f, time + 1f));
        Assert.InRange(Time.time - shown, time - 0.05f, time + 0.05f);
        float fading = Time.time;
        Assert.True(StepUntil(() => !fader.enabled, 2f / fader.fadeSpeed));
        Assert.InRange(Time.time - fading, 1f / fader.fadeSpeed - 0.05f, 1f / fader.fadeSpeed + 0.05f);
        Assert.True(sign.color.a <= 0f);
    }

    [Fact]
    public void TutorialArrowBobsAlongItsUpAndBushesFoldScaleIntoSize()
    {
        Start(0, 0);
        TutorialArrow arrow = Object.FindObjectOfType<TutorialArrow>();
        List<Vector3> seen = new List<Vector3>();
        for (int i = 0; i < 90; i++)
        {
            Engine.Step();
            seen.Add(arrow.transform.position);
        }
        // Midpoint of the lowest and highest of 90 positions. x never strays 0.01 from it, y never
        // more than distance, and the full span is between 2 × distance - 1 and 2 × distance.
        Vector3 middle = (seen.OrderBy(p => p.y).First() + seen.OrderBy(p => p.y).Last()) / 2;
        Assert.All(seen, p => Assert.True(Mathf.Abs(p.x - middle.x) < 0.01f && Mathf.Abs(p.y - middle.y) <= arrow.distance + 0.01f));
        Assert.InRange(seen.Max(p => p.y) - seen.Min(p => p.y), 2 * arrow.distance - 1f, 2 * arrow.distance + 0.01f);

        // Level 1: Grass at scale 1.5, a SmallBush mirrored with scale -1.
        Sprite grass = All<FixBushes>().Select(b => b.GetComponent<Sprite>()).First(s => s.name == "Grass" && s.width > 130);
        // The grass wider than 130 must be the one at scale 1.5: its size is the template's times
        // 1.5, and its own scale is back to one.
        Sprite template = ((GameObject)Resources.Load("LevelPieces/Grass")).GetComponent<Sprite>();
        Assert.Equal(template.width * 1.5f, grass.width, 3);
        Assert.Equal(template.height * 1.5f, grass.height, 3);
        Assert.Equal(Vector3.one, grass.transform.localScale);
        // The mirrored SmallBush ends with scale one, y rotation 180 and a positive width, so the
        // -1 scale became a turn.
        FixBushes mirrored = All<FixBushes>().Single(b => b.name == "SmallBush");
        Assert.Equal(Vector3.one, mirrored.transform.localScale);
        Assert.Equal(180f, mirrored.transform.eulerAngles.y, 2);
        Assert.True(mirrored.GetComponent<Sprite>().width > 0);
    }

    [Fact]
    public void SwingBallSwingsAboutItsPivot()
    {
        Scenes.BootLevel(0, 3);
        Assert.True(StepUntil(() => Object.FindObjectOfType<SwingBall>() != null, 1f));
        SwingBall ball = Object.FindObjectOfType<SwingBall>();
        float length = ball.anchorOffset.magnitude;
        // Placed upright below its pivot, the ball turns with its swing.
        Func<float> angle = () => Mathf.DeltaAngle(0f, ball.transform.eulerAngles.z);
        // The pivot comes from the start pose: the position less the down vector turned by the
        // ball's angle, times the offset's length.
        Vector3 pivot = ball.transform.position - MathUtils.RotateZ(Vector3.down, angle()) * length;
        List<float> angles = new List<float>();
        for (int i = 0; i < 240; i++)
        {
            // On each of 240 steps the ball stays within 0.5 of that length from the pivot, and
            // its direction from down matches its z angle to one decimal. DeltaAngle(0, z) maps
            // 350 to -10.
            Engine.Step();
            Vector3 d = ball.transform.position - pivot;
            Assert.InRange(new Vector2(d.x, d.y).magnitude, length - 0.5f, length + 0.5f);
            Assert.Equal(0f, Mathf.DeltaAngle(MathUtils.AbsoluteAngleBetween(Vector3.down, d), angle()), 1);
            angles.Add(angle());
        }
        // Over the run the angle reaches within 1 of +amplitude and of -amplitude, never beyond.
        Assert.InRange(angles.Max(), ball.amplitude - 1f, ball.amplitude);
        Assert.InRange(angles.Min(), -ball.amplitude, -ball.amplitude + 1f);
    }

    [Fact]
    public void ParallaxLayersFollowTheCameraByTheirModifier()
    {
        Scenes.BootLevel(1, 0);
        Assert.True(StepUntil(() => Object.FindObjectOfType<Parralax>() != null && Camera.main != null, 1f));
        Engine.Run(1f);
        Parralax layer = Object.FindObjectOfType<Parralax>();
        Assert.Equal(0.7f, layer.parralaxModifier);
        Vector3 layerFrom = layer.transform.position, camFrom = Camera.main.transform.position;
        new Player().Run("tap 480 320");
        Engine.Run(2f);
        Vector3 moved = Camera.main.transform.position - camFrom;
        Assert.True(moved.magnitude > 100f);
        // After the camera moves more than 100, the layer must have moved by 0.7 of its x and y
        // move within 0.5, e.g. 140 for a camera move of 200.
        Vector3 expected = layerFrom + new Vector3(moved.x, moved.y, 0) * 0.7f;
        Assert.True(Vector3.Distance(expected, layer.transform.position) < 0.5f, "layer " + layer.transform.position + " expected " + expected);
    }
}
