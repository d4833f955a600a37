using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The cure: the health scan, the sickness, and its cures (creatures caught and injected, food, toilet).
public class CureTests
{
    const string DizuoReady = "nfcstatus5537000000000000000000000000000000000000";

    static string Text(string path)
    {
        return Play.Find(path).GetComponent<UILabel>().text;
    }

    static bool Sent(string hex)
    {
        return AndroidJavaObject.Calls.Contains("SendBleCommand " + hex.PadRight(40, '0'));
    }

    // The cure gauge with the eggs' worth it filled.
    static int CureEnergy()
    {
        return GameData.curPlayer.mPet.energyList[2] + GameData.curPlayer.mPet.eggEnergy * GameData.GetChangeTotalValue(UIMain.FunType.Fun_Cure);
    }

    // The gain of the cure mood last sent to the toy: Normal, Vhappy or Happy (the cure's ratio × level, a level less or more).
    static int MoodGain()
    {
        string mood = AndroidJavaObject.Calls.Last(c => Regex.IsMatch(c, "^SendBleCommand 5501011[123]0+$")).Substring(21, 2);
        ConfigData.EnergyItem e = ConfigData.instance.GetEnergyItemByLevel(GameData.curPlayer.mPet.GetLvByType(GameData.curPlayer.mPet.charType));
        return e.cureBaseRatio * e.level + (mood == "11" ? -e.level : mood == "12" ? e.level : 0);
    }

    // A new pet (the cure's guide seen) saved with the given sickness; the cure button, the pet on its base: the scan.
    static void Scan(int sickID)
    {
        SaveTests.NewPet();
        GameData.curPlayer.isWatchingTutoriaArr[2] = 1;
        GameData.curPlayer.mPet.sickID = sickID;
        GameData.Save(false);
        Play.Do("tap BtnCure");
        SaveTests.Toy(DizuoReady);
    }

    [Fact]
    public void ScanAnimatesUntilTheTargetIsFoundAndAHealthyPetGoesBackToMainAsDoBothBacks()
    {
        Scan(0);
        ConfigData.instance.sicknessConfig.Clear(); // the roll can only find the pet healthy
        Play.Do("wait 1");
        Assert.True(Play.Shown("WindowID_Cure_Scan"));
        Assert.True(ARManager.instance.arcam.enabled);
        Assert.True(Play.Find("Container/ScanAnimation").GetComponent<UISpriteAnimation>().isPlaying);
        Assert.Matches(@"^\d+%$", Text("CheckObj/Num/3"));
        Play.Do("ar found", "wait 1");
        Assert.True(Play.Find("UICure_Scan/PetHealthy").activeSelf);
        Play.Do("wait 1.5");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.Equal(0, GameData.curPlayer.mPet.sickID);

        Play.Do("tap BtnCure");
        SaveTests.Toy(DizuoReady);
        Play.Do("tap UICure_Scan/BtnBack", "wait 1");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.False(ARManager.instance.arcam.enabled);
        Play.Do("tap BtnCure");
        SaveTests.Toy(DizuoReady);
        Play.Do("tap navigate/btnBack", "wait 1");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.False(Play.Shown("WindowID_Cure_Scan"));
    }

    [Fact]
    public void ASickPetSendsTheSickEventAndItsSicknessEntersItsCureOnceOrGoesBackOrScansAgainWhenTheTargetIsLost()
    {
        Scan(1);
        Play.Do("wait 5.5");
        Assert.True(Sent("55010136"));
        Assert.True(Play.Shown("WindowID_Cure_SicknessInf"));
        Assert.Equal("感冒", Text("nameBg/name"));
        Assert.Equal("治疗需要捕捉对应颜色的小精灵", Text("huangdi/desc"));
        Play.Do("ar lost", "wait 0.5");
        Assert.True(Play.Shown("WindowID_Scan"));
        Play.Do("ar found", "wait 1");
        Assert.True(Play.Shown("WindowID_Cure_SicknessInf"));
        Assert.Equal("感冒", Text("nameBg/name"));
        Play.Do("tap UICure_SicknessInf/BtnBack", "wait 1");
        Assert.True(Play.Shown("WindowID_Main"));

        Play.Do("tap BtnCure");
        SaveTests.Toy(DizuoReady);
        string printed = Play.Do("wait 5.5", "tap UICure_SicknessInf/collider", "wait 6");
        Assert.Single(Regex.Matches(printed, "functions_enter_cnt"));
        Assert.True(Play.Shown("WindowID_Cure_Collect"));
        Assert.Equal("0/5", Text("Task/count"));
    }

    [Fact]
    public void CaughtCreaturesAreInjectedOneATapAndTheLastCuresThePetForGoodWithTheGainOfTheMoodSent()
    {
        for (int round = 0; round < 3; round++) // the mood is rolled: a few cures
        {
            Scan(1);
            Play.Do("wait 5.5", "wait 5.5", "wait 4");
            // The phone turned so that the pet stands in the middle of the view, before the creatures: the aim passes it.
            Transform pet = ARManager.instance.target.transform;
            Vector3 petAt = pet.localPosition;
            pet.position = new Vector3(0, 0, 15);
            Play.Do("press ARCamera/Camera/Gun", "wait 3.5");
            Assert.Equal("1/5", Text("Task/count"));
            pet.localPosition = petAt;
            for (int i = 0; i < 30 && !Play.Shown("WindowID_Cure_Inject"); i++)
            {
                Play.Do("wait 1"); // about 3 s a creature
            }
            Assert.True(Play.Shown("WindowID_Cure_Inject"));
            AndroidJavaObject.Calls.Clear();
            Play.Do("release", "wait 2"); // letting go of the gun is a tap too: one shot
            Assert.Single(AndroidJavaObject.Calls, c => c == "SendBleCommand 55010148".PadRight(55, '0'));
            Assert.Equal(0.2f, Play.Find("UICure_Inject/LifeBar").GetComponent<UIProgressBar>().value, 3);
            Play.Do("ar lost", "wait 0.5");
            Assert.True(Play.Shown("WindowID_Scan"));
            Play.Do("ar found", "wait 1");
            Assert.True(Play.Shown("WindowID_Cure_Inject"));
            Assert.Equal(0.2f, Play.Find("UICure_Inject/LifeBar").GetComponent<UIProgressBar>().value, 3);
            for (int i = 0; i < 4; i++)
            {
                Play.Do("tap ARCamera/Camera/Gun", "wait 2");
            }
            Assert.Equal(0, GameData.curPlayer.mPet.sickID);
            Assert.Contains(AndroidJavaObject.Calls, c => Regex.IsMatch(c, "^SendBleCommand 5501011[123]0+$"));
            for (int i = 0; i < 16 && !UIManager.GetInstance().energyStar.activeInHierarchy; i++)
            {
                Play.Do("wait 0.5"); // the cure effect, the fade, the main screen: the star brings the gain
            }
            Assert.True(Play.Shown("WindowID_Main"));
            Assert.True(UIManager.GetInstance().energyStar.activeInHierarchy);
            int gain = CureEnergy();
            Assert.Equal(MoodGain(), gain); // the mood sent, the gain saved and the gain shown are one roll
            Play.Do("wait 5");
            Assert.Equal(0.085f + 0.765f * GameData.curPlayer.mPet.energyList[2] / GameData.GetChangeTotalValue(UIMain.FunType.Fun_Cure),
                Play.Find("BtnCure/energyPro").GetComponent<UISlider>().value, 2);

            SaveTests.LoadPet();
            Assert.Equal(0, GameData.curPlayer.mPet.sickID);
            Assert.Equal(gain, CureEnergy());
        }
    }

    [Fact]
    public void ThePoopFlushedInTheToiletCuresThePetForGoodAndTheCureNeedFallsAgain()
    {
        Scan(3);
        Play.Do("wait 5.5", "wait 5.5");
        Assert.Equal("ToiletScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(Play.Shown("WindowID_Cure_Bath"));
        Play.Do("tap lid", "wait 2");
        for (int i = 0; i < 5; i++)
        {
            SaveTests.Toy("nfcstatus5522000301000000000000000000000000000000"); // the toy's belly pressed
            SaveTests.Toy("nfcstatus5522000300000000000000000000000000000000");
        }
        SaveTests.Toy("nfcstatus5501000000000000000000000000000000000000");
        Play.Do("wait 2.5");
        Assert.NotNull(Play.Find("water/flow/33(Clone)"));
        AndroidJavaObject.Calls.Clear();
        Play.Do("tap anniu", "wait 7");
        Assert.Equal(0, GameData.curPlayer.mPet.sickID);
        Assert.Contains(AndroidJavaObject.Calls, c => Regex.IsMatch(c, "^SendBleCommand 5501011[123]0+$")); // the pet's mood, rolled
        Play.Do("wait 3");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.True(CureEnergy() > 0);
        Assert.Equal(MoodGain(), CureEnergy()); // the mood sent and the gain saved are one roll
        int total = GameData.GetChangeTotalValue(UIMain.FunType.Fun_Cure);
        GameData.curPlayer.mPet.energyList[2] = total - 1;
        Play.Do("wait 7205");
        Assert.Equal(total - 1 - (int)(total * 0.1), GameData.curPlayer.mPet.energyList[2]);

        SaveTests.LoadPet();
        Assert.Equal(0, GameData.curPlayer.mPet.sickID);
    }

    // The food picked is thrown in AR, lands on the pet, and the toy says it is eaten; then until done (at most 4 s).
    static void Feed(int id, System.Func<bool> done)
    {
        Play.Do("tap Grid/" + id, "wait 1");
        Assert.True(Play.Shown("WindowID_Drop"));
        Play.Do("touch " + id + "(Clone)/fuzhu", "move 0 600 0.1", "lift", "wait 7");
        SaveTests.Toy("nfcstatus5501010000000000000000000000000000000000");
        for (int i = 0; i < 16 && !done(); i++)
        {
            Play.Do("wait 0.25"); // a bite each 2 s
        }
    }

    [Fact]
    public void BackFromTheFoodsShowsWhatItSavedAWrongFoodFailsAndTheFoodsComeAgainTheRightOneCuresThePetForGood()
    {
        Scan(2);
        Play.Do("wait 5.5", "wait 5.5");
        Assert.True(Play.Shown("WindowID_Cure_Food"));
        UICure_Food window = Play.Find("UICure_Food").GetComponent<UICure_Food>();
        int[] wrongMoods = window.wrongProbArray;
        window.wrongProbArray = new[] { 0, 0, 1, 0, 0 }; // a mood that brings energy, whenever one is rolled
        string printed = Play.Do("tap UICure_Food/btnBack/btn", "wait 2");
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.Equal(0, CureEnergy());
        Assert.Contains("energyVal is 0", printed); // the main screen is handed what was saved: nothing
        window.wrongProbArray = wrongMoods;
        Play.Do("tap BtnCure");
        SaveTests.Toy(DizuoReady);
        Play.Do("wait 5.5", "wait 5.5");
        Assert.True(Play.Shown("WindowID_Cure_Food"));
        Assert.Equal("肚子疼", Text("nameBg/name"));
        string[] foods = ConfigData.instance.cureFoodConfig.Select(c => c.id.ToString()).ToArray();
        Transform grid = Play.Find("ScrollView/Grid").transform;
        Assert.Equal(foods.OrderBy(k => k), Enumerable.Range(0, grid.childCount).Select(k => grid.GetChild(k).name).OrderBy(k => k));
        string need = Text("TitleBg/Title");
        int right = ConfigData.instance.cureFoodConfig.Select(c => c.id).First(k => need == "治疗需要1个" + ConfigData.instance.itemsConfig[k].name);

        window = Play.Find("UICure_Food").GetComponent<UICure_Food>();
        window.wrongProbArray = new[] { 0, 0, 1, 0, 0 };
        Feed(ConfigData.instance.cureFoodConfig.Select(c => c.id).First(k => k != right), () => Play.Find("UICure_Food/CureFail") != null);
        Assert.NotNull(Play.Find("UICure_Food/CureFail"));
        Assert.Equal(2, GameData.curPlayer.mPet.sickID);
        Play.Do("wait 1.5");
        window.wrongProbArray = wrongMoods;
        int wrongGain = CureEnergy();
        Assert.True(wrongGain > 0);
        Assert.True(Play.Shown("WindowID_Cure_Food"));
        Assert.Equal(need, Text("TitleBg/Title"));
        Assert.Equal(foods.Length, Play.Find("ScrollView/Grid").transform.childCount);

        Feed(right, () => GameData.curPlayer.mPet.sickID == 0);
        Assert.Equal(0, GameData.curPlayer.mPet.sickID);
        Play.Do("wait 4");
        Assert.True(Play.Shown("WindowID_Main"));
        int gain = CureEnergy();
        Assert.Equal(wrongGain + MoodGain(), gain); // the wrong food's gain is saved once
        SaveTests.LoadPet();
        Assert.Equal(0, GameData.curPlayer.mPet.sickID);
        Assert.Equal(gain, CureEnergy());
    }
}
