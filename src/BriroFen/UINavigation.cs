/*
 * Runs a pop-up navigation bar with a back button, an optional title, a coin counter and a "kuang"
 * frame. Other windows open it through ResetWindow data: an object[] holding a mode int, a
 * System.Action for the back button and, optionally, a title string. The mode picks which of coin
 * and kuang are visible. ResetWindow puts the bar at a position derived from the screen aspect. A
 * start handler then points the tween from there down to a resting point. While shown, the window
 * listens for "ChangeCoin" messages to refresh the coin label.
 */
using UnityEngine;
using System;

namespace BriroFen
{
    public class UINavigation : UIBaseWindow, IView
    {
        TweenPosition tpNav;
        /// <summary>
        /// Set from element 1 of the ResetWindow data; stays null until a window passes data.
        /// </summary>
        System.Action onReturn;
        System.Action onTargetFound;
        System.Action onTargetLost;
        /// <summary>
        /// Ensures the OnStart handler is added only once, although ResetWindow runs on every show.
        /// </summary>
        bool showInit = false;

        GameObject coin; GameObject kuang;

        public override void InitWindowOnAwake()
        {
            windowID = WindowID.WindowID_Navigation;
            base.InitWindowOnAwake();

            InitWindowData();

            tpNav = GameUtility.FindDeepChild<TweenPosition>(gameObject, "navigate");
            coin = GameUtility.FindDeepChild(gameObject, "navigate/coin").gameObject;
            kuang = GameUtility.FindDeepChild(gameObject, "navigate/kuang").gameObject;
            // The null check covers a click before any ResetWindow call has supplied a callback.
            UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "navigate/btnBack").gameObject).onClick = 
                ((_go)=> { if (onReturn != null) onReturn(); });
        }

        public override void ShowWindow()
        {
            base.ShowWindow();
            // Registered on show and removed in both hide paths, so coin updates reach the label
            // only while the window is open.
            RegisterMessage(this, new string[] { "ChangeCoin" });
        }

        public override void InitWindowData()
        {
            base.InitWindowData();
            windowData.windowType = UIWindowType.PopUp;
            windowData.showMode = UIWindowShowMode.DoNothing;
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "ChangeCoin":
                    coin.GetComponentInChildren<UILabel>().text = message.Body.ToString();
                    break;
            }
        }

        public override void ResetWindow(ShowWindowData winData = null)
        {
            base.ResetWindow(null);

            float screenScale = Screen.width * 1f / Screen.height;
            // Sets local y to exactly 640 / aspect + 65 and keeps x and z. For 1136x640, aspect is
            // 1.775, so y becomes about 425.6.
            tpNav.transform.localPosition -= new Vector3(0, tpNav.transform.localPosition.y- (640 / screenScale + 65));

            if (!showInit)
            {
                // The handler keeps the screenScale of the call that added it. In the 1136x640
                // case the tween runs from about 425.6 down to 301.6.
                this.OnStart += () =>
                {
                    tpNav.from = tpNav.transform.localPosition;
                    tpNav.to = new Vector3(tpNav.from.x, 640 / screenScale - 59);
                };
                showInit = true;
            }

            if (winData != null)
            {
                // Casts throw if element 0 is not an int or element 1 is not an Action.
                object[] array = (object[])winData.data;

                int type = ((int)array[0]);
                if (array.Length>2)
                {
                    GameUtility.FindDeepChild(gameObject, "navigate/title").gameObject.SetActive(true);
                    GameUtility.FindDeepChild<UILabel>(gameObject, "navigate/title").text = ((string)array[2]);
                }
                else
                {
                    GameUtility.FindDeepChild(gameObject, "navigate/title").gameObject.SetActive(false);
                }

                // Mode 0 hides both, 1 shows both with the current player's coins, 2 shows only
                // kuang; any other value leaves both as they were.
                if (type == 0)
                {
                    coin.SetActive(false);
                    kuang.SetActive(false);
                }
                else if (type == 1)
                {
                    kuang.SetActive(true);
                    // Passes true because coin may still be inactive here, and a plain lookup
                    // skips inactive children.
                    coin.GetComponentInChildren<UILabel>(true).text = GameData.curPlayer.coin.ToString();
                    coin.SetActive(true);
                }
                else if (type == 2)
                {
                    coin.SetActive(false);
                    kuang.SetActive(true);
                }

                // Without winData the previous callback stays in place.
                onReturn = (System.Action)array[1];
            }
        }

        public override void HideWindow(System.Action action = null)
        {
            base.HideWindow(action);
            RemoveMessage(this, new string[] { "ChangeCoin" });
        }

        public override void HideWindowDirectly()
        {
            base.HideWindowDirectly();
            RemoveMessage(this, new string[] { "ChangeCoin" });
        }
    }
}
