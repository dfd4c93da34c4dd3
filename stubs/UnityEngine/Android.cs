// Stand-in for the Unity engine's Android bridge (not on this machine). The game's Android activity is
// not rebuilt: this one answers as the real one would, by a message to the named GameObject on the
// next frame. Billing answers unpaid and sharing answers not shared; only a test's own call may
// change PayAnswer or ShareAnswer.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>The billing service's answer to GamePay ("1": not paid).</summary>
        public static string PayAnswer = "1";
        /// <summary>The share service's answer to WXShare ("1": not shared).</summary>
        public static string ShareAnswer = "1";

        public void Call(string method, params object[] args)
        {
            switch (method)
            {
                case "GamePay": Answer((string)args[1], "PaySuccess", PayAnswer); break;
                case "ExitGame": Answer((string)args[0], "ExitGame", "0"); break;
                case "WXShare": Answer("GameManager", "WXShareSuccess", ShareAnswer); break;
                default: Console.WriteLine("Android: " + method + " " + string.Join(" ", args)); break;
            }
        }

        static void Answer(string target, string message, string value)
        {
            Engine.nextFrame.Add(() => GameObject.Find(target)?.SendMessage(message, value));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public T GetStatic<T>(string field) where T : AndroidJavaObject, new() { return new T(); }
    }
}
