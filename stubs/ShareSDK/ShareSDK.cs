// Stand-in for the ShareSDK sign-in and share service: it answers on a later frame, success by default;
// only a test's own call sets the next answer to fail, cancel or none.
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        QQ,
        WeChat,
        WeChatMoments,
    }

    public enum ResponseState
    {
        Success,
        Fail,
        Cancel,
    }

    public class ShareContent
    {
        public string text, title, url, imagePath, imageUrl;
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(ResponseState state, PlatformType type, Hashtable user);
        public event EventHandler showUserHandler;
        public event EventHandler shareHandler;

        /// <summary>Set by a test only: the next answer's state, or null for no answer at all.</summary>
        public static ResponseState? NextAnswer = ResponseState.Success;

        public void GetUserInfo(PlatformType type)
        {
            Hashtable user = new Hashtable { { "id", "id-" + type }, { "token", "token-" + type }, { "name", type.ToString() } };
            StartCoroutine(Answer(() => showUserHandler, type, user));
        }

        public void CancelAuthorize(PlatformType type)
        {
        }

        public void ShareContent(PlatformType[] platforms, ShareContent content)
        {
            StartCoroutine(Answer(() => shareHandler, platforms == null ? PlatformType.WeChat : platforms[0], null));
        }

        IEnumerator Answer(System.Func<EventHandler> handler, PlatformType type, Hashtable user)
        {
            ResponseState? state = NextAnswer;
            NextAnswer = ResponseState.Success;
            yield return null;
            if (state != null && handler() != null) handler()(state.Value, type, state == ResponseState.Success ? user : null);
        }
    }
}
