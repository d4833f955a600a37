/*
 * Covers the save screen and the toy connection that gates each pet, and supplies helpers the
 * other test classes use. Toy feeds a native status reply through InternalMsgManager, Connect
 * plays a whole connection, NewPet creates slot 1 and ends on the main screen, and LoadPet
 * restarts on the same data folder and reloads that pet. Tests check window tags in the screen
 * text, the connect tip label, files in Play.DataDir and the commands recorded in
 * AndroidJavaObject.Calls. LoadPet calls Play.Start with keepData, so it relies on a NewPet
 * earlier in the same test.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// The toy uid every pet here is created and loaded with; the main-screen tests also expect it
    /// in the sign-in line.
    /// </summary>
    internal const string Uid = "A1B2C3D4";

    /// <summary>
    /// Delivers a reply as if the native side reported it, then runs half a second of frames so the
    /// game reacts. It returns what was printed meanwhile.
    /// </summary>
    internal static string Toy(string reply)
    {
        return Play.Do("native InternalMsgManager GetBleStatus " + reply, "wait 0.5");
    }

    /// <summary>
    /// The connect window's tip label, which changes with each connection state.
    /// </summary>
    static string Tip()
    {
        return Play.Find("UIBleConnect/TipLabel").GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Starts with a new data folder and taps start, leaving the save list on screen after two
    /// seconds.
    /// </summary>
    static void ToSaves()
    {
        Play.Start();
        Play.Do("tap UIStart/btnStart", "wait 2");
    }

    // The toy connects and answers its uid (type 04) and character (type 02).
    internal static string Connect(string uid)
    {
        // Runs connection on, a two-second wait, the uid reply and then the character reply. With
        // a uid other than the saved pet's, loading stops at a mismatch tip.
        return Toy("true") + Play.Do("wait 2") + Toy("nfcstatus550400" + uid + "02000000000000000000000000")
            + Toy("nfcstatus5502000002010203040506000000000000000000");
    }

    // Restarts the app and loads the pet of slot 1 with its toy, as a player does.
    internal static void LoadPet()
    {
        // keepData keeps the save folder, so this acts as a restart; tapping slot 1's name row
        // loads that pet.
        Play.Start(keepData: true);
        Play.Do("tap UIStart/btnStart", "wait 2", "tap Grid/1/Name", "wait 1.5");
        Connect(Uid);
        Play.Do("wait 2");
    }

    // A new pet in slot 1: head 3, name "AT", its voice recorded; ends on the main screen.
    internal static void NewPet()
    {
        ToSaves();
        Play.Do("tap Grid/1/btnCreate", "wait 1", "tap content/btnRight", "wait 1", "tap Grid/3", "wait 2.5");
        Connect(Uid);
        // The name is typed and completed, then the toy's reply confirms it; the five-second wait
        // lets the flow reach the main screen.
        Play.Do("tap row1/1", "tap row3/2", "tap btnComplete", "wait 1");
        Toy("nfcstatus5525000101000000000000000000000000000000");
        Play.Do("wait 5");
    }

    [Fact]
    public void FirstStartMakesTheDefaultSaveAndOffersEmptyRowsAndBackGoesToTheTitle()
    {
        ToSaves();
        // A first start writes data and t1s0 before any pet exists; slot 1's file appears as t1s1
        // once a pet is created there.
        Assert.True(File.Exists(Path.Combine(Play.DataDir, "data")));
        Assert.True(File.Exists(Path.Combine(Play.DataDir, "t1s0")));
        Assert.True(Play.Find("Grid/1/btnCreate").activeInHierarchy);
        Play.Do("tap UISave/BtnSound");
        // The sound button switches its own sprite to sound_off.
        Assert.Equal("sound_off", Play.Find("UISave/BtnSound").GetComponent<UISprite>().spriteName);
        Play.Do("tap navigate/btnBack", "wait 1");
        Assert.Contains("[window WindowID_Start]", Play.Screen());
        Assert.DoesNotContain("UISave", Play.Screen());
    }

    [Fact]
    public void NewPetIsNamedByTheToyAndSavedThenTheMainScreenOpens()
    {
        ToSaves();
        Play.Do("tap Grid/1/btnCreate", "wait 1", "tap content/btnRight", "wait 1", "tap Grid/3", "wait 2.5");
        Assert.Contains("[window WindowID_BleConnect]", Play.Screen());
        // Each status changes the tip. After the power tip, 12.5 s with no toy gives the not-found
        // tip.
        Toy("blestatus5");
        Assert.Equal("正在连接", Tip());
        Toy("initBleOff");
        Assert.Equal("请打开你设备的蓝牙", Tip());
        Toy("initBleOn");
        Assert.Equal("请打开宠物电源", Tip());
        Play.Do("wait 12.5");
        Assert.Equal("没有发现宠物", Tip());
        // Clearing here leaves only the uid and character queries that Connect triggers.
        AndroidJavaObject.Calls.Clear();
        Connect(Uid);
        Assert.Contains(AndroidJavaObject.Calls, c => c.StartsWith("SendBleCommand 5504"));
        Assert.Contains(AndroidJavaObject.Calls, c => c.StartsWith("SendBleCommand 5502"));
        Assert.Contains("[window WindowID_NamePet]", Play.Screen());
        // The backspace removes the row2 key, so the name ends as AT.
        Play.Do("tap row1/1", "tap row2/3", "tap btnBackspace", "tap row3/2", "tap btnComplete", "wait 1");
        Assert.Contains("[window WindowID_Voice]", Play.Screen());
        Assert.Contains("SendBleCommand 5525010100000000000000000000000000000000", AndroidJavaObject.Calls);
        Toy("nfcstatus5525000101000000000000000000000000000000");
        Assert.Contains("\"取名成功\"", Play.Screen());
        Play.Do("wait 5");
        Assert.Contains("[window WindowID_Main]", Play.Screen());
        Assert.Equal("AT", GameData.curPlayer.mPet.name);
        Assert.Equal(Uid, GameData.curPlayer.mPet.petUid);
        // Creating the pet writes slot 1's file.
        Assert.True(File.Exists(Path.Combine(Play.DataDir, "t1s1")));
    }

    [Fact]
    public void LoadingGoesToTheToyThenToTheMainScreenOnlyWithTheRightToy()
    {
        NewPet();
        Play.Start(keepData: true);
        Play.Do("tap UIStart/btnStart", "wait 2");
        Assert.Equal("AT", Play.Find("Grid/1/Name").GetComponent<UILabel>().text);
        Play.Do("tap Grid/1/Name", "wait 1.5");
        Assert.Contains("[window WindowID_BleConnect]", Play.Screen());
        // A toy with a different uid is refused with a tip, and a lost connection then returns to
        // the saves with no current player.
        Connect("FFFFFFFF");
        Assert.Equal("请连接与存档相对应的宠物", Tip());
        Play.Do("native InternalMsgManager GetBleStatus false", "wait 2");
        Assert.Contains("[window WindowID_Save]", Play.Screen());
        Assert.Null(GameData.curPlayer);

        LoadPet();
        Assert.Contains("[window WindowID_Main]", Play.Screen());
        Assert.Equal("AT", GameData.curPlayer.mPet.name);
    }

    [Fact]
    public void BrokenSaveFileIsReportedAndTheSavesStay()
    {
        NewPet();
        // Overwrites slot 1's file so loading fails; the error text is printed and the save list
        // stays without a waiting overlay.
        File.WriteAllText(Path.Combine(Play.DataDir, "t1s1"), "not a save");
        Play.Start(keepData: true);
        string printed = Play.Do("tap UIStart/btnStart", "wait 2", "tap Grid/1/Name", "wait 1.5");
        Assert.Contains("存档文件损坏", printed);
        Assert.Contains("[window WindowID_Save]", Play.Screen());
        Assert.DoesNotContain("UIWaiting", Play.Screen());
    }

    [Fact]
    public void HiddenEntranceHeldFifteenSecondsLoadsTheDefaultSave()
    {
        ToSaves();
        // Holding for 16 s goes past the fifteen seconds the entrance needs.
        Play.Do("press UISave/testEntrance", "wait 16", "release UISave/testEntrance", "wait 2");
        Assert.Contains("[window WindowID_Main]", Play.Screen());
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheBarHidesTheTitleOfAWindowWithoutOneAndShowsTheNextWindowsTitle()
    {
        NewPet();
        Play.Do("tap BtnPan/Menu/BtnBrood", "wait 1");
        // The hatching window has no title, so the bar hides its own.
        Assert.False(Play.Active("navigate/title"));
        Play.Do("native InternalMsgManager GetBleStatus false", "wait 2"); // the toy drops off, back to the saves
        Assert.True(Play.Shown("WindowID_Save"));
        Assert.True(Play.Active("navigate/title"));
        // The next window's title reappears on the bar.
        Assert.Equal("存档", Play.Find("navigate/title").GetComponent<UILabel>().text);
    }

    [Fact]
    public void DeletingAsksTwiceAndRemovesTheRowAndItsFile()
    {
        NewPet();
        Play.Start(keepData: true);
        Play.Do("tap UIStart/btnStart", "wait 2", "tap UISave/btnDeleteData");
        Assert.True(Play.Find("Grid/1/btnDelete").activeInHierarchy);
        // At the first question the left button cancels, so the file stays.
        Play.Do("tap Grid/1/btnDelete", "wait 0.5", "tap content/btnLeft", "wait 0.5");
        Assert.True(File.Exists(Path.Combine(Play.DataDir, "t1s1")));
        // Right then left confirms both questions, which removes the file and turns the row back
        // into a create button.
        Play.Do("tap Grid/1/btnDelete", "wait 0.5", "tap content/btnRight", "wait 0.5", "tap content/btnLeft", "wait 1");
        Assert.Contains("\"存档已删除\"", Play.Screen());
        Assert.False(File.Exists(Path.Combine(Play.DataDir, "t1s1")));
        Assert.True(Play.Find("Grid/1/btnCreate").activeInHierarchy);
    }

    [Fact]
    public void ToyRepliesChangeLevelsAndATimedOutOrBusyActionIsResentFourTimesThenMainReturns()
    {
        NewPet();
        // Level and character replies update the pet and the LV label straight away.
        Toy("nfcstatus5505000003040000000000000000000000000000");
        Assert.Equal(3, GameData.curPlayer.mPet.charType);
        Assert.Equal(4, GameData.curPlayer.mPet.GetLvByType(3));
        Toy("nfcstatus5506000500000000000000000000000000000000");
        Assert.Equal(5, GameData.curPlayer.mPet.GetLvByType(3));
        Assert.Contains("LV:5", Play.Screen());
        Assert.Contains("Body Touch", Toy("nfcstatus5522000301000000000000000000000000000000"));

        PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_Feed);
        AndroidJavaObject.Calls.Clear();
        // After a feed event, this reply and six seconds give exactly four resends, a timeout
        // message and the main window.
        string printed = Toy("nfcstatus5501000100000000000000000000000000000000") + Play.Do("wait 6");
        Assert.Equal(4, AndroidJavaObject.Calls.FindAll(c => c.StartsWith("SendBleCommand 55010135")).Count);
        Assert.Contains("执行动作超时", printed);
        Assert.Contains("[window WindowID_Main]", Play.Screen());

        // A busy reply after a resend loop that a success ended resends four times again.
        PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_Feed);
        Toy("nfcstatus5501000100000000000000000000000000000000");
        Play.Do("wait 1");
        Toy("nfcstatus5501000000000000000000000000000000000000");
        PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_Feed);
        AndroidJavaObject.Calls.Clear();
        // The resend count starts over after the earlier success, so there are four resends again.
        printed = Toy("nfcstatus5501000200000000000000000000000000000000") + Play.Do("wait 6");
        Assert.Equal(4, AndroidJavaObject.Calls.FindAll(c => c.StartsWith("SendBleCommand 55010135")).Count);
        Assert.Contains("执行动作超时", printed);

        // A lost connection returns to the saves and clears the current player.
        Play.Do("native InternalMsgManager GetBleStatus false", "wait 2");
        Assert.Contains("[window WindowID_Save]", Play.Screen());
        Assert.Null(GameData.curPlayer);
    }
}
