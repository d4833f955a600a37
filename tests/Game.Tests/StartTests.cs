/*
 * Checks what the start scene does on launch: the config tables load, and the title window appears
 * with its tween end states and login music. It also checks that the music switch persists across
 * a restart, that the store version check works, and that the start button leads to the save
 * slots. Store fakes the app store behind a one-shot local HTTP proxy and puts its port into
 * Play.ProxyPort. Each test that uses it sets the port back to 1 in a finally block, so later
 * starts do not reach the stopped listener.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheTitleWithItsMusicAndEntryTweens()
    {
        Play.Start();
        Play.Do("wait 1");
        Assert.True(ConfigData.instance.isConfReadOK);
        int foods = ConfigData.instance.allFoodsConfigs.Count;
        ConfigData.instance.XMLLoad(); // a reload reads the same tables again
        Assert.Equal(foods, ConfigData.instance.allFoodsConfigs.Count);
        Assert.Equal(6, ConfigData.instance.feedEmojiConfig.Count);
        Assert.Contains("UIStart [window WindowID_Start]", Play.Screen());
        // Scale one and alpha one are the end states of the entry tweens after the one-second
        // wait.
        Assert.Equal(Vector3.one, Play.Find("UIStart/btnStart").transform.localScale);
        Assert.Equal(1f, Play.Find("UIStart/fun").GetComponent<UISprite>().alpha);
        Assert.Equal("bgm_login", SoundManager.instance.bgmSound.clip.name);
        Assert.True(SoundManager.instance.bgmSound.isPlaying);
    }

    [Fact]
    public void MusicButtonTurnsMusicOffAndTheChoiceOutlivesARestart()
    {
        Play.Start();
        Play.Do("tap UIStart/BtnSound");
        Assert.Equal("sound_off", Play.Find("UIStart/BtnSound").GetComponent<UISprite>().spriteName);
        Assert.Equal(0f, SoundManager.instance.bgmSound.volume);
        Play.Start(keepData: true);
        // The default of 1 would come back if nothing were stored, so reading 0 shows the off
        // choice was saved.
        Assert.Equal(0, PlayerPrefs.GetInt("isBgMusicOn", 1));
        Assert.Equal("sound_off", Play.Find("UIStart/BtnSound").GetComponent<UISprite>().spriteName);
        Play.Do("tap UIStart/BtnSound");
        Assert.Equal("sound_on", Play.Find("UIStart/BtnSound").GetComponent<UISprite>().spriteName);
        Assert.True(SoundManager.instance.bgmSound.volume > 0f);
    }

    // The store answers through a proxy on this machine, as the phone's network would.
    static TcpListener Store(string body)
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint below.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // A background thread serves exactly one connection: it reads the request with a single
        // read of up to 4096 bytes, ignores what was read, and sends the reply.
        new Thread(() =>
        {
            try
            {
                using (TcpClient c = listener.AcceptTcpClient())
                {
                    NetworkStream s = c.GetStream();
                    byte[] buf = new byte[4096];
                    s.Read(buf, 0, buf.Length);
                    byte[] b = Encoding.UTF8.GetBytes(body);
                    // Content-Length counts the UTF-8 bytes rather than the characters, and
                    // Connection: close ends the exchange after the body.
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + b.Length + "\r\nConnection: close\r\n\r\n");
                    s.Write(head, 0, head.Length);
                    s.Write(b, 0, b.Length);
                }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
        Play.ProxyPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        return listener;
    }

    [Fact]
    public void NewerVersionInTheStoreShowsTheUpdateBoxWhoseButtonOpensTheUpdateUrl()
    {
        TcpListener store = Store("{\"app\":[{\"versionName\":\"1.5.0\"}]}");
        try
        {
            Play.Start();
            Play.WaitFor(() => Play.Screen().Contains("UIMessageBox"));
            Assert.Contains("UIMessageBox", Play.Screen());
            string printed = Play.Do("tap UIMessageBox/btnOk");
            // Do returns the printed output, in which the game's opening of the update URL shows
            // as a [url] line.
            Assert.Contains("[url] " + Config.updateUrl, printed);
            Assert.DoesNotContain("UIMessageBox", Play.Screen());
        }
        finally
        {
            store.Stop();
            Play.ProxyPort = 1;
        }
    }

    [Fact]
    public void SameVersionOrUnreachableStoreShowsNothing()
    {
        // The test treats 1.4.3 as the game's own version, so no box may appear.
        TcpListener store = Store("{\"app\":[{\"versionName\":\"1.4.3\"}]}");
        try
        {
            Play.Start();
            // The disappearance of HttpHelperItem marks the check as finished, so the absence of
            // the box is checked after the answer rather than before it.
            Play.WaitFor(() => GameObject.Find("HttpHelperItem") == null);
            Assert.DoesNotContain("UIMessageBox", Play.Screen());
        }
        finally
        {
            store.Stop();
            Play.ProxyPort = 1;
        }
        // This second launch runs with the proxy port back at 1, which is the unreachable case.
        Play.Start();
        Play.WaitFor(() => GameObject.Find("HttpHelperItem") == null);
        Assert.DoesNotContain("UIMessageBox", Play.Screen());
    }

    [Fact]
    public void StartButtonOpensTheSaveSlots()
    {
        Play.Start();
        Play.Do("tap UIStart/btnStart", "wait 1");
        Assert.Contains("[window WindowID_Save]", Play.Screen());
        Assert.DoesNotContain("UIStart", Play.Screen());
    }
}
