/*
 * Tests of four demo scenes: a back-and-forth move, a chain of moves, turns and scalings, a single
 * tap jump, and arrow-key jumps. Each test starts a scene by name and checks positions after set
 * waits.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DemoTests
{
    [Fact]
    public void D1_basics_moves_both_cubes_by_minus2_2_0_and_back_for_ever()
    {
        Play.Start("Basics");
        for (int i = 1; i <= 3; i++)
        {
            Play.Do("wait 1");
            // After odd seconds the cubes are moved by (-2,2,0), after even seconds they are back,
            // so three rounds cover one cycle and the start of the next; cubeB keeps its 3-unit
            // offset in x.
            Vector3 moved = i % 2 == 1 ? new Vector3(-2, 2, 0) : Vector3.zero;
            Play.Near(moved, Play.T("cubeA").position);
            Play.Near(new Vector3(3, 0, 0) + moved, Play.T("cubeB").position);
        }
    }

    [Fact]
    public void D2_sequences_rise_turn_flatten_slide_and_end_where_they_began()
    {
        Play.Start("Sequences");
        Transform t = Play.T("target");
        Play.Do("wait 1");
        Assert.Equal(2, t.position.y, 1);
        // After one second the target has risen to y 2, turned to 135 degrees and still has its
        // full height.
        Assert.Equal(135, t.localEulerAngles.y, 1);
        Assert.Equal(1, t.localScale.y, 1);
        Play.Do("wait 1");
        Play.Near(new Vector3(4, 2, 0), t.position);
        Assert.Equal(0.2f, t.localScale.y, 1);
        // Six more seconds finish the chain, and position, height and turn are all back at their
        // start values.
        Play.Do("wait 6");
        Play.Near(Vector3.zero, t.position);
        Assert.Equal(1, t.localScale.y, 1);
        Assert.Equal(0, t.localEulerAngles.y, 1);
    }

    [Fact]
    public void D3_a_tap_hops_over_the_top_to_the_landing_and_says_moveOver()
    {
        Play.Start("Jump");
        Transform t = Play.T("player");
        Play.Do("tap");
        List<Vector3> path = new List<Vector3>();
        // Records each frame because the peak at (0,2,1.5) lasts only a moment.
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame();
            path.Add(t.position);
        }
        Assert.Contains(path, p => Vector3.Distance(p, new Vector3(0, 2, 1.5f)) < 0.01f);
        Play.Near(new Vector3(0, 1, 3), t.position);
        Assert.Contains("moveOver", Play.Said());
    }

    [Fact]
    public void D4_arrow_keys_jump_in_an_arc_ignore_keys_mid_jump_and_end_on_the_target()
    {
        Play.Start("Jumper");
        Transform t = Play.T("player");
        Play.Do("left", "wait 0.25");
        Assert.True(t.position.y > 0.2f);
        // The key pressed mid-jump is ignored, so the player lands exactly one left jump away, at
        // (-3,0,3).
        Play.Do("right", "wait 0.3");
        Assert.Equal(new Vector3(-3, 0, 3), t.position);
        Play.Do("right", "wait 0.6");
        // A right jump adds +3 in x and +3 in z: (-3,0,3) becomes (0,0,6).
        Assert.Equal(new Vector3(0, 0, 6), t.position);
    }
}
