luanet.load_assembly("Assembly-CSharp")
local CSGameManager = luanet.import_type("SimpleFramework.Manager.GameManager")

GameManager = {}

function GameManager.LuaScriptPanel()
	return "Main"
end

-- The save holds "platformType|account|token" once an account has entered the game.
function GameManager.OnInitOK(go)
	local platformType = string.match(CSGameManager.Instance:GetLuaSaveData() or "", "^(%d+)|")
	CSGameManager.Instance:OnLuaDataCheck(platformType ~= nil, tonumber(platformType) or 0)
end

function GameManager.EnterGame(platformType, account, token, extra)
	CSGameManager.Instance:Save(string.format("%d|%s|%s", platformType, account, token))
	CSGameManager.Instance:OnLuaStart()
end
