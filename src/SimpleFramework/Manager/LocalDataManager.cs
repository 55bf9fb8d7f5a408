using System;
using System.IO;
using LitJson;

namespace SimpleFramework.Manager
{
    public class GameData
    {
        public string luaSaveData = string.Empty;
    }

    public class LocalDataManager
    {
        public GameData gameData = new GameData();

        private string SaveFile { get { return Util.DataPath + "LocalData.json"; } }

        /// <summary>
        /// A missing or unreadable save file gives empty data.
        /// </summary>
        public void InitLocalDataManagerAndLoad()
        {
            try
            {
                gameData = JsonMapper.ToObject<GameData>(File.ReadAllText(SaveFile)) ?? new GameData();
            }
            catch (Exception)
            {
                gameData = new GameData();
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Util.DataPath);
            File.WriteAllText(SaveFile, JsonMapper.ToJson(gameData));
        }
    }
}
