/*
 * Tests of the main game: the lanes of sliding cubes built at start, jumps from lane to lane with
 * scoring, stars and popups, the camera, the three ways a game ends and the over panel, death
 * counting with head unlocks, and the saved best score. Tests start a game, often with a seed,
 * drive it with clicks, taps and waits through Play, and check objects found by name, printed
 * lines and PlayerPrefs. Some tests run single engine frames or send game messages such as
 * doGameOver directly to reach a state at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void G1_ten_lanes_at_start_with_easy_early_lanes_and_scores_by_prefab()
    {
        Play.Start();
        GameObject[] roads = Play.All("road(Clone)");
        // Lanes sit every 2.5 units along z, from 2.5 for the first to 25 for the tenth.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => i * 2.5f), roads.Select(r => r.transform.position.z));
        for (int i = 0; i < 10; i++)
        {
            CarNpc[] cubes = roads[i].GetComponentsInChildren<CarNpc>();
            Assert.Equal(10, cubes.Length);
            for (int k = 0; k < 10; k++)
            {
                CarNpc c = cubes[k];
                int width = c.GetComponent<BodySize>().body_x;
                // Lanes at even indexes move with dir 2 and lanes at odd indexes with dir 3.
                Assert.Equal(i % 2 == 0 ? 2 : 3, c.dir);
                // All of the first six lanes have speed 2; from index 6 on, dir-3 lanes have speed
                // 5, so index 7 has speed 5 and index 6 has speed 2.
                Assert.Equal(i < 6 || c.dir == 2 ? 2 : 5, c.speed);
                // Narrower cubes score more: width 2 gives 4, width 3 gives 2 and any other width
                // gives 1.
                Assert.Equal(width == 2 ? 4 : width == 3 ? 2 : 1, c.score);
                // The spacing check covers the easy first six lanes, comparing each cube from the
                // second on with the one before it.
                if (i >= 6 || k == 0) continue;
                Assert.NotEqual(2, width);
                // The distance between centres minus both half widths leaves a gap of exactly 1.
                Assert.Equal(1, Mathf.Abs(c.transform.position.x - cubes[k - 1].transform.position.x) - c.my_half_width - c.other_half_width, 3);
            }
        }
        Assert.InRange(Play.All("star(Clone)").Length, 10, 30);
        Play.Do("wait 1");
        Assert.Equal(0, Play.T("firstCube").position.z, 3);
        Assert.Equal(0.5f, Play.T("Player").position.y, 3);
    }

    [Fact]
    public void G2_cubes_slide_wrap_behind_their_front_cube_and_freeze_on_pause()
    {
        Play.Start();
        CarNpc[] lane = Play.All("road(Clone)")[0].GetComponentsInChildren<CarNpc>();
        // Each cube's frontCube is the cube before it in the lane, and cube 0's is cube 9, closing
        // the ring.
        for (int i = 0; i < 10; i++) Assert.Same(lane[(i + 9) % 10].gameObject, lane[i].frontCube);
        Engine.Frame();
        CarNpc first = lane[0];
        float x = first.transform.position.x;
        Engine.Frame();
        // At speed 2, one frame of 1/60 s moves the cube 2/60 to the left.
        Assert.Equal(x - 2 / 60f, first.transform.position.x, 4);
        // Steps until x stops falling, which marks the wrap; 900 frames bound the search.
        for (int i = 0; i < 900 && first.transform.position.x <= x; i++)
        {
            x = first.transform.position.x;
            Engine.Frame();
        }
        // The last x before the wrap lies within one step past -20.
        Assert.InRange(x, -20, -20 + 2 / 60f);
        // After wrapping, the cube sits behind cube 9, its front cube, with a gap between 0.9 and
        // 3.1.
        float gap = first.transform.position.x - lane[9].transform.position.x - first.other_half_width - first.my_half_width;
        Assert.InRange(gap, 0.9f, 3.1f);

        Global.pause = true;
        x = first.transform.position.x;
        Play.Do("wait 1");
        Assert.Equal(x, first.transform.position.x);
    }

    [Fact]
    public void G3_menu_shows_the_logo_until_go_then_taps_jump()
    {
        Play.Start();
        Assert.Contains("[audio] bg", Play.Said());
        GameObject logo = Play.Find("logo");
        Assert.Null(Play.Find("scorePanel"));
        Play.Do("tap", "wait 0.5");
        // Before go is clicked, a tap makes no jump.
        Assert.DoesNotContain("jumpNum", Play.Said());
        Play.Do("click go", "wait 1");
        // After go, the logo has moved to x 800 and is hidden.
        Assert.Equal(800, logo.transform.position.x, 3);
        Assert.False(logo.activeInHierarchy);
        Assert.Equal(new[] { "0(Clone)" }, Play.Children("pos1"));
        Assert.Null(Play.Find("go"));
        Play.Do("tap");
        Assert.Contains("jumpNum:1", Play.Said());
    }

    [Fact]
    public void G4_a_tap_jumps_to_the_next_lane_lands_scores_and_rides_along()
    {
        Play.Start(seed: 1);
        Play.Do("click go", "wait 1");
        GameObject firstCube = Play.Find("firstCube");
        Transform player = Play.T("Player");
        Play.Do("tap", "wait 0.3");
        Assert.Equal(2.5f, player.position.z, 3);
        CarNpc cube = player.parent.GetComponent<CarNpc>();
        string digit = cube.score + "(Clone)";
        Assert.Equal(new[] { digit }, Play.Children("pos1"));
        Assert.NotEqual(1, Play.T("pos1").localScale.x);
        Assert.Equal(new[] { "+(Clone)", digit }, Play.Children("scoreTxt(Clone)"));
        // The landing pushes the cube below its resting height of -0.5, which it returns to by the
        // later check.
        Assert.True(cube.transform.position.y < -0.51f);
        MeshRenderer body = cube.transform.GetChild(0).GetComponent<MeshRenderer>();
        // The body turns white on landing and has its colour back 1.2 seconds later.
        Assert.Equal(Color.white, body.material.color);

        float offset = player.position.x - cube.transform.position.x;
        Play.Do("wait 1.2");
        Assert.Empty(Play.All("scoreTxt(Clone)"));
        Assert.True(firstCube == null);
        Assert.NotEqual(Color.white, body.material.color);
        Assert.Equal(-0.5f, cube.transform.position.y, 3);
        // The player rides on the cube and keeps the same x offset from it.
        Assert.Equal(offset, player.position.x - cube.transform.position.x, 3);
    }

    [Fact]
    public void G5_a_star_adds_four_with_an_effect_for_three_seconds()
    {
        Play.Start(seed: 28);
        Play.Do("click go", "wait 1", "tap", "wait 0.3");
        Assert.Contains("[audio] prop", Play.Said());
        // The cube scores 1 and the star 4, so the counter reads 5.
        Assert.Equal(new[] { "5(Clone)" }, Play.Children("pos1"));
        Assert.Contains(Play.All("scoreTxt(Clone)"), p => Play.Children(p.transform).Contains("4(Clone)"));
        Assert.DoesNotContain("star(Clone)", Play.Children(Play.T("Player").parent));
        Play.Do("wait 2.5");
        // The star effect is still there at 2.5 s and gone by 3 s.
        Assert.Single(Play.All("starEff(Clone)"));
        Play.Do("wait 0.5");
        Assert.Empty(Play.All("starEff(Clone)"));
    }

    [Theory]
    [InlineData(3, "1", 0)]   // no cube where it lands
    [InlineData(3, "1.1", 1)] // lands within 0.2 of an edge and tips over
    [InlineData(1, "1", 2)]   // carried outside x -6..7
    public void G6_game_over(int seed, string wait, int way)
    {
        Play.Start(seed: seed);
        Play.Do("click go", "wait " + wait, "tap");
        Play.UntilGameOver();
        Engine.Frame();
        Transform player = Play.T("Player");
        // First cube of the sixth lane, used to see when the lanes stop and start moving again.
        Transform cube = Play.All("road(Clone)")[5].transform.GetChild(0);
        float x = cube.position.x;
        if (way == 2) Assert.NotEqual(0, Camera.main.transform.position.x);
        Play.Said();
        // For 0.4 s after game over, a tap does nothing, the lanes stand still and there is no
        // over panel.
        Play.Do("tap", "wait 0.4");
        Assert.DoesNotContain("jumpNum", Play.Said());
        Assert.Equal(x, cube.position.x);
        Assert.Null(Play.Find("overPanel"));
        Play.Do("wait 0.2");
        // By 0.6 s the lanes move again and the over panel is up.
        Assert.NotEqual(x, cube.position.x);
        Assert.NotNull(Play.Find("overPanel"));
        Play.Do("wait 0.5");
        // Only the tip-over case leaves the player turned 180 degrees about z; in all three cases
        // it sinks to y -3 before being hidden.
        Assert.Equal(way == 1 ? 180 : 0, player.localEulerAngles.z, 1);
        Assert.Equal(-3, player.position.y, 2);
        Assert.True(player.gameObject.activeInHierarchy);
        Play.Do("wait 0.5");
        Assert.False(player.gameObject.activeInHierarchy);
        Assert.Equal(1, Global.deadNum);
        // Only in case 2 did a landing score 1 before the end, so it alone saves a best score
        // above 0.
        Assert.Equal(way == 2 ? 1 : 0, PlayerPrefs.GetInt("bestScore"));
    }

    [Fact]
    public void G7_over_panel_counts_the_score_and_go_restarts_at_once()
    {
        Play.Start(seed: 1);
        Play.Do("click go", "wait 1", "tap");
        Play.UntilGameOver();
        Play.Do("wait 1.4");
        Assert.Null(Play.Find("go"));
        Play.Do("wait 0.2");
        // Both counters read 1 for this one-landing game, and the pos_2 digit is drawn black.
        Assert.Equal(new[] { "1(Clone)" }, Play.Children("pos_1"));
        Assert.Equal(new[] { "1(Clone)" }, Play.Children("pos_2"));
        Assert.Equal(Color.black, Play.T("pos_2").GetChild(0).GetComponent<UnityEngine.UI.Image>().color);
        Play.Said();
        // Go on the over panel restarts straight into play: no logo or go button, and the score
        // panel is already shown.
        Play.Do("click go", "wait 0.1");
        Assert.Contains("[audio] click", Play.Said());
        Assert.Null(Play.Find("logo"));
        Assert.Null(Play.Find("go"));
        Assert.NotNull(Play.Find("scorePanel"));
        Play.Do("wait 1", "tap");
        Assert.Contains("jumpNum:1", Play.Said());
    }

    [Fact]
    public void G8_a_lane_left_four_behind_slides_back_and_a_new_one_is_added()
    {
        Play.Start(seed: 6);
        GameObject lane1 = Play.All("road(Clone)")[0];
        Play.Do("click go", "wait 1", "tap", "wait 0.5", "tap", "wait 0.5", "tap", "wait 0.2");
        // After three jumps, the first lane has slid back from z 2.5 but has not yet been removed.
        Assert.InRange(lane1.transform.position.z, -12.5f, 2.4f);
        Play.Do("wait 0.5");
        Assert.True(lane1 == null);
        // Lanes now run from 5 to 27.5: the old first lane is gone and a new one has been added at
        // the far end.
        Assert.Equal(Enumerable.Range(2, 10).Select(i => i * 2.5f), Play.All("road(Clone)").Select(r => r.transform.position.z));
        Assert.Equal(10, Play.All("road(Clone)")[9].GetComponentsInChildren<CarNpc>().Length);
    }

    [Fact]
    public void G9_the_camera_eases_after_the_player_and_stops_at_game_over()
    {
        Play.Start(seed: 3);
        Play.Do("click go", "wait 1", "tap");
        Transform cam = Camera.main.transform, player = Play.T("Player");
        float z = cam.position.z, target = player.position.z - 6;
        Engine.Frame();
        // Each frame the camera closes a fifth of the gap to six units behind the player; for
        // example, a gap of 2.5 shrinks by 0.5.
        Assert.Equal(z + (target - z) * 0.2f, cam.position.z, 4);
        Play.UntilGameOver();
        z = cam.position.z;
        // At game over the camera has not yet caught up with the player, and it stays where it is
        // afterwards.
        Assert.NotEqual(player.position.z - 6, z, 1);
        Play.Do("wait 1");
        Assert.Equal(z, cam.position.z);
    }

    [Fact]
    public void G10_shows_the_unlocked_head_or_a_random_one_when_out_of_range()
    {
        Play.Start(setup: () => PlayerPrefs.SetInt("headIdx", 2));
        Assert.Equal(new[] { "player_2" }, Play.Children("Player"));
        Assert.Same(Play.T("player_2"), Camera.main.GetComponent<FollowTarget>().target);
        Play.Start(setup: () => PlayerPrefs.SetInt("headIdx", 9));
        // 9 has no matching head, so one of the heads is shown instead.
        Assert.Single(Play.Children("Player"));
    }

    [Fact]
    public void G11_each_cube_gets_a_random_material_from_its_list()
    {
        Play.Start();
        Play.Do("wait 0.1");
        string[] names = Play.All("body").Select(b => b.GetComponent<MeshRenderer>().material.name).ToArray();
        // Ten lanes of ten cubes give 100 bodies.
        Assert.Equal(100, names.Length);
        Assert.Equal(new[] { "blue", "green", "red" }, names.Distinct().OrderBy(n => n));
    }

    [Fact]
    public void G12_rate_opens_the_store_and_top_shows_the_leaderboard()
    {
        Play.Start();
        Play.Do("click rate", "click top");
        string said = Play.Said();
        Assert.Contains("[url] " + Global.rateUrl, said);
        Assert.Contains("[leaderboard] shown", said);
    }

    [Theory]
    [InlineData(-0.01f, 1, 0)]
    [InlineData(0, 1, 225)]
    [InlineData(0, -1, 135)]
    public void Landing_within_0_2_of_an_edge_tips_over_toward_that_side(float pastLimit, int side, float tipAfterHalfSecond)
    {
        Play.Start();
        Play.Do("click go", "wait 1");
        CarNpc cube = Play.All("road(Clone)")[0].GetComponentsInChildren<CarNpc>().OrderBy(c => Mathf.Abs(c.transform.position.x)).First();
        Transform player = Play.T("Player");
        // Places the player side*(half width - 0.2 + pastLimit) from the cube's centre. With a
        // half width of 1, a pastLimit of 0 gives 0.8, exactly 0.2 from the edge, and the player
        // tips; -0.01 gives 0.79, and the landing is safe.
        player.position = cube.transform.position + new Vector3(side * (cube.my_half_width - 0.2f + pastLimit), 1, 0);
        // Delivers the trigger by hand, as landing on the cube's body collider would.
        player.gameObject.SendMessage("OnTriggerEnter", cube.transform.GetChild(0).GetComponent<Collider>());
        Play.Do("wait 0.5");
        Assert.Equal(tipAfterHalfSecond != 0, Global.gameOver);
        // Tipping toward +x turns the player to about 225 degrees about z after half a second, and
        // toward -x to about 135; a safe landing stays near 0.
        Assert.InRange(player.localEulerAngles.z, tipAfterHalfSecond - 5, tipAfterHalfSecond + 5);
        if (!Global.gameOver) Assert.Equal(new[] { cube.score + "(Clone)" }, Play.Children("pos1"));
    }

    [Fact]
    public void Deaths_cycle_1_2_3_0_the_third_unlocks_a_head_up_to_25_and_the_best_score_stays_unless_beaten()
    {
        Play.Start(setup: () =>
        {
            PlayerPrefs.SetInt("headIdx", 24);
            PlayerPrefs.SetInt("bestScore", 3);
        });
        List<(int, int)> seen = new List<(int, int)>();
        for (int i = 0; i < 8; i++)
        {
            Play.Find("Player").SendMessage("doGameOver");
            seen.Add((Global.deadNum, PlayerPrefs.GetInt("headIdx")));
        }
        // deadNum cycles 1, 2, 3, 0; each time it reaches 3, headIdx rises by one, but 25 is the
        // limit, so the second round leaves it unchanged.
        Assert.Equal(new[] { (1, 24), (2, 24), (3, 25), (0, 25), (1, 25), (2, 25), (3, 25), (0, 25) }, seen);
        // A score of 0 never beats the saved 3.
        Assert.Equal(3, PlayerPrefs.GetInt("bestScore"));
    }

    [Theory]
    [InlineData(23, "0 4 8 12 16 20 23")]
    [InlineData(3, "3")]
    public void The_over_score_counts_up_in_fifths_and_a_score_under_5_shows_at_once(int score, string shown)
    {
        Play.Start();
        Global.score = score;
        UICtrl ui = Play.Find("Canvas").GetComponent<UICtrl>();
        ui.startShowScore();
        List<string> seen = new List<string>();
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame();
            // Joins the first character of each digit object's name, so children named 2(Clone)
            // and 3(Clone) read as 23.
            string digits = string.Concat(Enumerable.Range(0, ui.pos_1.childCount).Select(k => ui.pos_1.GetChild(k).gameObject.name[0]));
            if (seen.LastOrDefault() != digits) seen.Add(digits);
        }
        // The step is a fifth of the score, rounded down: 23/5 gives 4, so the counter shows 0, 4
        // and so on up to 20, then stops at 23; a score of 3 appears at once.
        Assert.Equal(shown.Split(' '), seen);
    }

    [Fact]
    public void The_score_popup_shows_a_plus_then_the_digits_side_by_side_and_rises()
    {
        Play.Start();
        Play.Find("Player").SendMessage("showScoreImage", 14);
        Engine.Frame();
        Transform popup = Play.T("scoreTxt(Clone)");
        Assert.Equal(new[] { "+(Clone)", "1(Clone)", "4(Clone)" }, Play.Children(popup));
        // Each character sits 0.18 to the right of the one before it.
        Assert.Equal(new[] { 0, 0.18f, 0.36f }, Enumerable.Range(0, 3).Select(i => popup.GetChild(i).position.x - popup.position.x), new Tolerance());
        float y = popup.position.y;
        Engine.Frame();
        Assert.True(popup.position.y > y);
    }
}

/// <summary>
/// Compares floats within 0.001; the constant hash keeps near-equal values from hashing apart.
/// </summary>
class Tolerance : IEqualityComparer<float>
{
    public bool Equals(float a, float b) => Mathf.Abs(a - b) < 0.001f;
    public int GetHashCode(float f) => 0;
}
