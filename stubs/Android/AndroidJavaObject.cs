// Stand-in for UnityEngine's AndroidJavaObject: the phone's Java side (the BLE plug-in and the shop), see DESIGN.md.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // Every method call the game made on the Java side, as "<Method> <args>" (tests read and clear it).
        public static readonly List<string> Calls = new List<string>();
        // The store's answer to TryAccessShopItem: false means the item is not paid for, so the game opens the shop page.
        public static bool ShopItemAccessible = false;

        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Answer<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Answer<T>(methodName);
        }

        public T Get<T>(string fieldName)
        {
            return Answer<T>(fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName);
        }

        static void Record(string methodName, object[] args)
        {
            string line = methodName;
            if (args != null && args.Length > 0)
            {
                line += " " + string.Join(" ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString()));
            }
            lock (Calls)
            {
                Calls.Add(line);
            }
            Console.WriteLine("[android] " + line);
        }

        T Answer<T>(string name)
        {
            if (name == "TryAccessShopItem" && typeof(T) == typeof(bool))
            {
                return (T)(object)ShopItemAccessible;
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                // A Java object reached through a field or a method (e.g. UnityPlayer.currentActivity).
                return (T)(object)new AndroidJavaObject(className + "." + name);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
