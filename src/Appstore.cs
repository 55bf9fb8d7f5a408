using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SimpleFramework.Manager;

public class AppStore : MonoBehaviour
{
    #region native functions

    [DllImport("__Internal")]
    public static extern bool CanPurchase();

    [DllImport("__Internal")]
    public static extern void Buy(string PID);

    [DllImport("__Internal")]
    public static extern void CompleteBuy();

    [DllImport("__Internal")]
    public static extern void RestoreBuy();

    [DllImport("__Internal")]
    public static extern void LoadStore();

    [DllImport("__Internal")]
    public static extern void addProductID(string PID);

    #endregion
    private	bool canPurchase=false ;
    private	bool isProductReady=false;
    private bool isLoadingStore = false;
    private String currentReceipt = "";
    private bool isPurchaseOver = false;
    private List<string> priceList = new List<string>(3);
    public bool IsPurchaseOver { get { return isPurchaseOver; } }
    void Awake(){
        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    public void CheckCanPurchase(){
#if UNITY_IPHONE
        if (AppStore.CanPurchase())
        {
            canPurchase=true;
            LoadStore();
        }
        else
        {
            Debug.Log("Can't purchse");
        }
#endif
    }

    void GoOn()
    {
    }

    void GoOnSuccess(string receipt)
    {
        Debug.Log("Purchase success!!!\n " + receipt);
        currentReceipt = receipt;
        isPurchaseOver = true;

        GameManager gameManager = this.GetComponent<GameManager>();
        gameManager.IAPSuccess(receipt);
    }

    void GoOnFail()
    {
        Debug.Log("Purchase fail!!!\n ");
        currentReceipt = "";
        isPurchaseOver = true;

        GameManager gameManager = this.GetComponent<GameManager>();
        gameManager.IAPFailed();
    }

    public String GetPurchaseReceipt() {
        isPurchaseOver = false;
        return currentReceipt;
    }

    void GoOnRestore()
    {
    }

    void StoreLoad(String storeStr)
    {
        Debug.Log("Store load!!! " + storeStr);
        isProductReady = true;
        isLoadingStore = false;

        string[] priceIds = storeStr.Split('|');
        for (int i = 0; i < priceIds.Length; ++i) {
            priceList.Add(priceIds[i]);
        }
    }
    
    public StoreError isStoreReady(){
		
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return StoreError.SHOP_ERROR_NETWORK;
        }
		
        Debug.Log("Store ready!!!");
        return StoreError.SHOP_ERROR_NONE;
    }

    public List<string> getPriceList() { return priceList; }

    public void AddProductID(String PID){
#if UNITY_IPHONE
        addProductID(PID);
#endif
    }

    public void BuyProduct(String PID){
#if UNITY_IPHONE
        Buy(PID);
#endif //UNITY_IPHONE
    }

    public void BuyProduct_Alipay(String orderInfo) {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject UnityMainActivity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
            UnityMainActivity.Call("alipay_Pay", orderInfo);
        }
    }

    public void BuyProduct_4399pay(String productPrice, String productName, String extraInfo) {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject UnityMainActivity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
            productName = productName.Replace("[n]", "-");
            UnityMainActivity.Call("pay_4399", productPrice, productName, extraInfo);
        }
    }

    public void BuyProduct_YingYongBaopay(String productPrice, String extraInfo) { 
        
    }

    public void BuyProduct_GlobalYijie(String productPrice, String productName, String extraInfo) { 
        
    }

    public void BuyProduct_Wechat(String orderInfo) {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject UnityMainActivity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
            UnityMainActivity.Call("pay_wechat", orderInfo);
        }
    }

    public void BuyProduct_Wechat_API_test() {
        
    }

    public void PurchaseComplete(){
    }
}
