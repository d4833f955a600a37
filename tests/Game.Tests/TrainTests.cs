/*
 * Tests the training flow from the main menu. It covers the list rows with their lock and finished
 * marks, the info page with its two-step confirmation, and the progress window driven by the toy's
 * replies. Row flattens a list row into its text plus grey and done markers, so a single string
 * checks label, lock and finish at once. Success feeds the toy's success reply, which ticks the
 * next progress radio. The result of the progress run is checked after a reload, so it must reach
 * the save.
 */
using UnityEngine;
using Xunit;

// Training: the list, a training's page and its confirmation box, the training run by the toy's replies.
public class TrainTests
{
    // Row i of the list: "<name text>" with " grey" when locked and " done" when ticked.
    static string Row(int i)
    {
        // Rows are read by child order under the grid, so the asserted indexes depend on the
        // list's order.
        Transform row = Play.Find("UITrain/Scroll View/Grid").transform.GetChild(i);
        return row.Find("trainName").GetComponent<UILabel>().text
            + (row.Find("icon").GetComponent<UISprite_shader>().isGray ? " grey" : "")
            + (row.Find("finish").gameObject.activeSelf ? " done" : "");
    }

    // The toy's reply to a training: success number n (type 25, result 02).
    static void Success(int n)
    {
        // n goes in as two hex digits, so Success(2) puts 02 right after 55250002.
        SaveTests.Toy("nfcstatus55250002" + n.ToString("X2") + "000000000000000000000000000000");
    }

    [Fact]
    public void TrainButtonListsTheTrainingsLockedOpenOrFinishedByLevelAndBackReturns()
    {
        SaveTests.NewPet(); // highest level 6
        // Finished ids are not row indexes: here id 4 marks row 1, and in the next test id 2 marks
        // row 0.
        GameData.curPlayer.finishedTrainings.Add(4);
        Play.Do("tap BtnPan/Menu/BtnTrain", "wait 1");
        Assert.True(Play.Shown("WindowID_Train"));
        Assert.Equal("让恰比学会回应“你好”", Row(0));
        Assert.Equal("让恰比为你表演“唱歌”吧 done", Row(1));
        Assert.Equal("让恰比在你的命令下“睡觉”吧", Row(2));
        Assert.Equal("等级7解锁 grey", Row(3));
        Play.Do("tap Grid/3/btn", "wait 1");
        // The button of a locked row opens nothing.
        Assert.False(Play.Shown("WindowID_Train_Info"));
        SaveTests.Toy("nfcstatus5505000002070000000000000000000000000000"); // the toy says: level 7
        // After the level-7 message, row 3 shows its description with no grey.
        Assert.Equal(GameDefine.TrainingDesc[3], Row(3));
        Play.Do("tap UITrain/BtnBack", "wait 1");
        Assert.False(Play.Shown("WindowID_Train"));
        Assert.True(Play.Shown("WindowID_Main"));
    }

    [Fact]
    public void TrainingPageShowsTheMicForSingingAndAFinishedOneAsksTwiceBeforeStarting()
    {
        SaveTests.NewPet();
        GameData.curPlayer.finishedTrainings.Add(2);
        Play.Do("tap BtnPan/Menu/BtnTrain", "wait 1", "tap Grid/1/btn", "wait 1");
        Assert.True(Play.Shown("WindowID_Train_Info"));
        Assert.False(Play.Shown("WindowID_Train"));
        Assert.True(Play.Active("BgContent/MicObj"));
        // The singing page shows the microphone and the level label LV:3.
        Assert.Equal("LV:3", Play.Find("BgContent/LevelBg/Label").GetComponent<UILabel>().text);
        Play.Do("tap UITrain_Info/BtnBack", "wait 1");
        Assert.True(Play.Shown("WindowID_Train"));

        // Hello is finished: start asks, "否" and close shut the box; "是" asks again, where "否" is on the right.
        Play.Do("tap Grid/0/btn", "wait 1");
        // Hello's page has no microphone.
        Assert.False(Play.Active("BgContent/MicObj"));
        Play.Do("tap BtnStart", "wait 1");
        Assert.Equal("训练已完成是否还要继续训练?", Play.Find("ConfirmBox/content/Label").GetComponent<UILabel>().text);
        // In the first box, the left button is 否 and closes the box, as the close button does.
        Play.Do("tap btnLeft", "wait 1");
        Assert.False(Play.Active("ConfirmBox"));
        Play.Do("tap BtnStart", "wait 1", "tap btnClose", "wait 1");
        Assert.False(Play.Active("ConfirmBox"));
        Play.Do("tap BtnStart", "wait 1", "tap btnRight", "wait 1");
        Assert.Equal("开始新训练会清空之前的训练内容，是否继续?", Play.Find("ConfirmBox/content/Label").GetComponent<UILabel>().text);
        // In the second box the buttons swap: 否 is on the right, so right cancels and left starts
        // the training.
        Assert.Equal("否", Play.Find("btnRight/Label").GetComponent<UILabel>().text);
        Play.Do("tap btnRight", "wait 1");
        Assert.False(Play.Active("ConfirmBox"));
        Assert.False(Play.Shown("WindowID_Train_Progress"));
        Play.Do("tap BtnStart", "wait 1", "tap btnRight", "wait 1", "tap btnLeft", "wait 1");
        Assert.True(Play.Shown("WindowID_Train_Progress"));
    }

    [Fact]
    public void ThreeSuccessesFromTheToyFinishTheTrainingAndBackStopsIt()
    {
        SaveTests.NewPet();
        Play.Do("tap BtnPan/Menu/BtnTrain", "wait 1", "tap Grid/0/btn", "wait 1");
        AndroidJavaObject.Calls.Clear();
        Play.Do("tap BtnStart", "wait 1");
        Assert.True(Play.Shown("WindowID_Train_Progress"));
        // Starting sends exactly one command; its last byte, 01, matches row 0, while row 2 below
        // ends in 02.
        Assert.Equal(new[] { "SendBleCommand 5525020301000000000000000000000000000000" }, AndroidJavaObject.Calls);
        Assert.EndsWith("'" + GameDefine.TrainingTypeNames[0] + "'", Play.Find("Di/LabelBg/Label").GetComponent<UILabel>().text);
        Play.Do("tap UITrain_Progress/BtnBack", "wait 1");
        // Back sends the same command with 00 in place of 03.
        Assert.Contains("SendBleCommand 5525020001000000000000000000000000000000", AndroidJavaObject.Calls);
        Assert.False(Play.Shown("WindowID_Train_Progress"));
        Assert.True(Play.Shown("WindowID_Train_Info"));

        Play.Do("tap UITrain_Info/BtnBack", "wait 1", "tap Grid/2/btn", "wait 1", "tap BtnStart", "wait 1");
        Assert.Contains("SendBleCommand 5525020302000000000000000000000000000000", AndroidJavaObject.Calls);
        Success(0);
        // Each success ticks one more radio in order and leaves the next one unticked.
        Assert.True(Play.Active("UITrain_Progress/Content/radio1/gou"));
        Assert.False(Play.Active("UITrain_Progress/Content/radio2/gou"));
        Success(1);
        Assert.True(Play.Active("UITrain_Progress/Content/radio2/gou"));
        Assert.False(Play.Active("UITrain_Progress/Content/radio3/gou"));
        Success(2);
        Assert.True(Play.Active("UITrain_Progress/Content/radio3/gou"));
        // The third success shows the word effect and sends the 00 command for training 02 at
        // once.
        Assert.True(Play.Active("WordEffPan"));
        Assert.Contains("SendBleCommand 5525020002000000000000000000000000000000", AndroidJavaObject.Calls);
        Play.Do("wait 3");
        // Three seconds later, 5501012F is sent and all training windows close, leaving the main
        // screen.
        Assert.Contains("SendBleCommand 5501012F00000000000000000000000000000000", AndroidJavaObject.Calls);
        Assert.True(Play.Shown("WindowID_Main"));
        Assert.False(Play.Shown("WindowID_Train_Progress"));
        Assert.False(Play.Shown("WindowID_Train_Info"));

        // Reloading the pet and seeing row 2 marked done shows the finish was saved.
        SaveTests.LoadPet();
        Play.Do("tap BtnPan/Menu/BtnTrain", "wait 1");
        Assert.Equal("让恰比在你的命令下“睡觉”吧 done", Row(2));
    }
}
