// Stand-in for the game's Android activity (its Java side): billing answers unpaid unless a test sets the next receipt.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayerActivity
    {
        /// <summary>Every call that reached the activity, as its name and arguments.</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Set by a test only: the next payment is answered paid with this receipt.</summary>
        public static string NextPaidReceipt;

        public void alipay_Pay(string orderInfo) { Pay("alipay_Pay " + orderInfo); }
        public void pay_4399(string price, string name, string extra) { Pay("pay_4399 " + price + " " + name + " " + extra); }
        public void pay_wechat(string orderInfo) { Pay("pay_wechat " + orderInfo); }
        public void showEndGameDialog() { Console.WriteLine("showEndGameDialog: the end-game dialog shows"); }
        public string getManifestVersionName() { return "1.8.0"; }
        public int getManifestVersionCode() { return 180; }
        public string refresh3rdPlatformLoginInfo(int platformId) { return "platform " + platformId; }
        public bool isAdLoaded() { return true; }
        public void showAd() { Send("GuangdiantongAdViewed", string.Empty); }

        void Pay(string call)
        {
            Calls.Add(call);
            string receipt = NextPaidReceipt;
            NextPaidReceipt = null;
            if (receipt == null) Send("GoOnFail", string.Empty);
            else Send("GoOnSuccess", receipt);
        }

        static void Send(string method, string value)
        {
            GameObject.Find("GameManager").SendMessage(method, value);
        }
    }
}
