/*
 * Exercises the toilet scene through taps, timed waits and fake toy messages (Touch, Leave, Done),
 * counting the BLE calls the game makes. Enter opens the scene, OnlyDrops rigs the collection
 * table so that one known item falls and is liked, and Drop runs the lid-plus-five-touches
 * sequence and returns the fallen object. GainShownAndSaved runs after a collect or a flush has
 * returned to the main screen. It checks the toilet value in energyList[3], both on the gauge and
 * in a reloaded save. The waits follow the lengths of the game's animations and timers, so the
 * checks depend on those durations.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The toilet: the lid, the toy's touches, the drop, collecting a toy and flushing.
public class ToiletTests
{
    const string Touch = "nfcstatus5522000301000000000000000000000000000000";
    const string Leave = "nfcstatus5522000300000000000000000000000000000000";
    const string Done = "nfcstatus5501000000000000000000000000000000000000";
    const string GoPiPi = "SendBleCommand 5501011900000000000000000000000000000000";
    const string AssGas = "SendBleCommand 5501013A00000000000000000000000000000000";

    // From the main screen (the toilet's guide seen) into the toilet.
    static void Enter()
    {
        GameData.curPlayer.isWatchingTutoriaArr[3] = 1;
        Play.Do("tap BtnPan/BtnToilet", "wait 1");
    }

    // Only item id drops; the pet always likes it.
    static void OnlyDrops(int id)
    {
        // The keys are copied to a list first, so the loop does not enumerate the dictionary it
        // writes to.
        foreach (int k in ConfigData.instance.collectionsConfig.Keys.ToList())
        {
            ConfigData.CCollection c = ConfigData.instance.collectionsConfig[k];
            c.chance = k == id ? 100 : 0;
            c.normalChance = 0;
            c.likeChance = 100;
            c.vLikeChance = 0;
            // The changed copy is written back; if CCollection is a struct, edits made to c alone
            // would not reach the table.
            ConfigData.instance.collectionsConfig[k] = c;
        }
    }

    // In the toilet: the lid opened, five touches, and the toy's answer drops id into the bowl.
    static GameObject Drop(int id)
    {
        Play.Do("tap lid", "wait 2");
        // Five touch-and-release pairs reach the count that asks the toy, and Done is the toy's
        // answer that makes the item fall.
        for (int i = 0; i < 5; i++)
        {
            SaveTests.Toy(Touch);
            SaveTests.Toy(Leave);
        }
        SaveTests.Toy(Done);
        Play.Do("wait 2.5");
        // Instantiated objects carry a (Clone) suffix, so item 33 is looked up as
        // water/flow/33(Clone).
        return Play.Find("water/flow/" + id + "(Clone)");
    }

    // The main screen shows the toilet gain on its gauge, and the gain is saved; returns the gain.
    static int GainShownAndSaved()
    {
        Assert.True(Play.Shown("WindowID_Main"));
        int gain = GameData.curPlayer.mPet.energyList[3];
        Assert.True(gain > 0);
        // Ten seconds gives the gauge time to reach its value.
        Play.Do("wait 10");
        // The slider runs from 0.085 at no gain to 0.85 at the full total and is compared to one
        // decimal place: a gain of half the total expects 0.085 + 0.3825 = 0.4675.
        Assert.Equal(0.085f + 0.765f * gain / GameData.GetChangeTotalValue(UIMain.FunType.Fun_Toilet),
            Play.Find("BtnToilet/energyPro").GetComponent<UISlider>().value, 1);
        // Reloading the save and finding the same value shows the gain was written, not just held
        // in memory.
        GameData.Load();
        Assert.Equal(gain, GameData.curPlayer.mPet.energyList[3]);
        return gain;
    }

    static int Count(string call)
    {
        return AndroidJavaObject.Calls.Count(c => c == call);
    }

    [Fact]
    public void TheLidOpensTheCameraMovesInAndTheToyIsCalledEveryTwoSeconds()
    {
        SaveTests.NewPet();
        Enter();
        Assert.Equal("ToiletScene", SceneManager.GetActiveScene().name);
        Assert.True(Play.Shown("WindowID_Navigation"));
        Assert.False(Play.Shown("WindowID_Main"));
        Transform cam = Play.Find("ToiletCamera").transform;
        // 3.61 is the camera's height outside the bowl; opening the lid brings it down to about
        // 1.97.
        Assert.Equal(3.61f, cam.position.y, 2);
        AndroidJavaObject.Calls.Clear();
        Play.Do("tap lid", "wait 2");
        Assert.True(Play.Find("gaizi/lid").transform.position.y > 1f); // stands up
        Assert.Equal(1.97f, cam.position.y, 1);
        Assert.Equal(0, Count(GoPiPi));
        // No GoPiPi has gone out by 2 seconds after the tap and two have by 6.2 seconds, which
        // fits a two-second period.
        Play.Do("wait 4.2");
        Assert.Equal(2, Count(GoPiPi));
        Assert.Equal(0, Count(AssGas));
    }

    [Fact]
    public void FiveTouchesOrAFiveSecondPressAskTheToyWhoseAnswerDropsAnItem()
    {
        SaveTests.NewPet();
        OnlyDrops(33);
        Enter();
        Play.Do("tap lid", "wait 2");
        AndroidJavaObject.Calls.Clear();
        // Four pairs are one short; the fifth Touch alone sends AssGas once, before any Leave.
        for (int i = 0; i < 4; i++)
        {
            SaveTests.Toy(Touch);
            SaveTests.Toy(Leave);
        }
        Assert.Equal(0, Count(AssGas));
        SaveTests.Toy(Touch);
        Assert.Equal(1, Count(AssGas));
        SaveTests.Toy(Done);
        Play.Do("wait 2.5");
        GameObject poop = Play.Find("water/flow/33(Clone)");
        // Item 33 falls as poop, and its collider carries the Shit tag.
        Assert.Equal("Shit", poop.GetComponentInChildren<BoxCollider>().tag);
        Assert.Equal(3.61f, Play.Find("ToiletCamera").transform.position.y, 1); // back out

        // Again, holding the toy: after 5 s it asks, and a toy drops, outlined.
        Play.Do("tap navigate/btnBack", "wait 2");
        OnlyDrops(30);
        Enter();
        Play.Do("tap lid", "wait 2");
        AndroidJavaObject.Calls.Clear();
        // A Touch with no Leave counts as holding; the request goes out between 4 and 5.5 seconds
        // in.
        SaveTests.Toy(Touch);
        Play.Do("wait 4");
        Assert.Equal(0, Count(AssGas));
        Play.Do("wait 1.5");
        Assert.Equal(1, Count(AssGas));
        SaveTests.Toy(Done);
        Play.Do("wait 2.5");
        MeshRenderer toy = Play.Find("water/flow/30(Clone)").GetComponentInChildren<MeshRenderer>();
        // A clear outline colour would mean no outline, so any other colour shows toy 30 is
        // outlined.
        Assert.NotEqual(Color.clear, toy.sharedMaterial.GetColor("_OutlineColor"));
    }

    [Fact]
    public void ANewToyIsKeptAndTheToiletGainShownAnOwnedOneGivesItsCoins()
    {
        SaveTests.NewPet();
        OnlyDrops(30);
        Enter();
        GameObject toy = Drop(30);
        // The calls are cleared after the drop, so only the calls from the collect are checked.
        AndroidJavaObject.Calls.Clear();
        Play.Do("tap model", "wait 1");
        Assert.Contains(30, GameData.curPlayer.bagCollections);
        Vector3 s = Play.Find("ToiletCamera").GetComponent<Camera>().WorldToScreenPoint(toy.transform.position);
        // The collected toy is brought to the screen centre, (960, 540) for a 1920×1080 view,
        // compared to whole pixels.
        Assert.Equal(960f, s.x, 0);
        Assert.Equal(540f, s.y, 0);
        Play.Do("wait 2");
        Assert.Contains("SendBleCommand 5501013C00000000000000000000000000000000", AndroidJavaObject.Calls);
        int gain = GainShownAndSaved();
        Assert.Contains(30, GameData.curPlayer.bagCollections);

        // The same toy again: its coins, and the message's OK goes on to the main screen.
        OnlyDrops(30);
        Enter();
        Drop(30);
        Play.Do("tap model", "wait 1");
        // A duplicate is not added to the bag again; 1010 includes the 10 coins it turns into, and
        // the message box holds back the main screen until its OK is tapped.
        Assert.Equal(1010, GameData.curPlayer.coin);
        Assert.Contains("已有相同的玩具，自动转化为10金币", Play.Screen());
        Assert.False(Play.Shown("WindowID_Main"));
        Play.Do("tap UIMessageBox/btnOk", "wait 2");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.DoesNotContain("UIMessageBox", Play.Screen());
        // The second gain is checked on the need and egg energy together, with egg energy weighted
        // by the toilet total.
        Assert.True(GameData.curPlayer.mPet.eggEnergy * GameData.GetChangeTotalValue(UIMain.FunType.Fun_Toilet)
            + GameData.curPlayer.mPet.energyList[3] > gain);
        GameData.Load();
        Assert.Equal(1010, GameData.curPlayer.coin);
        Assert.Single(GameData.curPlayer.bagCollections);
    }

    [Fact]
    public void TheFlushTakesThePoopAndShowsTheGainWithNothingInTheBowlOnlyTheButtonMoves()
    {
        SaveTests.NewPet();
        OnlyDrops(33);
        Enter();
        Transform button = Play.Find("shuixiang/anniu").transform;
        Transform water = Play.Find("cesuo/water").transform;
        // With an empty bowl, the flush only logs its message and presses the button: z is 1.681
        // at 0.5 seconds and back at 1.731 by 1.1 seconds, while the water stays at 0.2.
        Assert.Contains("马桶内没有物体!!!", Play.Do("tap anniu", "wait 0.5"));
        Assert.Equal(1.681f, button.localPosition.z, 2);
        Play.Do("wait 0.6");
        Assert.Equal(1.731f, button.localPosition.z, 2);
        Assert.Equal(0.2f, water.position.y, 2);

        GameObject poop = Drop(33);
        // With poop in the bowl, the water rises to about 0.35 by 2.1 seconds, drains to about 0
        // by 3.3 seconds, and the poop is hidden by 3.8 seconds.
        Play.Do("tap anniu", "wait 2.1");
        Assert.Equal(0.35f, water.position.y, 1); // risen
        Play.Do("wait 1.2");
        Assert.Equal(0f, water.position.y, 1); // drained
        Play.Do("wait 0.5");
        Assert.False(poop.activeSelf);
        Play.Do("wait 3");
        int gain = GainShownAndSaved();
        Play.Do("wait 7200"); // the toilet need falls again two hours on
        Assert.True(GameData.curPlayer.mPet.energyList[3] < gain);
    }

    [Fact]
    public void BackReturnsToTheMainScreenAndTheToiletNeedFallsAgain()
    {
        SaveTests.NewPet();
        int total = GameData.GetChangeTotalValue(UIMain.FunType.Fun_Toilet);
        Enter();
        // The need is set just under full, so the later drop can be computed exactly.
        GameData.curPlayer.mPet.energyList[3] = total - 1;
        Play.Do("tap navigate/btnBack", "wait 2");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Play.Do("wait 7205");
        // The 7205-second wait passes one two-hour mark, giving one drop of ten percent cut to an
        // integer: a total of 100 gives 100 - 1 - 10 = 89.
        Assert.Equal(total - 1 - (int)(total * 0.1), GameData.curPlayer.mPet.energyList[3]);
    }
}
