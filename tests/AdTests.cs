/*
 * Tests of the advertising flow: a house ad read from a served tab-separated list, its picture
 * either bundled or downloaded, its click or close leading to the AdMob banner, the cases where
 * the banner shows at once, and the interstitial on the third death. Each test starts a game
 * pointed at an AdServer and checks the requests it received, the scene objects and the printed
 * lines that Play.Said returns.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdTests
{
    /// <summary>
    /// Column header of the served list; tests append rows whose columns are separated by tabs. In
    /// these tests, only an ad_admob row with state 1 leads to a house ad; an ad_other row or state
    /// 0 does not.
    /// </summary>
    const string Header = "type\tpicture\tlink\tstate\n";

    [Fact]
    public void A1_the_house_ad_from_the_served_list_shows_and_its_click_opens_the_link_and_the_banner()
    {
        using AdServer server = new AdServer(File.ReadAllText(AdServer.Folder + "/lv1/cube/sys_advertise.txt"));
        Play.Start(adServer: server.Url);
        Play.Do("wait 0.1");
        // The first request must be the list path with a time parameter of exactly fourteen
        // digits.
        Assert.Matches(@"^/lv1/cube/sys_advertise\.txt\?time=\d{14}$", server.Asked[0]);
        Assert.NotNull(Play.Find("selfAd"));
        Assert.NotNull(Play.Find("ad").GetComponent<Image>().sprite);
        // While the house ad is up, no banner has been created.
        Assert.DoesNotContain("[admob]", Play.Said());
        Play.Do("click ad");
        string said = Play.Said();
        // The pattern accepts either the ad04 or the ad07 link, so the test holds whichever row
        // the game picks.
        Assert.Matches(@"\[url\] https://example.com/cube/ad0[47]\n", said);
        Assert.Contains("[admob] banner", said);
        Assert.Null(Play.Find("selfAd"));
    }

    /// <summary>
    /// The width follows from the picture at 100 pixels per unit: 6.4 means a 640-pixel-wide image
    /// and 6 a 600-pixel one.
    /// </summary>
    [Theory]
    [InlineData("ad_04.png", 6.4f)] // bundled
    [InlineData("ad_07.png", 6f)]   // downloaded
    public void The_ad_picture_is_the_bundled_one_or_downloaded(string picture, float width)
    {
        using AdServer server = new AdServer(Header + "ad_admob\t" + picture + "\thttps://example.com/x\t1\n");
        Play.Start(adServer: server.Url);
        Play.Do("wait 0.1");
        Assert.Equal(width, Play.Find("ad").GetComponent<Image>().sprite.bounds.size.x, 3);
    }

    [Fact]
    public void Close_removes_the_ad_and_creates_the_banner_without_the_link()
    {
        using AdServer server = new AdServer(Header + "ad_admob\tad_04.png\thttps://example.com/x\t1\n");
        Play.Start(adServer: server.Url);
        Play.Do("wait 0.1", "click close");
        string said = Play.Said();
        Assert.Contains("[admob] banner", said);
        // Closing, unlike clicking, opens no link.
        Assert.DoesNotContain("[url]", said);
        Assert.Null(Play.Find("selfAd"));
    }

    /// <summary>
    /// Four cases: no usable row, no list at all, no network, and showMyAd already set as after a
    /// reload.
    /// </summary>
    [Theory]
    [InlineData(Header + "ad_other\tad_04.png\thttps://example.com/x\t1\nad_admob\tad_04.png\thttps://example.com/x\t0\n", true, false)]
    [InlineData(null, true, false)] // the list is not found
    [InlineData(Header, false, false)] // offline
    [InlineData(Header, true, true)] // after a reload
    public void Without_a_house_ad_the_banner_shows_at_once(string list, bool online, bool reloaded)
    {
        using AdServer server = new AdServer(list);
        Play.Start(adServer: server.Url, setup: () =>
        {
            if (!online) Application.internetReachability = NetworkReachability.NotReachable;
            Global.showMyAd = reloaded;
        });
        // One frame is enough, since the banner must not wait for any download.
        Engine.Frame();
        Assert.Contains("[admob] banner", Play.Said());
        // The list is requested only when online and not reloaded.
        Assert.Equal(online && !reloaded, server.Asked.Count > 0);
        Assert.Null(Play.Find("selfAd"));
    }

    [Fact]
    public void A_picture_that_fails_to_load_closes_the_ad_and_shows_the_banner()
    {
        using AdServer server = new AdServer(Header + "ad_admob\tad_09.png\thttps://example.com/x\t1\n");
        Play.Start(adServer: server.Url);
        Play.Do("wait 0.1");
        string said = Play.Said();
        // A failed picture prints error followed by the click separator.
        Assert.Contains("\nerror\n-----click--------\n", said);
        Assert.Contains("[admob] banner", said);
        // showMyAd ends up true, the value that makes the reload case above skip the list.
        Assert.True(Global.showMyAd);
        Assert.Null(Play.Find("selfAd"));
    }

    [Fact]
    public void A2_the_third_death_swaps_the_banner_for_an_interstitial_and_a_reload_unhooks_it()
    {
        // deadNum starts at 2, so the death after this tap is the third one.
        Play.Start(seed: 3, setup: () => Global.deadNum = 2);
        Play.Do("click go", "wait 1");
        // Drops the lines printed so far, so the next check sees only what the death prints.
        Play.Said();
        Play.Do("tap", "wait 1");
        Assert.Matches(@"\[admob\] banner removed\n\[admob\] interstitial requested\ninterstitialReceivedAdEvent\n\[admob\] interstitial shown\n", Play.Said());
        Play.Do("wait 1.5", "click go", "wait 0.1");
        // A direct request after the reload must raise no interstitialReceivedAdEvent, which shows
        // that the reloaded scene left no handler hooked.
        AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
        Assert.DoesNotContain("interstitialReceivedAdEvent", Play.Said());
    }
}
