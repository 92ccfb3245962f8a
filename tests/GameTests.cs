/*
 * Plays the game scene from start to finish through text commands, the mouse and frame waits, and
 * checks the state and printed output that come back. The constructor rebuilds the whole scene and
 * reseeds the game's random source before every test, so no state carries over from one test to
 * the next. Run sends commands to Program.Command and captures what they print, Hover turns a
 * root's line position into mouse coordinates, and SplitRoot uses both to produce a parent with
 * two growing children.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene that the example builds, through its commands, frames and mouse.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The starting root's controller, fetched after Build, so it belongs to the scene this test's
    /// constructor made.
    /// </summary>
    readonly RootControl root;

    public GameTests()
    {
        Program.Build();
        // A fixed seed gives the same random draws in every test, which keeps the InRange and
        // exact-position assertions repeatable.
        GameManager.gameDaddy.rand = new System.Random(3);
        root = Program.StartingRoot.GetComponent<RootControl>();
    }

    /// <summary>
    /// Maps each selector registered with RootManager to its RootControl; tests expect dead roots
    /// to have left this list.
    /// </summary>
    static RootControl[] Live => RootManager.rootDaddy.roots.Select(selector => selector.rootControl).ToArray();

    static string Run(params string[] commands)
    {
        // Everything the commands print, such as sound events, game-over text and validator
        // results, collects here and comes back as one string.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (var command in commands)
            {
                Program.Command(command);
            }
        }
        finally
        {
            // Restored in finally so a command that throws does not leave later tests writing into
            // this writer.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // The cursor just beside the middle point of the root's line, away from its tip.
    static void Hover(RootControl target)
    {
        var point = target.lineRenderer.GetPosition(target.lineRenderer.positionCount / 2);
        var camera = Camera.main.transform.position;
        // The code places screen point (500, 500) at the camera and uses 100 pixels per world
        // unit: a point at (0.3, 2.0) with the camera at the origin gives (532, 700). The 0.02
        // nudge keeps the cursor beside the line rather than on it.
        Engine.MoveMouse(500 + (point.x + 0.02f - camera.x) * 100, 500 + (point.y - camera.y) * 100);
    }

    // Splits the starting root once it has cooled down, then lets the children grow for two seconds.
    RootControl[] SplitRoot()
    {
        // 111 frames covers both the wake-up and the first cooldown; the hover test sees the
        // highlight at 112.
        Run("start", "wait 111");
        Hover(root);
        Run("left", "wait 100");
        return root.children.ToArray();
    }

    [Fact]
    public void StartMovesCameraAndSkyThenWakesTheStartingRoot()
    {
        // At 49 frames the starting root is still inactive, and two more frames wake it.
        Run("start", "wait 49");
        Assert.False(Program.StartingRoot.activeSelf);
        Run("wait 2");
        Assert.Equal("(0.00, 0.00, -10.00)", Camera.main.transform.position.ToString());
        Assert.Equal("(0.00, 0.00, 0.00)", Program.Sky.transform.position.ToString());
        Assert.Equal(new[] { root }, Live);
    }

    [Fact]
    public void LiveRootGrowsDownWigglesAndThickens()
    {
        Run("start", "wait 151");
        var line = root.lineRenderer;
        // The root starts at y 4, so this range means it has fallen about half a unit.
        Assert.InRange(root.transform.position.y, 3.4f, 3.6f);
        Assert.InRange(line.positionCount, 5, 10);
        // The line's last point follows the tip.
        Assert.Equal(root.transform.position, line.GetPosition(line.positionCount - 1));
        Assert.True(line.startWidth > 0.1f && line.endWidth > 0.05f);
    }

    [Fact]
    public void HoveredRootIsCurrentAndHighlightsAfterItsFirstCooldown()
    {
        Run("start", "wait 81");
        Hover(root);
        // Hovering makes the root current at once, but it highlights only after the cooldown ends.
        Run("wait 1");
        Assert.Same(root.rootSelector, RootManager.rootDaddy.currentRoot);
        Assert.NotSame(root.RootTargeter.HighlightSprite, root.RootTargeter.spriteRenderer.sprite);
        Run("wait 30");
        Assert.Same(root.RootTargeter.HighlightSprite, root.RootTargeter.spriteRenderer.sprite);
        Assert.Equal(new Color(1f, 227f / 255f, 0f), root.lineRenderer.startColor);
        // Moving the cursor away from every line restores the line's normal colour.
        Engine.MoveMouse(900, 100);
        Run("wait 1");
        Assert.Equal(new Color(94f / 255f, 65f / 255f, 44f / 255f), root.lineRenderer.startColor);
    }

    [Fact]
    public void LeftClickSplitsACooledHoveredRootInTwo()
    {
        Run("start", "wait 81");
        Hover(root);
        // Clicking during the cooldown, or once it has ended but with the cursor off the line,
        // neither plays a sound nor changes the state.
        Assert.DoesNotContain("sound", Run("left"));
        Engine.MoveMouse(900, 100);
        Assert.DoesNotContain("sound", Run("wait 30", "left"));
        Assert.Equal(RootState.ACTIVE, root.rootState);
        Hover(root);
        Assert.Contains("sound: event:/Split", Run("left"));
        Assert.Equal(RootState.DORMANT, root.rootState);
        // A root that has already split returns null from a second Split.
        Assert.Null(root.Split());
        Run("wait 5");
        Assert.Equal(root.children, Live);
        Assert.All(Live, child => Assert.Equal(RootState.ACTIVE, child.rootState));
    }

    [Fact]
    public void RightClickCutsTheHoveredRootAlone()
    {
        var children = SplitRoot();
        Engine.MoveMouse(900, 100);
        // A right click with no root under the cursor cuts nothing.
        Assert.DoesNotContain("sound", Run("right"));
        Hover(children[0]);
        Assert.Contains("sound: event:/Cut", Run("right"));
        Assert.Equal(RootState.DED, children[0].rootState);
        Assert.Equal(new[] { children[1] }, Live);
        Assert.NotEqual(children[1].lineRenderer.material.GetColor("_Color"), children[0].lineRenderer.material.GetColor("_Color"));
    }

    [Fact]
    public void RootWhoseTipTouchesAnotherLiveRootsLineDies()
    {
        var children = SplitRoot();
        var line = children[1].lineRenderer;
        // One frame is enough once the tip sits 0.02 beside the middle of a sibling's line.
        children[0].transform.position = line.GetPosition(line.positionCount / 2) + new Vector3(0.02f, 0, 0);
        Run("wait 1");
        Assert.Equal(RootState.DED, children[0].rootState);
        Assert.Equal(new[] { children[1] }, Live);
    }

    [Fact]
    public void OlderRootsLineKillsAfterTheGracePeriodAndARockKillsAtOnce()
    {
        var children = SplitRoot();
        // This child's tip is placed on its parent's older line. A fresh grandchild is then placed
        // 0.4 above an active rock, and 40 frames are enough for both to die.
        children[0].transform.position = root.lineRenderer.GetPosition(1) + new Vector3(0.02f, 0, 0);
        var fresh = children[1].Split()[0];
        var rock = Engine.Objects.First(o => o.name == "Rock" && o.activeInHierarchy);
        fresh.transform.position = rock.transform.position + new Vector3(0, 0.4f, 0);
        fresh.transform.rotation = Quaternion.identity;
        Run("wait 40");
        Assert.Equal(RootState.DED, children[0].rootState);
        Assert.Equal(RootState.DED, fresh.rootState);
    }

    [Fact]
    public void ScoreIsTheDeepestDepthTimesAThousandAndNeverDrops()
    {
        Run("start", "wait 151");
        // Depth is measured down from y 4. At y 3.5 the depth is 0.5, so the score must lie
        // between 490 and 500.
        var depth = 4 - root.transform.position.y;
        var score = RootManager.rootDaddy.Score;
        Assert.InRange(score, (int)((depth - 0.01f) * 1000), (int)(depth * 1000));
        // Raising the root again must not lower the score, because it keeps the deepest value
        // reached.
        root.transform.position = new Vector3(0, 4, 0);
        Run("wait 5");
        Assert.Equal(score, RootManager.rootDaddy.Score);
    }

    [Fact]
    public void RootAtTheExitCarriesTheGameIntoTheNextChunkFaster()
    {
        // Starting low lets a child reach the exit within the waits. The other child is moved
        // aside, and the transition is expected to destroy it.
        Program.StartingRoot.transform.position = new Vector3(0, -4.4f, 0);
        Run("start", "wait 111");
        Hover(root);
        Run("left");
        var other = root.children[1];
        other.transform.position = new Vector3(4, 2, 0);
        Run("wait 100");
        var chunks = RootManager.rootDaddy.levelChunkManager;
        Assert.Equal(new[] { 0f, -10f, -20f }, chunks.GetChunks().Select(chunk => chunk.transform.position.y));
        Assert.Equal(-10, Camera.main.transform.position.y, 3);
        Assert.DoesNotContain(other.gameObject, Engine.Objects);
        // Each of these two transitions adds 0.001 to the survivor's speed and moves the chunks
        // and the camera down by 10.
        Assert.Equal(0.006, Live.Single().movementSpeed, 6);
        Live.Single().transform.position = new Vector3(0, -14.8f, 0);
        Run("wait 60");
        Assert.Equal(new[] { -10f, -20f, -30f }, chunks.GetChunks().Select(chunk => chunk.transform.position.y));
        Assert.Equal(-20, Camera.main.transform.position.y, 3);
        Assert.Equal(0.007, Live.Single().movementSpeed, 6);
    }

    [Fact]
    public void GameEndsShowingTheScoreWhenNoLiveRootIsLeft()
    {
        Run("start", "wait 111");
        Hover(root);
        // Cutting the only root leaves none alive, so the game-over text printed by "show" carries
        // the final score.
        var shown = Run("right", "show");
        Assert.True(RootManager.rootDaddy.Score > 0);
        Assert.Contains("game over: Score: " + RootManager.rootDaddy.Score, shown);
    }

    [Fact]
    public void SkyScalesBackAndForthWithoutEnd()
    {
        double Scale(int frames)
        {
            Run("wait " + frames);
            return Program.Sky.transform.localScale.x;
        }
        // The waits add up: 100 frames, then 200, then 650 in total.
        Assert.Equal(1.1, Scale(100), 3);
        Assert.Equal(1, Scale(100), 3);
        Assert.Equal(1.05, Scale(450), 3);
    }

    [Fact]
    public void ShadowLineMimicsTheTitleLineWithItsOffset()
    {
        Assert.Contains("shadow line (-1.90, -0.10, 0.00) (0.10, -1.10, 0.00) (2.10, 0.40, 0.00)", Run("wait 1", "show"));
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAsksForASelection()
    {
        // A second value of -1 counts as no selection and prints the error line.
        Assert.Equal("Selected values:\n2 - 1\nError: Please make a selection\n", Run("dropdown 2 1", "dropdown 2 -1"));
    }

    [Fact]
    public void DigitValidatorKeepsOnlyDigits()
    {
        // Letters and the hyphen are dropped, and the caret ends after the two kept digits.
        Assert.Equal("text \"12\" caret 2\n", Run("digits a1-2"));
    }

    [Fact]
    public void PhoneValidatorBuildsTheNumberAndStopsAtFourteenCharacters()
    {
        // The eleventh digit, 8, is dropped because the formatted number is already 14 characters
        // long.
        Assert.Contains("text \"(555) 123-4567\" caret 14\n", Run("phone 55512345678"));
    }

    [Fact]
    public void GetChildrenGoesDepthFirstAndCutKillsThemAll()
    {
        var children = SplitRoot();
        var grandchildren = children[0].Split();
        Run("wait 1");
        // Depth-first order lists a child's own children before its next sibling.
        Assert.Equal(new[] { children[0], grandchildren[0], grandchildren[1], children[1] }, RootControl.GetChildren(root));
        // A cut at the root's own position kills the root and every descendant.
        root.Cut(root.transform.position);
        Assert.All(RootControl.GetChildren(root).Append(root), each => Assert.Equal(RootState.DED, each.rootState));
    }

    [Fact]
    public void PointLiesOnLineIsFalseOffTheLineAndOnAOnePointLine()
    {
        Run("start", "wait 111");
        var start = root.lineRenderer.GetPosition(0);
        Assert.False(root.rootSelector.PointLiesOnLine(start + new Vector3(1, 0, 0)));
        root.lineRenderer.positionCount = 1;
        // With only one point there is no segment, so even the start point does not count as on
        // the line.
        Assert.False(root.rootSelector.PointLiesOnLine(start));
    }

    [Fact]
    public void GameDoesNotEndWhileTransitioning()
    {
        Run("start", "wait 60");
        RootManager.rootDaddy.isTransitioning = true;
        // While a transition is running, a death does not show the game-over screen; a later
        // CheckForEndOfGame shows it.
        root.RootKilled();
        Assert.False(Program.GameOverScreen.activeSelf);
        RootManager.rootDaddy.isTransitioning = false;
        RootManager.rootDaddy.CheckForEndOfGame();
        Assert.True(Program.GameOverScreen.activeSelf);
    }

    [Fact]
    public void PhoneValidatorPutsBackARemovedBracketOrHyphen()
    {
        var text = "(123";
        var caret = 4;
        Program.PhoneValidator.Validate(ref text, ref caret, '4');
        // The validator inserts the ") " and "-" separators before the typed digit, and in both
        // calls the caret comes back at the end of the text.
        Assert.Equal(("(123) 4", 7), (text, caret));
        text = "(123) 456";
        Program.PhoneValidator.Validate(ref text, ref caret, '7');
        Assert.Equal(("(123) 456-7", 11), (text, caret));
    }
}
