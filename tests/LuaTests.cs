/*
 * Checks the bridge between the start scene and the Lua side: scripts written under Data + "lua/"
 * run through Lua.DoFile, script functions are called with Lua.CallFunction, and GameManager's
 * save data, log forwarding and GUI loading are observed across restarts. A restart is made by
 * destroying the GameManager object and reloading GameScene.
 */
using System.IO;
using SimpleFramework.Manager;
using UnityEngine;
using Xunit;
using static Game;

public class LuaTests
{
    [Fact]
    public void StartGameRunsTheScriptsAndForwardsTheFrameToLua()
    {
        ToLogin();
        Assert.StartsWith("加载游戏资源", Text("Info"));
        Assert.True(Shown("ButtonGuestStart"));
        File.WriteAllText(Data + "lua/Probe.lua", "return Network ~= nil, MainPanel ~= nil");
        Assert.Equal(new object[] { true, true }, Lua.DoFile("Probe"));
        // The first GetCalls result is ignored; the assertion after three frames expects exactly
        // three Update entries, one per frame.
        Lua.CallFunction("GetCalls");
        Frames(3);
        Assert.Equal("Update;Update;Update", Lua.CallFunction("GetCalls")[0]);
    }

    [Fact]
    public void GuestStartEntersTheGameAndTheNextStartEntersByItself()
    {
        ToLogin(false);
        Click("ButtonGuestStart");
        Frames(1);
        Assert.Null(GameStartUI.Instance);
        // A guest start leaves save data of "0||", and after a reload the start button alone
        // enters the game.
        Assert.Equal("0||", GameManager.Instance.GetLuaSaveData());

        UnityEngine.Object.Destroy(GameManager.Instance.gameObject);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameScene");
        Frames(2);
        Until(() => Shown("StartGameButton"));
        Click("StartGameButton");
        Frames(1);
        Assert.Null(GameStartUI.Instance);
    }

    [Fact]
    public void AThirdPartyAccountAsksThePlatformForTheUser()
    {
        ToLogin(false);
        GameManager.Instance.Save("1|old|token");
        // The saved first field 1 matches the QQ code used in EnterGame, and two frames later the
        // stored id and token are replaced by the platform's answer.
        GameManager.Instance.OnLuaDataCheck(true, 1);
        Assert.StartsWith("第三方平台登录", Text("Info"));
        Frames(2);
        Assert.Null(GameStartUI.Instance);
        Assert.Equal("1|id-QQ|token-QQ", GameManager.Instance.GetLuaSaveData());
    }

    [Fact]
    public void AESHelperRoundTripsFromLuaAndRaisesItsErrors()
    {
        ToLogin();
        File.WriteAllText(Data + "lua/Aes.lua", @"
local function roundTrip(s) return AESHelper.DecryptLuaProto(AESHelper.EncryptLuaProto(s)) end
local _, newError = pcall(AESHelper.New)
local countOk = pcall(AESHelper.EncryptLuaProto, 'a', 'b')
luanet.load_assembly('Stubs')
luanet.import_type('SimpleFramework.Manager.GameManager').Instance:SetLogReceive(true)
luanet.import_type('UnityEngine.Debug').Log('after the errors')
luanet.import_type('System.GC').Collect()
return roundTrip('妖怪 data'), roundTrip(''), AESHelper.EncryptLuaProto('x') ~= 'x', newError, countOk, tostring(AESHelper.GetClassType())");
        // The script checks that AESHelper cannot be constructed and rejects a second argument,
        // then turns log forwarding on, so only the later Debug.Log is expected at the start of
        // Calls.
        object[] results = Lua.DoFile("Aes");
        Assert.Equal("妖怪 data", results[0]);
        Assert.Equal("", results[1]);
        Assert.Equal(true, results[2]);
        Assert.Equal("AESHelper class does not have a constructor function", results[3]);
        Assert.Equal(false, results[4]);
        Assert.Contains("AESHelper", (string)results[5]);
        Assert.StartsWith("OnLogReceived after the errors ", Calls());
    }

    [Fact]
    public void LogForwardingSendsEachMessageOnceUntilSwitchedOffAfterARestart()
    {
        ToLogin();
        GameManager.Instance.SetLogReceive(true);
        // Logging in twice and enabling forwarding three times must still send the message exactly
        // once.
        ToLogin();
        GameManager.Instance.SetLogReceive(true);
        GameManager.Instance.SetLogReceive(true);
        Debug.Log("hello");
        Assert.Single(Calls().Split(';'), c => c.StartsWith("OnLogReceived hello "));
        GameManager.Instance.SetLogReceive(false);
        Debug.Log("again");
        Assert.DoesNotContain("again", Calls());
    }

    [Fact]
    public void InitGuiLoadsTheGuiOnce()
    {
        Start();
        GameManager.Instance.InitGui();
        GameManager.Instance.InitGui();
        Assert.Single(Engine.Roots, o => o.name == "GUI");
    }
}
