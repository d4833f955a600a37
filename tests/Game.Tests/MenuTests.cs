using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main screen's menus: help and its picture guides, the first-time guides, the toy box and the egg book.
public class MenuTests
{
    const string DizuoReady = "nfcstatus5537000000000000000000000000000000000000";

    static string Bgm()
    {
        return SoundManager.instance.bgmSound.clip.name;
    }

    // Press and release on the open guide's page, once per page but the last, letting each spring settle.
    static void StepGuide(int pages, int from = 1)
    {
        for (int k = from; k < pages; k++)
        {
            Play.Do("press content/Scroll View/Grid/" + k, "release", "wait 2");
        }
    }

    // The guide's pages as "<page name>:<picture>".
    static string GuidePages()
    {
        Transform grid = Play.Find("UIGuide/content/Scroll View/Grid").transform;
        string s = "";
        for (int i = 0; i < grid.childCount; i++)
        {
            s += " " + grid.GetChild(i).name + ":" + grid.GetChild(i).GetComponent<UITexture>().mainTexture.name;
        }
        return s.Trim();
    }

    [Fact]
    public void HelpListsTheTutorialsAnItemPlaysItsMovieAndItsGuideAndBackKeepsMain()
    {
        SaveTests.NewPet();
        Play.Do("tap BtnPan/Menu/BtnHelp", "wait 1");
        Assert.True(Play.Shown("Window_Tutorial"));
        Assert.Equal("bgm_help", Bgm());
        for (int n = 1; n <= 4; n++)
        {
            Assert.NotNull(Play.Find("UITutorial/Scroll View/Grid/" + n + "/btn"));
        }
        // Item 2 is feeding: its movie, and the four pictures of Texture/Guide/Feed.
        Assert.Contains("[movie] Tutorials/2.mp4", Play.Do("tap Grid/2/btn", "wait 1"));
        Assert.True(Play.Shown("WindowID_Guide"));
        Assert.Equal("1:1 2:2 3:3 4:4", GuidePages());
        StepGuide(3);
        Assert.True(Play.Shown("WindowID_Guide"));
        StepGuide(4, 3);
        Assert.False(Play.Shown("WindowID_Guide"));
        Assert.Equal(new[] { 0, 0, 0, 0 }, GameData.curPlayer.isWatchingTutoriaArr);

        // Another guide, from its first page.
        Play.Do("tap Grid/3/btn", "wait 1");
        Assert.Equal("1:1 2:2", GuidePages());
        StepGuide(2);
        Assert.False(Play.Shown("WindowID_Guide"));

        Play.Do("tap UITutorial/BtnBack", "wait 2");
        Assert.False(Play.Shown("Window_Tutorial"));
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal("bgm_main", Bgm());
    }

    [Fact]
    public void FirstToiletShowsItsGuideWhoseLastPageSavesTheFlagAndGoesOnThenItIsSkipped()
    {
        SaveTests.NewPet();
        Play.Do("tap BtnPan/BtnToilet", "wait 1");
        Assert.True(Play.Shown("WindowID_Guide"));
        Assert.Equal("1:1 2:2 3:3", GuidePages());
        Play.Do("press content/Scroll View/Grid/1", "release", "wait 2");
        Assert.True(Play.Shown("WindowID_Guide"));
        Play.Do("press content/Scroll View/Grid/2", "release", "wait 2");
        // Closed, seen, and on into the activity: its way back is the navigation bar.
        Assert.False(Play.Shown("WindowID_Guide"));
        Assert.Equal(new[] { 0, 0, 0, 1 }, GameData.curPlayer.isWatchingTutoriaArr);
        Assert.True(Play.Shown("WindowID_Navigation"));
        Play.Do("tap navigate/btnBack", "wait 2");
        Assert.True(Play.Shown("WindowID_Main"));

        // The flag is in the save: after a restart the toilet goes straight on.
        SaveTests.LoadPet();
        Play.Do("tap BtnPan/BtnToilet", "wait 1");
        Assert.False(Play.Shown("WindowID_Guide"));
        Assert.True(Play.Shown("WindowID_Navigation"));
    }

    // Bath, feed and cure first ask the toy's base; once it answers, the activity's own guide opens (type n: pictures
    // Texture/Guide/<Bath|Feed|Cure>, flag n-1).
    [Theory]
    [InlineData("BtnBath", 0, 3)]
    [InlineData("BtnFeed", 1, 4)]
    [InlineData("BtnCure", 2, 2)]
    public void BathFeedAndCureShowTheirOwnGuideWhenTheBaseAnswers(string button, int flag, int pages)
    {
        SaveTests.NewPet();
        Play.Do("tap BtnPan/" + button, "wait 1");
        Assert.False(Play.Shown("WindowID_Guide"));
        SaveTests.Toy(DizuoReady);
        Assert.True(Play.Shown("WindowID_Guide"));
        Assert.Equal(pages, GuidePages().Split(' ').Length);
        StepGuide(pages);
        Assert.False(Play.Shown("WindowID_Guide"));
        int[] seen = new int[4];
        seen[flag] = 1;
        Assert.Equal(seen, GameData.curPlayer.isWatchingTutoriaArr);
    }

    [Fact]
    public void ToyBoxShowsEveryToyButThePoopAndACollectedOneOpensItsDescription()
    {
        SaveTests.NewPet();
        GameData.curPlayer.bagCollections.Add(34);
        Play.Do("tap BtnPan/Menu/BtnToy", "wait 1");
        Assert.True(Play.Shown("WindowID_ToyBox"));
        Assert.Equal("bgm_toy", Bgm());
        Transform grid = Play.Find("UIToyBox/Scroll View/Grid").transform;
        string toys = "";
        for (int i = 0; i < grid.childCount; i++)
        {
            UISprite_shader icon = grid.GetChild(i).GetComponentInChildren<UISprite_shader>();
            toys += " " + grid.GetChild(i).name + (icon.isGray ? " grey " : " ") + icon.spriteName + ",";
        }
        Assert.Equal("34 toy34, 30 grey toy30, 31 grey toy31, 32 grey toy32, 35 grey toy35,", toys.Trim());

        GameObject info = Play.Find("UIToyBox").transform.Find("info").gameObject;
        Play.Do("tap Grid/30", "wait 1");
        Assert.False(info.activeSelf);
        Play.Do("tap Grid/34", "wait 1");
        Assert.True(info.activeSelf);
        Assert.Equal("积木", Play.Find("info/content/bg1/bg3/title/Label").GetComponent<UILabel>().text);
        Assert.Equal("toy34", Play.Find("info/content/icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("能搭房子的积木。", Play.Find("info/content/desc/Label").GetComponent<UILabel>().text);
        Play.Do("tap info/content/btnClose", "wait 1");
        Assert.False(info.activeSelf);

        Play.Do("tap UIToyBox/BtnBack", "wait 2");
        Assert.False(Play.Shown("WindowID_ToyBox"));
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal("bgm_main", Bgm());
    }

    static Transform Page(int i)
    {
        return Play.Find("UIHatching/ScrollView/Grid").transform.GetChild(i);
    }

    static Animation Jump(int page, int slot)
    {
        return Page(page).Find(slot + "/EggContainer").GetComponent<Animation>();
    }

    static int Jumping(int page)
    {
        int n = 0;
        for (int s = 1; s <= 7; s++) if (Jump(page, s).IsPlaying("jump egg")) n++;
        return n;
    }

    // Each stand of a page: "<egg id>" when it holds one, "-" when empty (no collider then).
    static string Stands(int page)
    {
        string s = "";
        for (int k = 1; k <= 7; k++)
        {
            Transform stand = Page(page).Find(k.ToString());
            Transform container = stand.Find("EggContainer");
            bool owned = stand.Find("OwnedDizuo").gameObject.activeSelf;
            Assert.Equal(owned, !stand.Find("EmptyDizuo").gameObject.activeSelf);
            Assert.Equal(owned, container.GetComponent<BoxCollider>().enabled);
            Assert.Equal(owned ? 1 : 0, container.childCount);
            s += owned ? container.GetChild(0).name.Substring(4, 1) : "-";
        }
        return s;
    }

    [Fact]
    public void EggBookShowsTheKeptEggsOnStandsWhichJumpWhenTappedAndNowAndThen()
    {
        SaveTests.NewPet();
        GameData.curPlayer.eggList.AddRange(new[] { 3, 0, 5 });
        Play.Do("tap BtnPan/Menu/BtnBrood", "wait 0.5");
        Assert.True(Play.Shown("WindowID_Hatching"));
        Assert.True(Play.Shown("WindowID_Navigation"));
        Assert.Equal("bgm_hatch", Bgm());
        Assert.Equal("1/1", Play.Find("PageBg/PageLabel").GetComponent<UILabel>().text);
        Assert.Null(Play.Find("UIHatching/ScrollBar"));
        Assert.Equal("305----", Stands(0));
        // Page 0 starts jumping when filled and again when centred: one or two eggs jump at once.
        Assert.InRange(Jumping(0), 1, 2);
        int still = 1;
        while (Jump(0, still).isPlaying) still++;
        Play.Do("tap UIHatching/ScrollView/Grid/EggPageItem/" + still + "/EggContainer");
        Assert.True(Jump(0, still).IsPlaying("jump egg"));
        // Every 1-2 s a kept egg whose jump is over is picked to jump again.
        Play.Do("wait 1.5");
        int jumps = 0;
        for (int t = 0; t < 40; t++)
        {
            Play.Do("wait 0.5");
            jumps += Jumping(0);
        }
        Assert.InRange(jumps, 10, 40);

        Play.Do("tap navigate/btnBack", "wait 1");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.False(Play.Shown("WindowID_Hatching"));
        Assert.False(Play.Shown("WindowID_Navigation"));
    }

    [Fact]
    public void EggBookPagesHoldSevenEggsEachAndTheLabelFollowsThePageShown()
    {
        SaveTests.NewPet();
        Play.Do("tap BtnPan/Menu/BtnBrood", "wait 1");
        Assert.Equal("1/1", Play.Find("PageBg/PageLabel").GetComponent<UILabel>().text);
        Assert.Equal("-------", Stands(0));
        var cases = new[]
        {
            new { eggs = 7, pages = new[] { "0123450" } },
            new { eggs = 8, pages = new[] { "0123450", "1------" } },
            new { eggs = 14, pages = new[] { "0123450", "1234501" } },
            new { eggs = 16, pages = new[] { "0123450", "1234501", "23-----" } },
        };
        // Each case opens the book again; after a one-page book (its scroll bar hidden) that once threw in ResetWindow.
        foreach (var c in cases)
        {
            Play.Do("tap navigate/btnBack", "wait 1");
            GameData.curPlayer.eggList.Clear();
            for (int i = 0; i < c.eggs; i++) GameData.curPlayer.eggList.Add(i % 6);
            Play.Do("tap BtnPan/Menu/BtnBrood", "wait 1");
            Assert.Equal("1/" + c.pages.Length, Play.Find("PageBg/PageLabel").GetComponent<UILabel>().text);
            Assert.Equal(c.pages.Length > 1, Play.Find("UIHatching/ScrollBar") != null);
            Assert.Equal(c.pages.Length, Play.Find("UIHatching/ScrollView/Grid").transform.childCount);
            for (int p = 0; p < c.pages.Length; p++) Assert.Equal(c.pages[p], Stands(p));
        }
        // Dragging to the next page shows its number, and its eggs start jumping.
        Assert.Equal(0, Jumping(1));
        Play.Do("drag UIHatching/ScrollView -1200 0");
        int jumping = 0;
        for (int i = 0; i < 20 && jumping == 0; i++)
        {
            Play.Do("wait 0.1"); // one egg of the page shown jumps every 1-2 s
            jumping = Jumping(1);
        }
        Assert.Equal("2/3", Play.Find("PageBg/PageLabel").GetComponent<UILabel>().text);
        Assert.True(jumping > 0);
    }
}
