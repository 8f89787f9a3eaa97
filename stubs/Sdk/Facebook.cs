// Stand-in for the Facebook SDK: Init marks it initialized and calls back; ActivateApp is printed.
using System;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Console.WriteLine("facebook: app activated");
        }

        internal static void Reset()
        {
            IsInitialized = false;
        }
    }
}
