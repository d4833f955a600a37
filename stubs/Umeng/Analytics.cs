// Stand-in for the Umeng analytics plug-in (Umeng.Analytics, Umeng.GA): prints each report as "[umeng] <call> ...".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Print("StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }

        public static void Event(string eventId)
        {
            Print("Event " + eventId);
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            string pairs = attributes == null ? "" : string.Join(", ", attributes.Select(p => p.Key + "=" + p.Value));
            Print("Event " + eventId + " {" + pairs + "}");
        }

        public static void EventEnd(string eventId)
        {
            Print("EventEnd " + eventId);
        }

        protected static void Print(string line)
        {
            Console.WriteLine("[umeng] " + line);
        }
    }

    public class GA : Analytics
    {
        public static void ProfileSignIn(string userId)
        {
            Print("ProfileSignIn " + userId);
        }

        public static void ProfileSignOff()
        {
            Print("ProfileSignOff");
        }
    }
}
