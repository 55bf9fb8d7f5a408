using System;
using System.IO;
using System.Linq;
using com.unity3d.player;
using SimpleFramework.Manager;
using UnityEngine;
using Xunit;
using static Game;

public class DeviceTests
{
    [Fact]
    public void NotificationsGetGrowingIdsForFutureDatesAndAResumeCancelsThem()
    {
        ToLogin();
        LocalNotification.Pending.Clear();
        GameManager.Instance.NotificationMessage("a", 60);
        // Both past times are expected to be dropped. Only "a" and "b" get ids, 1 and 2.
        GameManager.Instance.NotificationMessage("past", DateTime.Now.AddMinutes(-1), false);
        GameManager.Instance.NotificationMessage("past hour", DateTime.Now.Hour, true);
        GameManager.Instance.NotificationMessage("b", DateTime.Now.AddDays(1), false);
        Assert.Equal(new[] { 1, 2 }, LocalNotification.Pending.Keys.OrderBy(k => k));
        // The ranges allow a second lost between scheduling and checking: 60 s for "a", and one
        // day (86400 s) for "b".
        Assert.InRange(LocalNotification.Pending[1], 59, 60);
        Assert.InRange(LocalNotification.Pending[2], 86399, 86400);
        // A pause keeps the pending notifications; only the resume clears them.
        Player.Command("pause");
        Assert.Equal(2, LocalNotification.Pending.Count);
        Player.Command("resume");
        Assert.Empty(LocalNotification.Pending);
        Assert.Equal("OnApplicationPause true;OnApplicationPause false", Calls());
        // Ids start again from 1 after the resume has cleared them.
        GameManager.Instance.NotificationMessage("c", 10);
        Assert.Equal(1, LocalNotification.Pending.Keys.Single());
    }

    [Fact]
    public void AVungleAdIsReadyAfterInitAndItsViewReachesLuaOnceAfterARestart()
    {
        ToLogin();
        // OnDestroy in Lua creates this file, so its presence after the second start shows that
        // the replaced GameManager's destroy reached Lua.
        string destroyed = Data + "destroyed";
        File.WriteAllText(Data + "lua/Destroyed.lua", "function GameManager.OnDestroy() io.open('" + destroyed + "', 'w'):close() end");
        Lua.DoFile("Destroyed");
        ToLogin();
        Assert.True(File.Exists(destroyed));
        Assert.True(GameManager.Instance.GetIsVungleAdReady());
        GameManager.Instance.PlayVungleAd();
        Assert.Equal("VungleAdViewed", Calls());
        Assert.False(GameManager.Instance.GetIsVungleAdReady());
    }

    [Fact]
    public void TheGuangdiantongAdIsAskedOfTheActivityOnAndroidOnly()
    {
        ToLogin();
        Assert.True(GameManager.Instance.GetIsGuangdiantongAdReady());
        GameManager.Instance.PlayGuangdiantongAd();
        Assert.Equal("GuangdiantongAdViewed", Calls());
        // The platform is read at call time, so switching after the start is enough.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.False(GameManager.Instance.GetIsGuangdiantongAdReady());
    }

    [Fact]
    public void PaymentsGoToTheActivityAndUnpaidAnswersReachLuaAsFailures()
    {
        ToLogin();
        AppStore store = GameObject.Find("GameManager").GetComponent<AppStore>();
        UnityPlayerActivity.Calls.Clear();
        store.BuyProduct_Alipay("order-1");
        // The expected call shows "[n]" in the product name sent as "-".
        store.BuyProduct_4399pay("6", "60[n]钻石", "x");
        store.BuyProduct_Wechat("order-2");
        Assert.Equal(new[] { "alipay_Pay order-1", "pay_4399 6 60-钻石 x", "pay_wechat order-2" }, UnityPlayerActivity.Calls);
        // The activity pays nothing unless NextPaidReceipt is set, so each purchase reaches Lua as
        // a failure.
        Assert.Equal("IAPFailed;IAPFailed;IAPFailed", Calls());
        Assert.True(store.IsPurchaseOver);
        Assert.Equal("", store.GetPurchaseReceipt());
    }

    [Fact]
    public void APaidAnswerReachesLuaWithItsReceipt()
    {
        ToLogin();
        AppStore store = GameObject.Find("GameManager").GetComponent<AppStore>();
        // Start resets this to null, so it must be set after ToLogin.
        UnityPlayerActivity.NextPaidReceipt = "receipt-1";
        store.BuyProduct_Wechat("order");
        Assert.Equal("IAPSuccess receipt-1", Calls());
        Assert.Equal("receipt-1", store.GetPurchaseReceipt());
        Assert.False(store.IsPurchaseOver);
    }

    [Fact]
    public void StoreLoadFillsThePriceListAndANetworkLossIsReported()
    {
        Start();
        AppStore store = GameObject.Find("GameManager").GetComponent<AppStore>();
        store.gameObject.SendMessage("StoreLoad", "6|30|98");
        Assert.Equal(new[] { "6", "30", "98" }, store.getPriceList());
        Assert.Equal(StoreError.SHOP_ERROR_NONE, store.isStoreReady());
        // Reachability is read on each isStoreReady call.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.Equal(StoreError.SHOP_ERROR_NETWORK, store.isStoreReady());
    }

    [Fact]
    public void AndroidHostCallsReachTheActivityAndLua()
    {
        ToLogin();
        Assert.Equal("1.8.0", GameManager.Instance.GetManifestVersionName());
        Assert.Equal(180, GameManager.Instance.GetManifestVersionCode());
        Assert.Equal("platform 2", GameManager.Instance.Refresh3rdPlatformLoginInfo(2));
        // The Escape key lasts one frame, so the dialog must appear only in that frame and not in
        // the next one.
        Assert.Contains("showEndGameDialog", Console(() => { Player.Command("key Escape"); Frames(1); }));
        Assert.DoesNotContain("showEndGameDialog", Console(() => Frames(1)));
        GameObject.Find("GameManager").SendMessage("OnForceUserLogout", "kicked");
        Assert.Equal("OnForceUserLogout kicked", Calls());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.Equal("1.0", GameManager.Instance.GetManifestVersionName());
        Assert.Equal(0, GameManager.Instance.GetManifestVersionCode());
        Assert.Equal("", GameManager.Instance.Refresh3rdPlatformLoginInfo(2));
    }

    [Fact]
    public void TheViewportFollowsTwoTransformsSeenByAnotherCamera()
    {
        // Source sees 2 world units of height and 16/9 of that in width, since orthographicSize is
        // 1 and the screen is 1280x720. At x = -8/9 the screen x is 1280 * (0.5 - 0.25) = 320,
        // which gives 0.25 of the width.
        Camera source = new GameObject("Source").AddComponent<Camera>();
        source.orthographicSize = 1f;
        GameObject topLeft = new GameObject("TopLeft"), bottomRight = new GameObject("BottomRight");
        topLeft.transform.position = new Vector3(-8f / 9f, 0.5f, 0f);
        bottomRight.transform.position = new Vector3(8f / 9f, -0.5f, 0f);
        Camera camera = new GameObject("View").AddComponent<Camera>();
        UIViewport viewport = camera.gameObject.AddComponent<UIViewport>();
        viewport.sourceCamera = source;
        viewport.topLeft = topLeft.transform;
        viewport.bottomRight = bottomRight.transform;
        Frames(1);
        // The corners fall at 0.25..0.75 on both axes. The world height is 1, so the viewport's
        // orthographicSize is half of it, 0.5.
        Assert.Equal(new[] { 0.25f, 0.25f, 0.5f, 0.5f, 0.5f }, new[] { camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height, camera.orthographicSize }, (a, b) => Math.Abs(a - b) < 1e-4);
        bottomRight.transform.position = new Vector3(8f / 9f, -1f, 0f);
        Frames(1);
        // y = -1 maps to screen y 0, so the rect grows to 0 to 0.75. A world height of 1.5 gives a
        // size of 0.75.
        Assert.Equal(new[] { 0.25f, 0f, 0.5f, 0.75f, 0.75f }, new[] { camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height, camera.orthographicSize }, (a, b) => Math.Abs(a - b) < 1e-4);
    }
}
