using System;
using System.Collections;
using UnityEngine;
using SimpleFramework.Manager;
using cn.sharesdk.unity3d;
using LitJson;

namespace SimpleFramework
{
    public enum ShareSdkResult
    {
        None,
        Success,
        Cancel,
        Fail,
    }

    /// <summary>
    /// Bridges the share SDK and GameManager: third-party login and sharing. It outlives scene loads.
    /// </summary>
    public class ShareManager : MonoBehaviour
    {
        public static ShareManager Instance = null;

        private ShareSDK ssdk;
        private Action<ShareSdkResult> shareResultHandler;

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            ssdk = GetComponent<ShareSDK>();
            ssdk.showUserHandler += OnGetUserInfo;
            ssdk.shareHandler += OnShare;
        }

        /// <summary>
        /// The game's own numbering: 0 a guest, 1 QQ, 2 WeChat.
        /// </summary>
        public static PlatformType GetPlatformTypeFromSelfDefine(int platformType)
        {
            return platformType == 1 ? PlatformType.QQ : PlatformType.WeChat;
        }

        private static int GetSelfDefineFromPlatformType(PlatformType type)
        {
            return type == PlatformType.QQ ? 1 : 2;
        }

        public void GetUserInfo(PlatformType type)
        {
            ssdk.GetUserInfo(type);
        }

        public void CancelAuthorize(PlatformType type)
        {
            ssdk.CancelAuthorize(type);
        }

        private void OnGetUserInfo(ResponseState state, PlatformType type, Hashtable user)
        {
            if (state == ResponseState.Success)
            {
                if (GameStartUI.Instance != null)
                {
                    GameStartUI.Instance.Wait3rdPlatformEnd();
                }
                string id = user["id"].ToString();
                string token = user["token"].ToString();
                user.Remove("id");
                user.Remove("token");
                GameManager.Instance.LuaEnterGame(GetSelfDefineFromPlatformType(type), id, token, JsonMapper.ToJson(user));
            }
            else if (state == ResponseState.Fail)
            {
                GameManager.Instance.Login3rdError();
            }
            else if (state == ResponseState.Cancel)
            {
                GameManager.Instance.Login3rdCancel();
            }
        }

        public ShareContent CreateShareContent(string text, string title, string url)
        {
            return new ShareContent { text = text, title = title, url = url };
        }

        public ShareContent CreateShareContentWithLocalImage(string text, string title, string imagePath)
        {
            return new ShareContent { text = text, title = title, imagePath = imagePath };
        }

        public ShareContent CreateShareGameContent(string title, string text, string imageUrl, string shareUrl)
        {
            return new ShareContent { text = text, title = title, imageUrl = imageUrl, url = shareUrl };
        }

        public ShareContent CreateShareGameContentWithLocalImage(string title, string text, string imagePath, string shareUrl)
        {
            return new ShareContent { text = text, title = title, imagePath = imagePath, url = shareUrl };
        }

        public void DoShare(Action<ShareSdkResult> handler, ShareContent content)
        {
            DoShare(null, handler, content);
        }

        public void DoShare(PlatformType[] platforms, Action<ShareSdkResult> handler, ShareContent content)
        {
            shareResultHandler = handler;
            ssdk.ShareContent(platforms, content);
        }

        private void OnShare(ResponseState state, PlatformType type, Hashtable user)
        {
            if (shareResultHandler != null)
            {
                shareResultHandler(state == ResponseState.Success ? ShareSdkResult.Success : state == ResponseState.Cancel ? ShareSdkResult.Cancel : ShareSdkResult.Fail);
            }
        }
    }
}
