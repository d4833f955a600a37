/*
 * Test component that, shortly after start, either shows a prompt and sends a fixed BLE command or
 * only logs, depending on the public flag t. An on-screen button flips t and reruns the same
 * coroutine by name. It also holds a repeating message-box coroutine and a method reading the date
 * from a web page, with a 19700101 fallback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;


public class stringTest : MonoBehaviour {
    GameObject ball;
    ParticleSystem[] ps;
    public GameObject cube;
    public UIPlayTween pt;
    float perRadian = 0.03f;
    float radius = 0.8f;
    private float radian = 0;
    // Use this for initialization

    private Vector3 oldPos;

    public UIGrid grid;

    /// <summary>
    /// Picks the branch in sss: false shows the prompt and sends the command, true only logs; OnGUI
    /// flips it.
    /// </summary>
    public bool t=false;

    private bool isGray;

    void Start()
    {

        StartCoroutine(sss());
    }
    IEnumerator sss()
    {
        yield return new WaitForSeconds(0.1f);
        if (!t)
        {

            // The OK callback closes the message box and stops coroutines started under the name
            // sss.
            UIManager.GetInstance().ShowMessageBox("请把恰比精灵放在窝里", "OK", (GameObject a) => { UIManager.GetInstance().CloseMessageBox(); StopCoroutine("sss"); },Vector3.zero, NGUIText.Alignment.Center);

            // The command text is right-padded with '0' to exactly 40 characters before
            // PlatformTools sends it.
            PlatformTools.StartSendBLECommand(("5537" + "00").PadRight(40, '0'));
        }
        else {
            Debug.Log("callback");
        }
    }
    IEnumerator Test(Action callback = null)
    {
        float time = 0;
        while (true)
        {
            // Frame deltas add up until 2 seconds pass; then the box is shown and the count
            // restarts, repeating until stopped by name.
            if (time < 2)
            {
                time += Time.deltaTime;
                yield return 0;
                continue;
            }
            Debug.Log("do");
            time = 0;
            UIManager.GetInstance().ShowMessageBox("xxxxx", "ok", (GameObject a) => { UIManager.GetInstance().CloseMessageBox(); StopCoroutine("Test"); }, Vector3.zero, NGUIText.Alignment.Center);
            yield return 0;
        }
    }

    public void CreateData()
    {
        UnityEngine.Debug.Log("xxx");
    }

    public string GetBeiJingTime()
    {
        bool useNetTime = false;
        string dateTime = string.Empty;
        HttpWebResponse response = null;
        try
            {
                var request = //Cast to HttpWebRequest ot get additional http headers
                    (HttpWebRequest)WebRequest.Create("http://open.baidu.com/special/time/");
                request.Headers.Add("content", "text/html; charset=gbk");
                response = (HttpWebResponse)request.GetResponse();
                Debug.Log(response.CharacterSet);
                var respStream = response.GetResponseStream();
                var respReader = new StreamReader(respStream, Encoding.GetEncoding("gbk"));

                //After this we read the content
                var html = respReader.ReadToEnd();
                Debug.Log("html is " + html);

                Func<string,string> getElement = (p) =>
                {
                    // The lookbehind and lookahead keep only the text inside the parentheses; with
                    // no match m[0] throws and the outer catch takes over.
                    var reg = new Regex("(?<=baidu_time\\().*?(?=\\))");
                    //这是要查询的字符串所在的地方  
                    var m = reg.Matches(p);

                    return m[0].Value;
                };

                var ret = getElement(html);
                string s=ret.Substring(0, 10);
                Debug.Log("time is " + s);
                respStream.Dispose();
                respReader.Dispose();
                // The epoch is moved to local time, so adding the span yields a local date,
                // formatted yyyyMMdd.
                var startTime=TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                // The first 10 characters are read as seconds; seven appended zeros turn them into
                // 100 ns ticks, e.g. 1500000000 becomes 15000000000000000 ticks.
                long lTime =long.Parse(s + "0000000");
                var toNow = new TimeSpan(lTime);
                dateTime = startTime.Add(toNow).ToString("yyyyMMdd");
                useNetTime = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
                // Any failure, such as no match or a non-numeric prefix, leaves useNetTime false,
                // so 19700101 is returned.
                if (!useNetTime)
                {
                    dateTime = "19700101";
                }

            }
        return dateTime;
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(50, 50, 50, 50), "button"))
        {
            // Flips the branch choice and starts sss by name, so each click runs the check again.
            t = !t;
            StartCoroutine("sss");
        }
    }


	

}
