/*
 * Drives the main screen through the test player. Each test builds a fresh pet with
 * SaveTests.NewPet, then either edits GameData and reloads through SaveTests.LoadPet so the screen
 * is drawn from the save, or hides and reshows the main window through UIManager the way a
 * finished activity does. Results are read from widgets, window tags in the screen text, or
 * printed output. Need gauges are checked against 0.085 + 0.765 × value / total, where total comes
 * from GameData.GetChangeTotalValue. Time moves only by Play.Do wait commands, so hour-long delays
 * are stepped rather than slept.
 */
using System;
using UnityEngine;
using Xunit;

public class MainTests
{
    /// <summary>
    /// Returns the fill of the UISlider on the object at a player path; gauge asserts compare it
    /// with a decimal-places tolerance.
    /// </summary>
    static float Slider(string path)
    {
        return Play.Find(path).GetComponent<UISlider>().value;
    }

    /// <summary>
    /// The full amount of one activity's need; every gauge formula here divides by it.
    /// </summary>
    static int Total(UIMain.FunType t)
    {
        return GameData.GetChangeTotalValue(t);
    }

    [Fact]
    public void MainScreenDrawsThePetAndItsSavedNeedsWithTheMainMusic()
    {
        SaveTests.NewPet();
        // Sets the feed slot to half its total, so the feed gauge should read 0.085 + 0.765 × 0.5
        // = 0.4675, while the untouched bath slot stays at 0.085.
        GameData.curPlayer.mPet.energyList[1] = Total(UIMain.FunType.Fun_Feed) / 2;
        GameData.curPlayer.mPet.eggEnergy = 3;
        // Saving and then restarting makes the asserts below read values back from disk rather
        // than from the in-memory edits.
        GameData.Save(false);
        SaveTests.LoadPet();
        Assert.Contains("[window WindowID_Main]", Play.Screen());
        Assert.Equal("AT", Play.Find("Top/NameBg/Name").GetComponent<UILabel>().text);
        Assert.Equal("LV:3", Play.Find("Top/LevelBg/Level").GetComponent<UILabel>().text);
        Assert.Equal("开朗型", Play.Find("Top/CharacterBg/Character").GetComponent<UILabel>().text);
        Assert.Equal("1000", Play.Find("Top/CoinBg/Coin").GetComponent<UILabel>().text);
        // Two decimals of precision also absorb the integer halving of an odd total.
        Assert.Equal(0.085f + 0.765f * 0.5f, Slider("BtnFeed/energyPro"), 2);
        Assert.Equal(0.085f, Slider("BtnBath/energyPro"), 2);
        // The egg gauge is eggEnergy over GetTotalEggEnergy, checked to three decimals.
        Assert.Equal(3f / GameData.GetTotalEggEnergy(), Slider("EggPan/BtnEgg"), 3);
        Assert.Equal("bgm_main", SoundManager.instance.bgmSound.clip.name);
        Vector3 cloud = Play.Find("flowcloud/fcloud1").transform.localPosition;
        Vector3 sky = Play.Find("Sky/FG1").transform.localPosition;
        Play.Do("wait 12"); // a cloud first sleeps up to 10 s off-screen
        // Twelve seconds outlasts the cloud's sleep, so both the cloud and the sky layer must have
        // left their recorded positions.
        Assert.NotEqual(cloud, Play.Find("flowcloud/fcloud1").transform.localPosition);
        Assert.NotEqual(sky, Play.Find("Sky/FG1").transform.localPosition);
    }

    [Fact]
    public void AfterAnActivityTheStarFillsTheGaugeAndAFullGaugeSendsAStarToTheEgg()
    {
        SaveTests.NewPet();
        int total = Total(UIMain.FunType.Fun_Feed);
        // The before values are stored ahead of the window's return so the main window has an old
        // level to compare the new one against.
        GameData.preFunValue = GameData.curPlayer.mPet.energyList[1];
        GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Main);
        // Overfills the feed need by 5. Per the asserts below, the full gauge turns into one egg
        // energy and keeps the 5 left over, so with a total of 100 it ends near 0.085 + 0.765 × 5
        // / 100 ≈ 0.123.
        GameData.SaveEnergy(UIMain.FunType.Fun_Feed, total + 5);
        // The window data carries the activity type and the same change that SaveEnergy stored.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Feed, total + 5 }));
        Facade.Instance.SendMessageCommand("FeedComplete");
        Play.Do("wait 1");
        // The star is visible one second after FeedComplete and gone within eleven.
        Assert.True(UIManager.GetInstance().energyStar.activeInHierarchy);
        Play.Do("wait 10");
        Assert.False(UIManager.GetInstance().energyStar.activeInHierarchy);
        Assert.Equal(1, GameData.curPlayer.mPet.eggEnergy);
        Assert.Equal(0.085f + 0.765f * 5 / total, Slider("BtnFeed/energyPro"), 2);
        Assert.Equal(1f / GameData.GetTotalEggEnergy(), Slider("EggPan/BtnEgg"), 3);

        // A tap on the test minus button starts another star, which is over within seven seconds.
        Play.Do("tap Test/minusBtn", "wait 1");
        Assert.True(UIManager.GetInstance().energyStar.activeInHierarchy);
        Play.Do("wait 6");
        Assert.False(UIManager.GetInstance().energyStar.activeInHierarchy);
    }

    [Fact]
    public void AfterAnActivityThatCostsEnergyTheStarDrawsTheGaugeDown()
    {
        SaveTests.NewPet();
        int total = Total(UIMain.FunType.Fun_Feed);
        GameData.curPlayer.mPet.energyList[1] = total / 2;
        GameData.preFunValue = total / 2;
        GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Main);
        // Takes away a quarter of the total. With a total of 100 the gauge starts at 0.4675 and
        // should settle near 0.085 + 0.765 × 25 / 100 ≈ 0.276.
        GameData.SaveEnergy(UIMain.FunType.Fun_Feed, -total / 4);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Feed, -total / 4 }));
        // Before FeedComplete the gauge still shows the pre value, not the saved one.
        Assert.Equal(0.085f + 0.765f * (total / 2) / total, Slider("BtnFeed/energyPro"), 2);
        Facade.Instance.SendMessageCommand("FeedComplete");
        Play.Do("wait 10");
        float down = 0.085f + 0.765f * (total / 2 - total / 4) / total;
        Assert.InRange(Slider("BtnFeed/energyPro"), down - 0.01f, down + 0.01f);
    }

    [Fact]
    public void PauseSignsThePetOffAndResumeSignsItBackIn()
    {
        SaveTests.NewPet();
        SaveTests.LoadPet();
        // Pause must print only the sign-off, and resume only the sign-in with the pet's uid.
        string paused = Play.Do("pause");
        Assert.Contains("[umeng] ProfileSignOff", paused);
        Assert.DoesNotContain("ProfileSignIn", paused);
        string resumed = Play.Do("resume", "wait 1");
        Assert.Contains("[umeng] ProfileSignIn " + SaveTests.Uid, resumed);
        Assert.DoesNotContain("ProfileSignOff", resumed);
    }

    [Fact]
    public void FullEggShakesBreaksWhenTappedAndIsKept()
    {
        SaveTests.NewPet();
        // A full egg; the pan should start shaking within half a second of loading.
        GameData.curPlayer.mPet.eggEnergy = GameData.GetTotalEggEnergy();
        GameData.Save(false);
        SaveTests.LoadPet();
        Vector3 rest = Play.Find("Egg/EggPan").transform.localPosition;
        Play.Do("wait 0.5");
        Assert.NotEqual(rest, Play.Find("Egg/EggPan").transform.localPosition);
        // The first tap shows the break effect. The second tap stores the egg, counts a hatch, and
        // empties eggEnergy and its gauge.
        Play.Do("tap UIMain/Egg", "wait 1");
        Assert.True(Play.Find("UIMain/Egg/EggBoomEff").activeSelf);
        Play.Do("tap UIMain/Egg", "wait 1");
        Assert.Equal(new[] { 2 }, GameData.curPlayer.eggList.ToArray());
        Assert.Equal(1, GameData.curPlayer.mPet.eggHatchedCnt);
        Assert.Equal(0, GameData.curPlayer.mPet.eggEnergy);
        Assert.Equal(0f, Slider("EggPan/BtnEgg"));
        // Reloading shows the kept egg is in the save.
        SaveTests.LoadPet();
        Assert.Single(GameData.curPlayer.eggList);
    }

    [Fact]
    public void NeedsFallEveryFiveMinutesAfterTwoHoursAndAfterTwelveHoursAway()
    {
        SaveTests.NewPet();
        int total = Total(UIMain.FunType.Fun_Feed);
        GameData.curPlayer.mPet.energyList[1] = total - 1;
        // 7190 s is just under two hours, so the need is unchanged.
        Play.Do("wait 7190");
        Assert.Equal(total - 1, GameData.curPlayer.mPet.energyList[1]);
        Play.Do("wait 15");
        // Passing 7200 s removes (int)(total × 0.1): with a total of 100, 99 becomes 89, and 300 s
        // later 79.
        Assert.Equal(total - 1 - (int)(total * 0.1), GameData.curPlayer.mPet.energyList[1]);
        Play.Do("wait 300");
        Assert.Equal(total - 1 - 2 * (int)(total * 0.1), GameData.curPlayer.mPet.energyList[1]);

        GameData.curPlayer.mPet.energyList[1] = total - 1;
        Play.Do("pause");
        // The offline stamp is moved thirteen hours back while paused, so resume applies the
        // offline loss.
        GameData.curPlayer.OfflineTime = DateTime.Now.AddHours(-13);
        Play.Do("resume", "wait 1");
        // The cast applies to the whole product, and the result is clamped at zero: with a total
        // of 100, 99 − 120 gives 0.
        int left = Math.Max(0, total - 1 - (int)(total * 0.1 * 12));
        Assert.Equal(left, GameData.curPlayer.mPet.energyList[1]);
        Assert.Equal(0.085f + 0.765f * left / total, Slider("BtnFeed/energyPro"), 2);
    }

    [Fact]
    public void FeedAsksTheBaseFirstAndGoesOnOnlyWhenThePetSitsInIt()
    {
        SaveTests.NewPet();
        // Clearing the recorded calls leaves only the command sent by this tap.
        AndroidJavaObject.Calls.Clear();
        Play.Do("tap BtnFeed");
        Assert.Contains("SendBleCommand 5537000000000000000000000000000000000000", AndroidJavaObject.Calls);
        // A base reply other than the ready one blocks the activity and shows the prompt.
        SaveTests.Toy("nfcstatus5537000100000000000000000000000000000000");
        Assert.Contains("请把恰比精灵放在窝里", Play.Screen());
        // Cure, left 5.5 s with no new reply, also ends on the prompt.
        Play.Do("tap UIMessageBox/btnOk", "tap BtnCure", "wait 5.5");
        Assert.Contains("请把恰比精灵放在窝里", Play.Screen());
        Play.Do("tap UIMessageBox/btnOk", "tap BtnBath");
        // The ready reply after bath opens its guide, and no message box is left.
        SaveTests.Toy("nfcstatus5537000000000000000000000000000000000000");
        Assert.Contains("[window WindowID_Guide]", Play.Screen());
        Assert.DoesNotContain("UIMessageBox", Play.Screen());
    }

    [Fact]
    public void MessageShopAndMusicButtons()
    {
        SaveTests.NewPet();
        Play.Do("tap BtnMessage");
        Assert.Contains("即将推出，敬请期待！", Play.Screen());
        Play.Do("tap UIMessageBox/btnOk");
        string printed = Play.Do("tap BtnShop", "wait 0.5");
        // The shop tap prints an access attempt and then a URL line.
        Assert.Contains("[android] TryAccessShopItem", printed);
        Assert.Contains("[url] https://shop.example/", printed);
        Play.Do("tap BtnPan/BtnSound");
        // The music button mutes the background track's volume to 0.
        Assert.Equal(0f, SoundManager.instance.bgmSound.volume);
    }
}
