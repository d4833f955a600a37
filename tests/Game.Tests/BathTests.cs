/*
 * Drives the bath from start to finish through the Play input script and checks the windows, the
 * saved data and the commands sent to the toy. Each test starts with a fresh pet through ToBath,
 * which marks the bath guide seen, grants items and reports the toy. StirAndScan and ShootAll then
 * move through the pot, bubble and flush stages in that order, because each helper expects the
 * window the previous one left open. Sent counts the recorded SendBleCommand calls, so tests clear
 * AndroidJavaObject.Calls before the stretch they count. Energy, Gauge, Selected and Cells read
 * state back for the assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The bath: the items and the pot, stirring, the bubble stage and the flush stage.
public class BathTests
{
    /// <summary>
    /// Toy status sent right after the bath tap in ToBath; the cure and feed tests send the
    /// identical string at the same point.
    /// </summary>
    const string OnBase = "nfcstatus5537000000000000000000000000000000000000";

    // A new pet owning these bath items, its bath guide seen, into the bath window.
    static void ToBath(params int[] owned)
    {
        SaveTests.NewPet();
        // Slot 0 is the bath's guide flag, as slot 1 is feeding's and slot 2 the cure's in the
        // sibling tests.
        GameData.curPlayer.isWatchingTutoriaArr[0] = 1;
        // Opening the window adds the free items after these: owning 54 gives the list 54, 50, 51,
        // 52, as the first test asserts.
        GameData.curPlayer.bathItemList.AddRange(owned);
        Play.Do("tap BtnBath");
        SaveTests.Toy(OnBase);
        // One second for the window to settle before any helper taps into it.
        Play.Do("wait 1");
    }

    // Two items into the pot, stirred until the sixth dot lights, the target scanned: the bubble window with its gun.
    static void StirAndScan()
    {
        // With 50 and 51 owned, cells 1 and 2 show icon_50 and icon_51. The 1.5 s waits let each
        // drop into the pot finish, since the pot slot only shows the icon after about that long.
        Play.Do("tap Grid/BathItem#1", "wait 1.5", "tap Grid/BathItem#2", "wait 1.5");
        // Three drags around the joystick light all six dots; the stir test shows that a single
        // 1.2 s drag lights only two.
        Play.Do("press GuoPan/JiaoshiGun/JoyStick/bar", "move 300 0 1", "move 0 300 1", "move -300 0 1.2", "release");
        // Six seconds for the burst and the switch to the scan window, then the target found and
        // three seconds for the bubble window.
        Play.Do("wait 6", "ar found", "wait 3");
    }

    /// <summary>
    /// Owns 50 and 51 so the first two cells are exactly these, then stirs and scans, ending in the
    /// bubble window.
    /// </summary>
    static void ToBubbles()
    {
        ToBath(50, 51);
        StirAndScan();
    }

    // All twelve bubbles on the pet: the flush window with its gun.
    static void ShootAll()
    {
        // Held 12 s fires about one bubble a second plus one on release, more than twelve. The gun
        // test shows that shots past the twelfth send nothing. The 5 s let the flush window open.
        Play.Do("press BubbleGun001", "wait 12", "release", "wait 5");
    }

    static int Sent(string command)
    {
        // Counts exact matches, so the argument must be the full padded command. Calls from before
        // the last Calls.Clear() are counted too.
        return AndroidJavaObject.Calls.Count(c => c == "SendBleCommand " + command);
    }

    // The bath energy: the gauge's points and the egg's, one egg point a full gauge.
    static int Energy()
    {
        // Gauge points plus eggs converted at the full gauge size. With 3 points, 2 eggs and a
        // total of 100 this is 3 + 2 × 100 = 203, so a gain that fills the gauge into an egg still
        // shows in a before/after difference.
        return GameData.curPlayer.mPet.energyList[0] + GameData.curPlayer.mPet.eggEnergy * GameData.GetChangeTotalValue(UIMain.FunType.Fun_Bath);
    }

    static float Gauge()
    {
        // The bath button's slider on the main screen; only readable once the main window is back.
        return Play.Find("BtnBath/energyPro").GetComponent<UISlider>().value;
    }

    static bool Selected(int cell)
    {
        // Cells are addressed by position in the grid, counted from 1.
        return Play.Find("Grid/BathItem#" + cell).transform.Find("select").gameObject.activeSelf;
    }

    // The grid's cells as "<icon>[:price|:locked]".
    static string Cells()
    {
        Transform grid = Play.Find("BathItemSelect/bar/ScrollView/Grid").transform;
        string s = "";
        for (int i = 0; i < grid.childCount; i++)
        {
            Transform c = grid.GetChild(i);
            // Each cell starts with its icon name.
            s += " " + c.Find("icon").GetComponent<UISprite>().spriteName;
            // A visible unbuy badge marks an item for sale; its label holds the price.
            if (c.Find("unbuy").gameObject.activeSelf) s += ":" + c.Find("unbuy/Label").GetComponent<UILabel>().text;
            // A black-tinted icon marks a locked item.
            if (c.Find("icon").GetComponent<UISprite>().color == Color.black) s += ":locked";
        }
        // Trim drops the leading space the first cell adds; an empty grid gives an empty string.
        return s.Trim();
    }

    [Fact]
    public void OpenListsOwnedThenBuyableThenLockedAndUnlocksWhatTheLevelAllows()
    {
        ToBath(54);
        Assert.Contains("[window WindowID_Bath]", Play.Screen());
        Assert.Equal("icon_50 icon_51 icon_52 icon_54 icon_53:50 icon_55:locked", Cells());
        Assert.Equal(new[] { 54, 50, 51, 52 }, GameData.curPlayer.bathItemList.ToArray());
        Assert.Equal(new[] { 53 }, GameData.curPlayer.unlckBathItemList.ToArray());
        // Before anything is chosen, none of the pot slots, the stir tip, the rune circle or the
        // tips popup shows.
        Assert.False(Play.Active("GuoPan/Item_1") || Play.Active("GuoPan/StirTips") || Play.Active("BG/Zhenfa1") || Play.Active("UIBath/Tips"));
        // The 3D pot is shown, empty, its stir bar put away.
        Assert.True(Play.Active("BathPool/Guo001"));
        Assert.False(Play.Active("Guo001/Bar") || Play.Active("Guo001/Item_1") || Play.Active("Guo001/Item_2"));
    }

    [Fact]
    public void BuyTakesTheCoinsAndSavesOrTellsTooFewCoinsAndCancelOrCloseShutTheBox()
    {
        ToBath();
        Play.Do("tap Grid/BathItem#4", "wait 0.5");
        Assert.Equal("50", Play.Find("BuyBox/content/Label/value").GetComponent<UILabel>().text);
        Assert.Equal("是否花费50金购买薰衣草", Play.Find("BuyBox/content/Label/name").GetComponent<UILabel>().text);
        Assert.Equal("icon_53", Play.Find("BuyBox/content/shopItem/img").GetComponent<UISprite>().spriteName);
        // From the new pet's 1000 coins the buy leaves 950. It moves 53 among the owned items,
        // which makes 54 the next one for sale, at 100.
        Play.Do("tap BuyBox/content/btnBuy", "wait 0.5");
        Assert.False(Play.Active("UIBath/BuyBox"));
        Assert.Equal(950, GameData.curPlayer.coin);
        Assert.Equal("icon_50 icon_51 icon_52 icon_53 icon_54:100 icon_55:locked", Cells());

        // Ten coins is below cell 5's price of 100, so buying only shows the tips popup for about
        // 1.5 s and leaves the coins as they are.
        GameData.curPlayer.coin = 10;
        Play.Do("tap Grid/BathItem#5", "wait 0.5", "tap BuyBox/content/btnBuy", "wait 0.3");
        Assert.True(Play.Active("UIBath/Tips"));
        Assert.Equal(10, GameData.curPlayer.coin);
        Play.Do("wait 1.5");
        Assert.False(Play.Active("UIBath/Tips"));
        Play.Do("tap Grid/BathItem#5", "wait 0.5", "tap BuyBox/content/btnCancel", "wait 0.5");
        Assert.False(Play.Active("UIBath/BuyBox"));
        Play.Do("tap Grid/BathItem#5", "wait 0.5", "tap BuyBox/content/btnClose", "wait 0.5");
        Assert.False(Play.Active("UIBath/BuyBox"));

        // The purchase is in the save: after a restart the pet still owns it.
        Play.Start(keepData: true);
        // From the start screen into the first saved pet, so the check reads the reloaded save.
        Play.Do("tap UIStart/btnStart", "wait 2", "tap Grid/1/Name", "wait 1.5");
        Assert.Contains(53, GameData.curPlayer.bathItemList);
    }
    [Fact]
    public void ChosenItemsDropIntoThePotTwoBringTheStirTipAndTheRuneCircleAndATapTakesOneOut()
    {
        ToBath(50, 51); // the wanted two are drawn from these
        Play.Do("tap Grid/BathItem#1", "wait 0.1");
        // The falling item is named by its id and exists only during the drop.
        Assert.True(Play.Active("50"));
        Play.Do("wait 0.4");
        Assert.True(Play.Active("Effect_Spurting"));
        // The splash keeps its particles' speed at the default scale of 1.
        float speed = Resources.Load<GameObject>("Prefabs/Effect_Spurting").transform.Find("spray").GetComponent<ParticleSystem>().startSpeed;
        Assert.Equal(speed, Play.Find("Effect_Spurting/spray").GetComponent<ParticleSystem>().startSpeed);
        Play.Do("wait 1");
        Assert.False(Play.Active("50"));
        Assert.Equal("icon_50", Play.Find("GuoPan/Item_1/Icon").GetComponent<UISprite>().spriteName);
        Assert.False(Play.Active("GuoPan/Item_2") || Play.Active("GuoPan/StirTips") || Play.Active("BG/Zhenfa1"));

        Play.Do("tap Grid/BathItem#2", "wait 1.5");
        Assert.Equal("icon_51", Play.Find("GuoPan/Item_2/Icon").GetComponent<UISprite>().spriteName);
        Assert.True(Play.Active("GuoPan/StirTips") && Play.Active("BG/Zhenfa1"));
        Assert.True(Selected(1) && Selected(2));
        // Both wanted: the mood is drawn from the all-right weights.
        Assert.True(BathLogic.emotion >= ConfigData.Emotion.Happy);

        Play.Do("tap Grid/BathItem#3", "wait 1.5"); // a third is refused
        Assert.False(Selected(3));
        // Tapping the first cell again takes 50 out; 51 moves up into the first pot slot and the
        // stir tip goes away.
        Play.Do("tap Grid/BathItem#1", "wait 0.5");
        Assert.Equal("icon_51", Play.Find("GuoPan/Item_1/Icon").GetComponent<UISprite>().spriteName);
        Assert.False(Play.Active("GuoPan/Item_2") || Play.Active("GuoPan/StirTips") || Play.Active("BG/Zhenfa1"));
    }

    [Fact]
    public void StirringLightsTheDotsOneByOneAndTheSixthStartsTheBubbleStage()
    {
        ToBath(50, 51);
        Play.Do("tap Grid/BathItem#1", "wait 1.5", "tap Grid/BathItem#2", "wait 1.5");
        // A 1.2 s drag already hides the stir tip and the pot slots.
        Play.Do("press GuoPan/JiaoshiGun/JoyStick/bar", "move 300 0 1.2");
        Assert.False(Play.Active("GuoPan/StirTips") || Play.Active("GuoPan/Item_1"));
        Assert.Equal(2, Enumerable.Range(1, 6).Count(i => Play.Active("Zhenfa1/b" + i + "/b1")));
        Play.Do("move 0 300 1", "move -300 0 1", "release");
        Assert.Equal(6, Enumerable.Range(1, 6).Count(i => Play.Active("Zhenfa1/b" + i + "/b1")));
        Assert.True(Play.Active("Effect_Boom"));
        Play.Do("wait 6");
        // Matching the closing bracket checks the plain bath window only, not WindowID_Bath_Bubble
        // or WindowID_Bath_Flush.
        Assert.DoesNotContain("WindowID_Bath]", Play.Screen());
        Assert.True(Play.Active("Camera/BubbleGun001"));
        // The bubble gun is shown before the scan; the energy ball is not.
        Assert.False(Play.Active("BubbleEnergyBall001"));
        Assert.Contains("[window WindowID_Scan]", Play.Screen());
        Play.Do("ar found", "wait 3");
        Assert.Contains("[window WindowID_Bath_Bubble]", Play.Screen());
    }

    [Fact]
    public void TheBubbleGunShootsOnATapAndOneASecondWhileHeldEachLandsOnThePetAndTheTwelfthEndsTheStage()
    {
        ToBubbles();
        AndroidJavaObject.Calls.Clear();
        // One shot; 3.5 s let the bubble reach its spot on the pet, here bubblePos_12.
        Play.Do("tap BubbleGun001", "wait 3.5");
        Assert.Equal(1, Sent("5501014700000000000000000000000000000000"));
        Assert.Equal(Play.Find("ImageTarget/bubblePos_12").transform.position, Play.Find("Bubble001").transform.position);
        // Held 3 s: three bubbles, and letting go is a tap too.
        Play.Do("press BubbleGun001", "wait 3.2", "release", "wait 3.5");
        // 1 earlier + 3 while held + 1 on release = 5.
        Assert.Equal(5, Sent("5501014700000000000000000000000000000000"));
        Play.Do("press BubbleGun001", "wait 6.2", "release", "wait 3.2");
        // 5 + 6 while held + 1 on release = 12.
        Assert.Equal(12, Sent("5501014700000000000000000000000000000000"));
        Play.Do("tap BubbleGun001", "wait 3.5");
        // A tap after the twelfth sends nothing more.
        Assert.Equal(12, Sent("5501014700000000000000000000000000000000"));
        Assert.Contains("[window WindowID_Bath_Flush]", Play.Screen());
        Assert.DoesNotContain("WindowID_Bath_Bubble", Play.Screen());
    }

    [Fact]
    public void TheDialSetsTheTemperatureTheJetPopsTheBubblesAndTheLastEndsTheBathWithItsGain()
    {
        ToBubbles();
        ShootAll();
        // The drag direction sets the temperature: up-left gives 5 and the fog, down gives 4
        // without fog, then 3, right gives 1, and back gives 4. The last value stays after
        // release.
        Play.Do("press Controller/di1/GameObject/Pan", "move -100 50", "wait 0.1");
        Assert.Equal(5, BathLogic.instance.waterTemperature);
        Assert.True(BathLogic.instance.effFog.activeSelf);
        Play.Do("move 0 -100", "wait 0.1");
        Assert.Equal(4, BathLogic.instance.waterTemperature);
        Assert.False(BathLogic.instance.effFog.activeSelf);
        Play.Do("move 100 0", "wait 0.1");
        Assert.Equal(3, BathLogic.instance.waterTemperature);
        Play.Do("move 100 50", "wait 0.1"); // right
        Assert.Equal(1, BathLogic.instance.waterTemperature);
        Play.Do("move -200 -50", "wait 0.1", "release");
        Assert.Equal(4, BathLogic.instance.waterTemperature);

        AndroidJavaObject.Calls.Clear();
        // Read after clearing the calls, so the mood command counted below comes from this bath.
        int before = Energy();
        // Touch without lift keeps the jet on until the later lift.
        Play.Do("touch FlushGun001");
        Assert.True(Play.Active("FlushGun001/Water") && Play.Active("FlushGun001/Smoke"));
        Assert.Equal(1, Sent("5501013900000000000000000000000000000000"));
        Play.Do("wait 0.5");
        Assert.False(Play.Active("Bubble001"));
        // Both wanted items were chosen: the toy shows it liked (or loved) the bath, and the gain follows the mood.
        bool loved = BathLogic.emotion == ConfigData.Emotion.Vhappy;
        Assert.Equal(1, Sent(loved ? "5501011800000000000000000000000000000000" : "5501011700000000000000000000000000000000"));
        // 33 for a liked bath, 36 for a loved one.
        Assert.Equal(loved ? 36 : 33, Energy() - before);
        Assert.True(Play.Active("WordEffPan"));
        Play.Do("lift", "wait 3");
        Assert.Contains("[window WindowID_Main]", Play.Screen());
        // The bath need's decay timer runs again on the main screen.
        Assert.True(EnergyDecreaseUtility.instance.IsInvoking("BathDecrease"));
        float gauge = Gauge(), most = gauge;
        // The gauge is sampled every 0.25 s for 10 s. It only has to rise above its first reading
        // at some point.
        for (int i = 0; i < 40; i++)
        {
            Play.Do("wait 0.25");
            most = Mathf.Max(most, Gauge());
        }
        Assert.True(most > gauge);
    }

    [Fact]
    public void LosingTheTargetGoesBackToScanningAndEachBackReturnsAsItsCodeSays()
    {
        ToBubbles();
        // Losing the target in the bubble stage returns to scanning; finding it again restores the
        // bubble window.
        Play.Do("ar lost", "wait 1");
        Assert.Contains("[window WindowID_Scan]", Play.Screen());
        Play.Do("ar found", "wait 3");
        Assert.Contains("[window WindowID_Bath_Bubble]", Play.Screen());
        Play.Do("tap UIBath_Bubble/btnBack/btn", "wait 2");
        Assert.Contains("[window WindowID_Bath]", Play.Screen());
        Assert.False(Play.Active("Camera/BubbleGun001"));
        Assert.True(Play.Active("BathPool/Guo001")); // the pot the bubble stage hid is back

        StirAndScan();
        ShootAll();
        // Back from the flush stage also returns to the pot window and removes the jet.
        Play.Do("tap UIBath_Flush/btnBack/btn", "wait 2");
        Assert.Contains("[window WindowID_Bath]", Play.Screen());
        Assert.False(Play.Active("FlushGun001"));

        StirAndScan();
        ShootAll();
        Play.Do("ar lost", "wait 1");
        Assert.Contains("[window WindowID_Scan]", Play.Screen());
        // Lost during the flush, the scan's own back still leads to the pot window, and the pot's
        // back leads to the main screen with the decay timer running.
        Play.Do("tap navigate/btnBack", "wait 2");
        Assert.Contains("[window WindowID_Bath]", Play.Screen());
        Play.Do("tap UIBath/btnBack/btn", "wait 2");
        Assert.Contains("[window WindowID_Main]", Play.Screen());
        Assert.True(EnergyDecreaseUtility.instance.IsInvoking("BathDecrease"));
    }
}
