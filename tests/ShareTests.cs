/*
 * Checks that share requests from GameManager end in one OnShareResult call carrying the SDK's
 * answer, and that screenshot shares first write the capture file named by GetFullCaptureFileName.
 */
using System.IO;
using cn.sharesdk.unity3d;
using SimpleFramework.Manager;
using Xunit;
using static Game;

public class ShareTests
{
    [Fact]
    public void SharingAScreenshotSendsTheCaptureAndReportsSuccess()
    {
        ToLogin();
        GameManager.Instance.ShareContentWithLocalImage("title", "text", true, "");
        // The capture file is absent after three frames and present after five, with no call yet;
        // the success result follows within 22 further frames.
        Frames(3);
        Assert.False(File.Exists(GameManager.Instance.GetFullCaptureFileName()));
        Frames(2);
        Assert.True(File.Exists(GameManager.Instance.GetFullCaptureFileName()));
        Assert.Equal("", Calls());
        Frames(22);
        Assert.Equal("OnShareResult Success", Calls());
    }

    [Theory]
    [InlineData(ResponseState.Success, "OnShareResult Success")]
    [InlineData(ResponseState.Cancel, "OnShareResult Cancel")]
    [InlineData(ResponseState.Fail, "OnShareResult Fail")]
    public void OnlineSharesReportTheSdksAnswer(ResponseState answer, string call)
    {
        ToLogin();
        ShareSDK.NextAnswer = answer;
        GameManager.Instance.ShareContentWithOnlineImage("title", "text", "http://127.0.0.1/i.png");
        Frames(2);
        Assert.Equal(call, Calls());
        // The answer is set again before the second share so both shares report the same result.
        ShareSDK.NextAnswer = answer;
        GameManager.Instance.ShareGameToFriend("title", "text", false, "http://127.0.0.1/i.png", "http://127.0.0.1/");
        Frames(2);
        Assert.Equal(call, Calls());
    }

    [Fact]
    public void SharingTheGameWithAScreenshotReportsSuccess()
    {
        ToLogin();
        GameManager.Instance.ShareGameToFriend("title", "text", true, "", "http://127.0.0.1/");
        Frames(40);
        Assert.True(File.Exists(GameManager.Instance.GetFullCaptureFileName()));
        Assert.Equal("OnShareResult Success", Calls());
    }
}
