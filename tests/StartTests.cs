/*
 * Covers the start sequence: fetching the server list, offering and applying the resource update,
 * privacy and agreement consent, server status checks, and save data kept across restarts. Start
 * takes a serverList function that rewrites the served list and a consent argument, and Files maps
 * served paths to their content. Files under Data show what the game wrote, such as
 * ResourceVersion.txt, PrivacyAndAgreementSetting.txt and LocalData.json.
 */
using System;
using System.IO;
using SimpleFramework.Manager;
using UnityEngine;
using Xunit;
using static Game;

public class StartTests
{
    [Fact]
    public void FirstStartUpdatesResourcesThenAsksConsent()
    {
        Start(false);
        Assert.StartsWith("正在获取服务器信息", Text("Info"));
        Until(() => Shown("QueryBox"));
        // The prompt reads 0.00MB here, and no Lua file is written until the player confirms.
        Assert.Equal("检测到【0.00MB】文件需要更新，是否继续？", Text("QueryContent"));
        Assert.False(File.Exists(Data + "lua/Logic/GameManager.lua"));
        Click("QueryConfirmButton");
        Until(() => Shown("PrivacyPanel"));
        Assert.Equal(File.ReadAllText(Root + "/Resource/Android/lua/Logic/GameManager.lua"), File.ReadAllText(Data + "lua/Logic/GameManager.lua"));
        Assert.Equal("2", File.ReadAllText(Data + "ResourceVersion.txt"));
        // Consent starts with the privacy panel; the agreement panel stays hidden until privacy is
        // agreed.
        Assert.False(Shown("AgreementPanel"));

        Click("PrivacyAgreeButton");
        Click("AgreementAgreeButton");
        Assert.True(Shown("AgreementTickIcon"));
        Assert.Equal("True", File.ReadAllText(Data + "PrivacyAndAgreementSetting.txt"));
    }

    [Fact]
    public void UpdateSkipsCurrentFilesAndPathsOutsideTheDataFolder()
    {
        Start();
        Until(() => Shown("StartGamePanel"));
        Assert.False(Shown("QueryBox"));

        // Each added files.txt line ends in a size in bytes; 1048576 bytes shows as 1.00MB because
        // the 2097152-byte ../escape.lua entry, which would make 3.00MB, is not counted.
        Files["/Resource/Android/files.txt"] = File.ReadAllText(Root + "/Resource/Android/files.txt") + "../escape.lua|00|2097152\nlua/New.lua|00|1048576\n";
        Files["/Resource/Android/lua/New.lua"] = "New = {}";
        // Setting ResourceVersion back to 1 makes the restart check for an update again.
        File.WriteAllText(Data + "ResourceVersion.txt", "1");
        Player.Start();
        Until(() => Shown("QueryBox"));
        Assert.Equal("检测到【1.00MB】文件需要更新，是否继续？", Text("QueryContent"));
        Click("QueryConfirmButton");
        Until(() => Shown("StartGamePanel"));
        Assert.Equal("New = {}", File.ReadAllText(Data + "lua/New.lua"));
        Assert.False(File.Exists(Data + "../escape.lua"));
    }

    [Fact]
    public void CancellingTheUpdateRestarts()
    {
        Start(false);
        Until(() => Shown("QueryBox"));
        GameManager before = GameManager.Instance;
        Click("QueryCancelButton");
        Frames(2);
        Assert.NotSame(before, GameManager.Instance);
        Assert.StartsWith("正在获取服务器信息", Text("Info"));
        Until(() => Shown("QueryBox"));
    }

    [Fact]
    public void NoServerListShowsTheErrorWhoseButtonRestarts()
    {
        Start(serverList: s => "");
        Until(() => Shown("MessageBox"));
        Assert.Equal("获取服务器信息失败", Text("MessageContent"));
        // The served list names port 8642, so it is rewritten to the test's Port before the retry.
        Files[ListPath] = File.ReadAllText(Root + ListPath).Replace("127.0.0.1:8642", "127.0.0.1:" + Port);
        GameStartUI before = GameStartUI.Instance;
        Click("MessageButton");
        Frames(1);
        Assert.NotSame(before, GameStartUI.Instance);
        Until(() => Shown("StartGamePanel"));
    }

    [Fact]
    public void AnUnnamedVersionShowsTheUpgradeDialogWhoseButtonOpensTheDownload()
    {
        // Raising android_online_ver from 1.8.0 to 1.9.0 brings up the upgrade dialog, whose
        // button prints an OpenURL line for the download.
        Start(serverList: s => s.Replace("android_online_ver=\"1.8.0\"", "android_online_ver=\"1.9.0\""));
        Until(() => Shown("MessageBox"));
        Assert.Equal("发现新版本，请下载安装", Text("MessageContent"));
        Assert.Equal("下载", Text("MessageButtonLabel"));
        Assert.Contains("OpenURL http://127.0.0.1:" + Port + "/download/game.apk", Console(() => Click("MessageButton")));
    }

    [Theory]
    [InlineData("4", "", false, "服务器维护中")]
    [InlineData("4", "", true, "start")]
    [InlineData("5", "", false, "stop")]
    [InlineData("5", "<hidden_keys><key string=\"20151217\"/></hidden_keys>", false, "start")]
    public void ServerStatusDecidesWhetherTheStartGoesOn(string status, string hiddenKeys, bool chrysanthemum, string expected)
    {
        Start(serverList: s => s.Replace("status=\"1\"", "status=\"" + status + "\"").Replace("<online_server_list>", hiddenKeys + "<online_server_list>"));
        if (chrysanthemum)
        {
            File.WriteAllText(Application.persistentDataPath + "/chrysanthemum", "");
        }
        Wait(1);
        Assert.Equal(expected == "start", Shown("StartGamePanel"));
        Assert.Equal(expected != "start" && expected != "stop", Shown("MessageBox"));
        if (Shown("MessageBox")) Assert.Equal(expected, Text("MessageContent"));
    }

    [Fact]
    public void ConsentIsKeptAndCanBeReadAndToggled()
    {
        Start();
        Until(() => Shown("StartGamePanel"));
        Assert.True(Shown("AgreementTickIcon"));
        Click("AgreementTickFrame");
        Assert.False(Shown("AgreementTickIcon"));
        Assert.Equal("False", File.ReadAllText(Data + "PrivacyAndAgreementSetting.txt"));
        // With the tick cleared, starting is refused with a confirm box, and the privacy and
        // agreement texts open from their labels without agree buttons.
        Click("StartGameButton");
        Assert.Equal("需要同意《游戏用户服务协议》和《隐私政策》才能进入游戏", Text("ConfirmBoxContent"));
        Click("ConfirmBoxButton");
        Click("PrivacyLabel");
        Assert.False(Shown("PrivacyAgreeButton"));
        Click("PrivacyCloseButton");
        Click("AgreementLabel");
        Assert.False(Shown("AgreementAgreeButton"));
        Click("AgreementCloseButton");
        Assert.False(Shown("AgreementPanel"));
        Assert.True(Shown("StartGamePanel"));
    }

    [Fact]
    public void DisagreeingIsSavedAndShowsTheStartPanelWithoutTheTick()
    {
        // A null consent shows the privacy panel; disagreeing saves False and still shows the
        // start panel.
        Start(consent: null);
        Until(() => Shown("PrivacyPanel"));
        Click("PrivacyDisagreeButton");
        Assert.True(Shown("StartGamePanel"));
        Assert.False(Shown("AgreementTickIcon"));
        Assert.Equal("False", File.ReadAllText(Data + "PrivacyAndAgreementSetting.txt"));
    }

    [Fact]
    public void LuaSaveDataIsKeptAcrossARestartAndAnUnreadableSaveGivesEmptyData()
    {
        Start();
        Until(() => Shown("StartGamePanel"));
        GameManager.Instance.Save("进度 1");
        Restart();
        Assert.Equal("进度 1", GameManager.Instance.GetLuaSaveData());
        // A LocalData.json that is not valid JSON yields empty save data after a restart.
        File.WriteAllText(Data + "LocalData.json", "{broken");
        Restart();
        Assert.Equal("", GameManager.Instance.GetLuaSaveData());
    }

    /// <summary>
    /// Restarts by destroying the GameManager object and reloading GameScene, then waits for the
    /// start panel so callers read the reloaded state.
    /// </summary>
    static void Restart()
    {
        UnityEngine.Object.Destroy(GameManager.Instance.gameObject);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameScene");
        Frames(1);
        Until(() => Shown("StartGamePanel"));
    }
}
