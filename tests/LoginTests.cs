/*
 * Drives the login screen through third-party login, binding before login and certification,
 * checking the strings returned by Calls() and the text and visibility of named UI objects. Each
 * test begins with ToLogin and plays the script's replies by calling GameManager callbacks
 * directly, stepping Frames between actions. ShareSDK.NextAnswer is set before the click that
 * sends the platform request. In the calls, QQ is sent as 1 and WeChat as 2.
 */
using cn.sharesdk.unity3d;
using SimpleFramework.Manager;
using Xunit;
using static Game;

public class LoginTests
{
    [Theory]
    [InlineData("ButtonWechart", "EnterGame 2 id-WeChat token-WeChat {\"name\":\"WeChat\"}")]
    [InlineData("ButtonQQ", "EnterGame 1 id-QQ token-QQ {\"name\":\"QQ\"}")]
    public void ThirdPartyLoginEntersWithTheUsersIdAndToken(string button, string call)
    {
        ToLogin();
        Click("Button3rdPlatformStart");
        Click(button);
        // Two frames are enough for a successful platform reply to become an EnterGame call with
        // platform code, user id, token and user info JSON.
        Frames(2);
        Assert.Equal(call, Calls());
        // Waiting 200 more frames checks that a successful login never later falls into the
        // timeout message.
        Frames(200);
        Assert.DoesNotContain("操作超时", Text("Info"));
    }

    [Theory]
    [InlineData(ResponseState.Fail, 0, "操作出错")]
    [InlineData(ResponseState.Cancel, 0, "操作取消")]
    [InlineData(null, 135, "操作超时")]
    public void AFailedLoginBringsTheButtonsBack(ResponseState? answer, int quietFrames, string info)
    {
        ToLogin();
        Click("Button3rdPlatformStart");
        ShareSDK.NextAnswer = answer;
        Click("ButtonWechart");
        // For Fail and Cancel the buttons return within 6 frames; with a null answer they stay
        // hidden through frame 135 and are back by frame 141.
        Frames(quietFrames);
        Assert.False(Shown("ButtonGuestStart"));
        Frames(6);
        Assert.True(Shown("ButtonGuestStart"));
        Assert.StartsWith(info, Text("Info"));
        Assert.Equal("", Calls());
    }

    [Fact]
    public void BindingBeforeLoginAsksWeChatAndRestartsOnSuccess()
    {
        ToLogin();
        GameManager.Instance.LoginFail("x");
        Assert.Equal("去绑定", Text("AccountQueryConfirmLabel"));
        Click("AccountQueryConfirmButton");
        Frames(1);
        Assert.Equal("Bind3rdBeforeLogin 2 id-WeChat token-WeChat", Calls());
        // A failed bind turns the confirm button into a retry, and a cancelled WeChat reply on
        // retry changes the dialog text instead of closing it.
        GameManager.Instance.Bind3rdBeforeLoginFail("e");
        Assert.Equal("重试", Text("AccountQueryConfirmLabel"));
        ShareSDK.NextAnswer = ResponseState.Cancel;
        Click("AccountQueryConfirmButton");
        Frames(1);
        Assert.Equal("您取消了微信登录。\n是否重试？", Text("AccountQueryContent"));
        GameManager.Instance.Bind3rdBeforeLoginSucceed();
        Assert.Equal("绑定账号成功。请重新登入游戏", Text("ConfirmBoxContent"));
        // A restart is detected by GameStartUI.Instance being a new object two frames after the
        // confirm click.
        GameStartUI before = GameStartUI.Instance;
        Click("ConfirmBoxButton");
        Frames(2);
        Assert.NotSame(before, GameStartUI.Instance);
    }

    [Fact]
    public void CertificationAfterLoginGoesToLua()
    {
        ToLogin();
        GameManager.Instance.AskCertification();
        Player.Command("type CertificateNameLabel 张三");
        // The 17-character ID is refused with a confirm box and no call; appending X makes 18
        // characters and the name and ID are sent.
        Player.Command("type CertificateIDLabel 11010519491231002");
        Click("CertificateSubmitButton");
        Assert.Equal("请输入正确的姓名和身份证号", Text("ConfirmBoxContent"));
        Click("ConfirmBoxButton");
        Player.Command("type CertificateIDLabel 11010519491231002X");
        Click("CertificateSubmitButton");
        Assert.Equal("DoCertification 张三 11010519491231002X", Calls());
        GameManager.Instance.CertificationFail("身份证号无效");
        Assert.Equal("身份证号无效", Text("ConfirmBoxContent"));
        Click("ConfirmBoxButton");
        GameManager.Instance.CertificationSucceed();
        Assert.Equal("身份验证成功", Text("ConfirmBoxContent"));
        Click("ConfirmBoxButton");
        Assert.False(Shown("CertificatePanel"));
        Assert.Equal("PostLogin", Calls());
        GameManager.Instance.AskCertification();
        Click("CertificateSkipButton");
        Assert.Equal("SkipCertification", Calls());
    }

    [Fact]
    public void CertificationBeforeLoginGoesToLuaAndRestarts()
    {
        ToLogin();
        GameManager.Instance.Login3rdFail("x");
        Assert.Equal("去验证", Text("AccountQueryConfirmLabel"));
        Click("AccountQueryConfirmButton");
        Player.Command("type CertificateIDLabel 11010519491231002X");
        Click("CertificateSubmitButton");
        // No name was typed, so the empty name leaves two spaces between the call name and the ID.
        Assert.Equal("DoCertificationBeforeLogin  11010519491231002X", Calls());
        GameManager.Instance.CertificationSucceed();
        Assert.Equal("身份验证成功，请重新登录游戏", Text("ConfirmBoxContent"));
        GameStartUI before = GameStartUI.Instance;
        Click("ConfirmBoxButton");
        Frames(2);
        Assert.NotSame(before, GameStartUI.Instance);

        ToLogin();
        GameManager.Instance.Login3rdFail("x");
        Click("AccountQueryConfirmButton");
        before = GameStartUI.Instance;
        Click("CertificateSkipButton");
        Frames(2);
        Assert.NotSame(before, GameStartUI.Instance);
    }
}
