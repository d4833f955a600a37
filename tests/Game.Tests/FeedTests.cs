using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Feeding: the food ring of FeedScene, buying, the AR scan and the throw. The new pet (outgoing, LV 3) gets the free
// foods of a category when it is shown; each category has three foods, one of them bought or locked.
public class FeedTests
{
    const string DizuoReady = "nfcstatus5537000000000000000000000000000000000000";
    const string FeedEvent = "SendBleCommand 5501013500000000000000000000000000000000";

    // From the main screen, its guide already seen, into the food window; the ring has come in.
    static void Open()
    {
        SaveTests.NewPet();
        GameData.curPlayer.isWatchingTutoriaArr[1] = 1;
        Play.Do("tap BtnPan/BtnFeed");
        SaveTests.Toy(DizuoReady);
        Play.Do("wait 3");
    }

    // The dishes of the ring now in play, as "id:state" (a locked one is the locked model, id -1).
    static string Ring()
    {
        Transform ring = Play.Find("FoodSelect").transform;
        return string.Join(" ", Enumerable.Range(0, ring.childCount).Select(i => ring.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Food>())
            .Select(f => f.id + ":" + f.config.state).OrderBy(s => s));
    }

    static Food Dish(int id)
    {
        return Play.Find("FoodSelect/" + id + "(Clone)").GetComponent<Food>();
    }

    static bool Dark(Food f)
    {
        return f.GetComponentInChildren<MeshRenderer>().sharedMaterial.color == new Color(0.16f, 0.16f, 0.16f, 1f);
    }

    // Turns the ring: a finger dragged across the middle of the screen.
    static void Spin(float dx)
    {
        Play.Do("touch 960 500", "move " + dx + " 0 2", "lift", "wait 2");
    }

    static GameData.Player Saved()
    {
        using (Stream s = File.OpenRead(Path.Combine(Play.DataDir, "t1s1")))
        {
            return (GameData.Player)new BinaryFormatter().Deserialize(s);
        }
    }

    // Whether the feed need's timer runs (EnergyDecreaseUtility's InvokeRepeating).
    static bool FeedDecays()
    {
        IList invokes = (IList)typeof(Engine).GetField("invokes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return invokes.Cast<object>().Any(e => (string)e.GetType().GetField("method").GetValue(e) == "FeedDecrease");
    }

    // Taps the owned rice and finds the image target: the drop window holds the dish.
    static void ToDrop()
    {
        Play.Do("tap 1(Clone)/fuzhu", "wait 1", "ar found", "wait 1.5");
    }

    // How much the pet likes and hates its staple foods (rice), in percent.
    static void Mood(int like, int hate)
    {
        ConfigData.FeedEmotion e = ConfigData.instance.feedEmojiConfig[GameData.curPlayer.mPet.charType][1];
        e.likeChance = like;
        e.hateChance = hate;
    }

    [Fact]
    public void FirstOpenShowsTheStapleRingGrantsTheFreeFoodsAndOffersTheMovie()
    {
        SaveTests.NewPet();
        Play.Do("tap BtnPan/BtnFeed");
        SaveTests.Toy(DizuoReady);
        for (int k = 1; k < 4; k++)
        {
            Play.Do("press content/Scroll View/Grid/" + k, "release", "wait 2");
        }
        Play.Do("wait 1");
        Assert.True(Play.Shown("WindowID_FoodSelect"));
        Assert.Equal("FeedScene", SceneManager.GetActiveScene().name);
        Assert.True(Play.Find("UIFoodSelect/food_get").activeSelf);
        Assert.True(Play.Find("bar/1/select").activeSelf);
        Assert.Null(Play.Find("bar/2/select"));
        Play.Do("wait 3");
        Assert.False(Play.Find("UIFoodSelect").transform.Find("food_get").gameObject.activeSelf);
        // Rice in the middle, bread (30 coins) to its left; the porridge waits off the right edge.
        Assert.Equal("1:2 3:1", Ring());
        Assert.False(Dark(Dish(1)));
        Assert.NotNull(Dish(1).transform.Find("tagNew(Clone)"));
        Assert.True(Dark(Dish(3)));
        Assert.NotNull(Dish(3).transform.Find("tipUnbuy(Clone)"));
        Assert.Equal(new[] { 1, 2 }, Saved().GetFoodByType(1).ToArray());
        Assert.Equal(new[] { 3 }, Saved().GetUnlockFoodByType(1).ToArray());

        // The movie plays when the window opens while the feeding tutorial is unseen (from the main screen the guide
        // has already marked it seen): here on the way back from the scan. Left early, it points to Help.
        GameData.curPlayer.isWatchingTutoriaArr[1] = 0;
        string printed = Play.Do("tap 1(Clone)/fuzhu", "wait 1", "tap navigate/btnBack", "wait 0.5");
        Assert.True(Play.Shown("WindowID_FoodSelect"));
        Assert.Contains("[movie] Tutorials/2.mp4", printed);
        Assert.Contains("已经跳过引导动画", Play.Screen());
        Play.Do("tap UIMessageBox/btnOk", "wait 0.5");
        Assert.DoesNotContain("UIMessageBox", Play.Screen());
        Assert.Equal(0, GameData.curPlayer.isWatchingTutoriaArr[1]);
        Play.Do("tap navigate/btnBack", "wait 2");
        Assert.True(Play.Shown("WindowID_Main"));
    }

    [Fact]
    public void EachCategoryTabRebuildsTheRingForItsFoodsAndIsTheOnlyOneSelected()
    {
        Open();
        // Drinks: milk and ginger soup free (the ginger soup needs the baby level 2), juice 30 coins.
        Play.Do("tap bar/3", "wait 5");
        Assert.Equal("7:2 9:1", Ring());
        // Desserts: the cake needs the baby level 3 and shows as the locked model.
        Play.Do("tap bar/4", "wait 5");
        Assert.Equal("-1:0 11:2", Ring());
        Assert.NotNull(Play.Find("FoodSelect/FoodLocked(Clone)"));
        for (int n = 1; n <= 5; n++)
        {
            Assert.Equal(n == 4, Play.Find("UIFoodSelect").transform.Find("foodSelectBar/bar/" + n + "/select").gameObject.activeSelf);
        }
        Assert.Equal(new[] { 11 }, Saved().GetFoodByType(4).ToArray());
        Assert.Equal(new[] { 12 }, Saved().GetUnlockFoodByType(4).ToArray());
    }

    [Fact]
    public void DraggingTurnsTheRingAndItsLoopBringsInTheNextDish()
    {
        Open();
        Spin(600);
        Assert.Equal(0.2f, Dish(1).transform.position.x, 1);
        Assert.Equal("1:2 3:1", Ring());
        Spin(1500);
        Assert.Equal("1:2 2:2 3:1", Ring());
        Assert.True(Dish(2).transform.position.x < Dish(3).transform.position.x);
    }

    [Fact]
    public void BuyingTakesTheCoinsOnlyWhenThereAreEnough()
    {
        Open();
        Spin(2100);
        Play.Do("tap 3(Clone)/fuzhu", "wait 1");
        Assert.Equal("30", Play.Find("BuyBox/content/Label/value").GetComponent<UILabel>().text);
        Assert.Equal("是否花费30金购买面包", Play.Find("BuyBox/content/Label/name").GetComponent<UILabel>().text);
        Play.Do("tap BuyBox/content/btnClose", "wait 1");
        Assert.Null(Play.Find("UIFoodSelect/BuyBox"));

        GameData.curPlayer.coin = 20;
        Play.Do("tap 3(Clone)/fuzhu", "wait 1", "tap BuyBox/content/btnBuy", "wait 0.5");
        Assert.NotNull(Play.Find("UIFoodSelect/Tips"));
        Assert.Null(Play.Find("UIFoodSelect/BuyBox"));
        Assert.Equal(20, GameData.curPlayer.coin);
        Assert.True(Dark(Dish(3)));
        Play.Do("wait 2");
        Assert.Null(Play.Find("UIFoodSelect/Tips"));

        GameData.curPlayer.coin = 1000;
        Play.Do("tap 3(Clone)/fuzhu", "wait 1", "tap BuyBox/content/btnCancel", "wait 1");
        Assert.Null(Play.Find("UIFoodSelect/BuyBox"));
        Play.Do("tap 3(Clone)/fuzhu", "wait 1", "tap BuyBox/content/btnBuy", "wait 1");
        Assert.Equal("970", Play.Find("navigate/coin/Label").GetComponent<UILabel>().text);
        Assert.False(Dark(Dish(3)));
        Assert.Null(Dish(3).transform.Find("tipUnbuy(Clone)"));
        Assert.Equal(970, Saved().coin);
        Assert.Contains(3, Saved().GetFoodByType(1));
        Play.Do("tap navigate/btnBack", "wait 2");
        Assert.Equal("970", Play.Find("Top/CoinBg/Coin").GetComponent<UILabel>().text);
    }

    [Fact]
    public void AnOwnedDishIsScannedThrownOntoThePetAndEatenBiteByBiteAndADislikedOneGivesNoEnergy()
    {
        Open();
        Mood(100, 0);
        int before = GameData.curPlayer.mPet.energyList[1];
        Play.Do("tap 1(Clone)/fuzhu", "wait 1");
        Assert.True(Play.Shown("WindowID_Scan"));
        Assert.Equal("ARScan", SoundManager.instance.sound2.clip.name);
        Assert.True(SoundManager.instance.sound2.isPlaying);
        Assert.True(ARManager.instance.arcam.enabled);
        Play.Do("ar found", "wait 1.5");
        Assert.True(Play.Shown("WindowID_Drop"));
        Assert.False(Play.Shown("WindowID_Scan"));
        // A slow drag only moves the dish; a fast upward swipe throws it.
        Play.Do("touch 1(Clone)/fuzhu", "move 0 300 1", "lift", "wait 4");
        Assert.DoesNotContain(FeedEvent, AndroidJavaObject.Calls);
        Play.Do("touch 1(Clone)/fuzhu", "move 0 600 0.1", "lift");
        // It flies straight at the platform, never turning back toward the camera, then bounces in place.
        Transform dish = Play.Find("UIDrop/1(Clone)").transform;
        Vector3 target = ARManager.instance.feedPosition.position;
        float away = float.MaxValue;
        for (int k = 0; k < 60; k++)
        {
            Play.Do("wait 0.1");
            Vector3 d = dish.position - target;
            d.y = 0;
            Assert.True(d.magnitude <= away + 0.001f);
            away = d.magnitude;
        }
        Assert.Contains(FeedEvent, AndroidJavaObject.Calls);
        Assert.Equal(ARManager.instance.feedPosition.position, Play.Find("UIDrop/1(Clone)").transform.position);
        Play.Do("wait 2");
        Assert.False(Play.Find("1(Clone)/fuzhu/3").GetComponent<MeshRenderer>().enabled);
        Assert.True(Play.Find("1(Clone)/fuzhu/1").GetComponent<MeshRenderer>().enabled);
        SaveTests.Toy("nfcstatus5501010000000000000000000000000000000000");
        Play.Do("wait 5");
        Assert.True(UIManager.GetInstance().energyStar.activeInHierarchy);
        Play.Do("wait 5");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.False(UIManager.GetInstance().waterMarkMask.activeSelf); // the AR camera is off
        int gain = GameData.curPlayer.mPet.energyList[1] - before;
        Assert.True(gain > 0);
        Assert.Equal(before + gain, Saved().mPet.energyList[1]);
        Assert.True(Play.Find("BtnFeed/energyPro").GetComponent<UISlider>().value > 0.1f);
        Assert.True(FeedDecays());

        // A pet that dislikes rice gains nothing from it, and the toy shows the dislike or the disgust.
        Mood(0, 100);
        before = GameData.curPlayer.mPet.energyList[1];
        int egg = GameData.curPlayer.mPet.eggEnergy;
        Play.Do("tap BtnPan/BtnFeed");
        SaveTests.Toy(DizuoReady);
        Play.Do("wait 3");
        ToDrop();
        Play.Do("touch 1(Clone)/fuzhu", "move 0 600 0.1", "lift", "wait 7");
        SaveTests.Toy("nfcstatus5501010000000000000000000000000000000000");
        Play.Do("wait 10");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.True(GameData.curPlayer.mPet.energyList[1] <= before);
        Assert.Equal(egg, GameData.curPlayer.mPet.eggEnergy);
        Assert.Contains(AndroidJavaObject.Calls, c => c.StartsWith("SendBleCommand 5501010F") || c.StartsWith("SendBleCommand 55010110"));
    }

    [Fact]
    public void LosingTheTargetScansAgainAndEveryBackGoesToTheMainScreenWithTheFeedNeedFalling()
    {
        Open();
        Assert.False(FeedDecays());
        ToDrop();
        Play.Do("ar lost", "wait 1");
        Assert.True(Play.Shown("WindowID_Scan"));
        Assert.False(Play.Shown("WindowID_Drop"));
        Play.Do("ar found", "wait 1.5");
        Assert.True(Play.Shown("WindowID_Drop"));
        Play.Do("ar lost", "wait 1", "tap navigate/btnBack", "wait 2");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.True(FeedDecays());

        // Back from the drop window, then from the food window itself.
        foreach (bool drop in new[] { true, false })
        {
            Play.Do("tap BtnPan/BtnFeed");
            SaveTests.Toy(DizuoReady);
            Play.Do("wait 3");
            Assert.False(FeedDecays());
            if (drop)
            {
                ToDrop();
            }
            Play.Do("tap navigate/btnBack", "wait 2");
            Assert.True(Play.Shown("WindowID_Main"));
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            Assert.True(FeedDecays());
        }
    }

    [Fact]
    public void ALevelFromTheToyUnlocksWhatItAllowsAndTheBackKeyChangesNoValues()
    {
        Open();
        Play.Do("tap bar/4", "wait 5");
        // Baby level 3 allows the cake (60 coins).
        SaveTests.Toy("nfcstatus5505000001030000000000000000000000000000");
        Play.Do("wait 1");
        Assert.Equal(new[] { 12, 10 }, Saved().GetUnlockFoodByType(4).ToArray());

        int[] levels = Enumerable.Range(1, 5).Select(GameData.curPlayer.mPet.GetLvByType).ToArray();
        Play.Do("key Escape", "wait 1");
        Assert.Equal(1000, GameData.curPlayer.coin);
        Assert.Equal(levels, Enumerable.Range(1, 5).Select(GameData.curPlayer.mPet.GetLvByType));
        Assert.Equal(1000, Saved().coin);
    }
}
