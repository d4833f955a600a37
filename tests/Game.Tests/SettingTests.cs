/*
 * Drives the settings window and the toy's firmware update through the game's UI, a recorded list
 * of Android calls and simulated toy replies. Each firmware test starts a server offering version
 * 1.5, makes a new pet, and uses AskVersion to report the toy's version. A reported minor of 3 is
 * older, which leads to a download into OTA.bytes; a minor of 5 is not older. After a download,
 * SendToToy must run, since the packets only start after the toy's ready reply. The recorded calls
 * are cleared between phases, so the counts from Sent cover only the current phase, and each
 * server is stopped before the next one is made.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

public class SettingTests
{
    /// <summary>
    /// The {0:X8} slot takes the minor version as eight upper-case hex digits, so AskVersion(3)
    /// sends nfcstatus55090000000003 followed by the zero padding.
    /// </summary>
    const string VersionReply = "nfcstatus550900{0:X8}00000000000000000000000000";

    /// <summary>
    /// These are 800 bytes, exactly 50 packets of 16, with byte i = (i * 7 + 3) cut to 8 bits: i =
    /// 0 gives 3, and i = 37 gives 262, which is stored as 6.
    /// </summary>
    static readonly byte[] Firmware = Enumerable.Range(0, 800).Select(i => (byte)(i * 7 + 3)).ToArray();

    static string Desc()
    {
        return Play.Find("updateProgress/desc").GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Counts the recorded SendBleCommand calls whose hex starts with prefix; the list keeps
    /// growing over a test unless it is cleared, so the counts are cumulative.
    /// </summary>
    static int Sent(string prefix)
    {
        return AndroidJavaObject.Calls.Count(c => c.StartsWith("SendBleCommand " + prefix));
    }

    static string OtaFile()
    {
        return Path.Combine(Play.DataDir, "OTA.bytes");
    }

    // Settings open, the toy answers its version (here 1.<minor>), and the check's answer arrives.
    static void AskVersion(int minor)
    {
        // Starts from the main screen; after the tap, the game asks the toy for its version
        // exactly once and shows the fetching text until an answer comes.
        Play.Do("tap BtnSetting", "wait 1", "tap btnFirmwareUpdate");
        Assert.Equal("正在获取最新固件", Desc());
        Assert.Equal(1, Sent("5509000000"));
        SaveTests.Toy(string.Format(VersionReply, minor));
    }

    // After the download, the toy's "30" (ready) lets the packets go.
    static void SendToToy()
    {
        // Waits up to ten seconds for the first 5530 command, which in these tests comes after the
        // download, before giving the toy's ready reply.
        Play.WaitFor(() => Sent("5530") > 0, 10);
        SaveTests.Toy("nfcstatus5530000000000000000000000000000000000000");
    }

    [Fact]
    public void SettingsOpenOverMainSendLevelAndTypeAndBackToLoginLeavesThePet()
    {
        SaveTests.NewPet();
        Play.Do("tap BtnSetting", "wait 1");
        // Settings lie over the main window rather than replacing it, so both windows are listed.
        Assert.Contains("[window WindowID_Setting]", Play.Screen());
        Assert.Contains("[window WindowID_Main]", Play.Screen());
        Assert.True(Play.Find("UISetting/WindowCollider").activeInHierarchy);
        AndroidJavaObject.Calls.Clear();
        Play.Do("tap types/3", "tap btnLevelAdd");
        // The expected level is the stored level for type 3 plus five, written as two hex digits:
        // a stored 2 gives 7, which is sent as 07, and from 10 on letters appear, with 11 sent as
        // 0B.
        int level = GameData.curPlayer.mPet.GetLvByType(3) + 5;
        Assert.Equal(new[] { "SendBleCommand 5520020003010000000000000000000000000000",
            "SendBleCommand 552101" + level.ToString("X2") + "00000000000000000000000000000000" }, AndroidJavaObject.Calls);
        Play.Do("tap btnBack", "wait 1");
        Assert.DoesNotContain("UISetting", Play.Screen());
        Assert.Contains("[window WindowID_Main]", Play.Screen());

        // Both buttons take the same path: the BLE link is dropped, the current player is cleared
        // and the start scene's save slots appear. Picking slot 1 and reconnecting the same uid
        // then brings the main window back for the next loop.
        foreach (string button in new[] { "btnReconnect", "btnBackToLogin" })
        {
            Play.Do("tap BtnSetting", "wait 1", "tap " + button, "wait 3");
            Assert.Contains("DisconnectBle", AndroidJavaObject.Calls);
            Assert.Contains("[window WindowID_Save]", Play.Screen());
            Assert.DoesNotContain("WindowID_Main", Play.Screen());
            Assert.Null(GameData.curPlayer);
            Assert.Equal("StartScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Play.Do("tap Grid/1/Name", "wait 1.5");
            SaveTests.Connect(SaveTests.Uid);
            Play.Do("wait 2");
            Assert.Contains("[window WindowID_Main]", Play.Screen());
        }
    }

    [Fact]
    public void FirmwareUpdateDownloadsTheNewerFileAndSendsItWithItsCrcUntilTheToySaysDone()
    {
        // The server offers 1.5 and the toy reports 1.3, so the game downloads.
        FirmwareServer server = new FirmwareServer("1.5", Firmware);
        SaveTests.NewPet();
        AskVersion(3);
        SendToToy();
        Assert.Equal(Firmware, File.ReadAllBytes(OtaFile()));
        // Progress during the transfer must be between 1% and 99%, because the pattern allows one
        // digit from 1 to 9 and an optional second digit.
        Assert.Matches("^恰比固件更新中......[1-9][0-9]?%$", Desc());
        // The 553208 command carries the length and checksum and is sent after the packets, so
        // waiting for it means every packet has gone out.
        Play.WaitFor(() => Sent("553208") > 0, 15);
        // 800 bytes make 50 full packets and a last one of zeros; then length 816 (0x330) and the CRC-32.
        Assert.Equal(51, Sent("553111"));
        // The last packet's index byte 32 is hex for 50, which makes it the 51st packet counting
        // from 00, and its 16 data bytes are all zero.
        Assert.Equal("SendBleCommand 55311132" + new string('0', 32), AndroidJavaObject.Calls.Last(c => c.StartsWith("SendBleCommand 553111")));
        Assert.Contains("SendBleCommand 55320800000330599C4CD5" + new string('0', 18), AndroidJavaObject.Calls);
        Assert.Equal("恰比固件更新中......100%", Desc());
        // A reply with 02 in this position puts up the CRC32 error box; after the box's OK, a 00
        // reply still finishes the update.
        SaveTests.Toy("nfcstatus5532000200000000000000000000000000000000");
        Assert.Contains("\"CRC32校验错误\"", Play.Screen());
        Play.Do("tap UIMessageBox/btnOk");
        SaveTests.Toy("nfcstatus5532000000000000000000000000000000000000");
        Assert.Equal("固件更新成功", Desc());
        Assert.Equal(1f, Play.Find("updateProgress/proBar").GetComponent<UIProgressBar>().value);
        Play.Do("wait 1");
        // One second after success, the settings content is back and the progress panel has been
        // removed from the hierarchy.
        Assert.True(Play.Find("Pan/content").activeInHierarchy);
        Assert.Null(Play.Find("Pan/updateProgress"));
        // A second update in the same run, to a newer firmware of the same size, sends the newer file.
        server.Stop();
        // Reversing keeps the size at 800 bytes, so the packet count stays 51 while the first
        // packet's bytes change; seeing the new bytes shows the file was fetched again rather than
        // reused.
        byte[] newer = Firmware.Reverse().ToArray();
        server = new FirmwareServer("1.6", newer);
        AndroidJavaObject.Calls.Clear();
        Play.Do("tap btnFirmwareUpdate");
        // The toy now reports 1.5, which is older than the server's 1.6.
        SaveTests.Toy(string.Format(VersionReply, 5));
        SendToToy();
        Assert.Equal(newer, File.ReadAllBytes(OtaFile()));
        Play.WaitFor(() => Sent("553208") > 0, 15);
        Assert.Equal(51, Sent("553111"));
        // BitConverter.ToString gives hyphen-separated upper-case pairs such as 0A-1B; removing
        // the hyphens makes it match the command's hex.
        Assert.Equal("SendBleCommand 55311100" + BitConverter.ToString(newer, 0, 16).Replace("-", ""),
            AndroidJavaObject.Calls.First(c => c.StartsWith("SendBleCommand 553111")));
        SaveTests.Toy("nfcstatus5532000000000000000000000000000000000000");
        Assert.Equal("固件更新成功", Desc());
        server.Stop();
    }

    [Fact]
    public void FirmwareCheckSaysLatestWhenTheServerSaysFalseAndFailsWhenItCannotBeReached()
    {
        FirmwareServer server = new FirmwareServer("1.5", Firmware);
        SaveTests.NewPet();
        // A minor of 5 equals the server's 1.5, so the box reports the firmware as current and no
        // file is written.
        AskVersion(5);
        Play.WaitFor(() => Play.Screen().Contains("该固件已经是最新版本"));
        Assert.Contains("\"该固件已经是最新版本\"", Play.Screen());
        Assert.False(File.Exists(OtaFile()));
        server.Stop();

        // Points the check at port 1 on the loopback address, where the test expects no server, so
        // the request fails.
        Environment.SetEnvironmentVariable("FIRMWARE_SERVER_URL", "http://127.0.0.1:1/firmware/adminfunc.php");
        // Closes the box and leaves settings, so that AskVersion can open them again from the main
        // screen.
        Play.Do("tap UIMessageBox/btnOk", "tap btnCancel", "tap btnBack", "wait 1");
        AndroidJavaObject.Calls.Clear();
        AskVersion(3);
        Play.WaitFor(() => Play.Screen().Contains("获取最新固件版本失败"));
        Assert.Contains("\"获取最新固件版本失败\"", Play.Screen());
    }

    // A firmware server whose first download breaks off after 300 bytes, as a dropped connection does.
    class DroppingServer : FirmwareServer
    {
        /// <summary>
        /// Holds the Range header of each GET in order; a request without that header adds null.
        /// </summary>
        public readonly List<string> Ranges = new List<string>();
        /// <summary>
        /// Set on the first GET, so that only that request is cut off; later GETs are passed to the
        /// base.
        /// </summary>
        bool dropped;

        public DroppingServer() : base("1.5", SettingTests.Firmware) { }

        protected override void Answer(HttpListenerRequest req, HttpListenerResponse res)
        {
            if (req.HttpMethod == "GET")
            {
                Ranges.Add(req.Headers["Range"]);
                if (!dropped)
                {
                    dropped = true;
                    // Announces the full 800-byte length but writes only 300 bytes and then
                    // aborts, so the client sees a connection cut short rather than a complete
                    // short file.
                    res.ContentLength64 = Firmware.Length;
                    res.OutputStream.Write(Firmware, 0, 300);
                    res.OutputStream.Flush();
                    res.Abort();
                    return;
                }
            }
            base.Answer(req, res);
        }
    }

    // The file is closed: no stream of the game holds it.
    static bool Free(string path)
    {
        try
        {
            // FileShare.None fails with an IOException while any other handle has the file open,
            // so a successful open means the file is released.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    [Fact]
    public void ADownloadThatBreaksOffKeepsWhatCameAndTheNextTryResumesIt()
    {
        DroppingServer server = new DroppingServer();
        SaveTests.NewPet();
        AskVersion(3);
        // Waits until three things hold together: a single GET has been made, 300 bytes are kept
        // on disk, and the game's stream is closed.
        Play.WaitFor(() => server.Ranges.Count == 1 && new FileInfo(OtaFile()).Length == 300 && Free(OtaFile()));
        Assert.Equal(Firmware.Take(300), File.ReadAllBytes(OtaFile()));
        Assert.True(Free(OtaFile()));
        // After the break, the window still shows the fetching text rather than moving on.
        Assert.Equal("正在获取最新固件", Desc());
        Play.Do("tap btnCancel", "tap btnBack", "wait 1");
        AndroidJavaObject.Calls.Clear();
        AskVersion(3);
        SendToToy();
        // The retry asks for the rest of the file from byte 300 instead of starting over.
        Assert.Equal(new[] { "bytes=0-", "bytes=300-" }, server.Ranges);
        Assert.Equal(Firmware, File.ReadAllBytes(OtaFile()));
        server.Stop();
    }

    [Fact]
    public void DownloadResumesAPartialFileAndCancelStopsTheTransfer()
    {
        FirmwareServer server = new FirmwareServer("1.5", Firmware);
        SaveTests.NewPet();
        // A stale 300-byte file of 0xEE is in place before the check.
        byte[] partial = Enumerable.Repeat((byte)0xEE, 300).ToArray();
        File.WriteAllBytes(OtaFile(), partial);
        AskVersion(3);
        SendToToy();
        // The game keeps the existing bytes and appends from offset 300, so the first 300 bytes
        // stay 0xEE rather than becoming the server's bytes.
        Assert.Equal(partial.Concat(Firmware.Skip(300)), File.ReadAllBytes(OtaFile()));
        int sent = Sent("553111");
        // At least one packet has gone out but not all 51, so the cancel below lands in the middle
        // of the transfer.
        Assert.InRange(sent, 1, 50);
        Play.Do("tap btnCancel", "wait 1");
        Assert.True(Play.Find("Pan/content").activeInHierarchy);
        // No packet is sent after the cancel.
        Assert.Equal(sent, Sent("553111"));
        server.Stop();
    }
}
