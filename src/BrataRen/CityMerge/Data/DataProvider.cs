using System;
using System.Collections.Generic;
using System.IO;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// Keeps the player's data as JSON under Application.persistentDataPath: read when the provider
    /// is made, written by PersistPlayerData, by a saving SetString and by the faster crate save.
    /// Game data is read from the Resources folder.
    /// </summary>
    public class DataProvider : IDataStore, IWDataStore
    {
        public class PlayerData
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
            /// <summary>
            /// The mystery box claim time per world, in UTC.
            /// </summary>
            public Dictionary<WorldType, DateTime> mysteryBoxTimes = new Dictionary<WorldType, DateTime>();
            public float fasterCrateRemainingTime;
        }

        private readonly string path = Path.Combine(Application.persistentDataPath, "player_data.json");
        private readonly PlayerData playerData;

        public DataProvider()
        {
            playerData = File.Exists(path) ? JsonConvert.DeserializeObject<PlayerData>(File.ReadAllText(path)) : new PlayerData();
        }

        public bool HasKey(string key)
        {
            return playerData.strings.ContainsKey(key);
        }

        public string GetString(string key, string defaultValue)
        {
            string value;
            return playerData.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetString(string key, string value, bool save)
        {
            playerData.strings[key] = value;
            if (save)
            {
                PersistPlayerData();
            }
        }

        /// <summary>
        /// A world with no stored claim gives DateTime.MinValue.
        /// </summary>
        public DateTime GetPlayerMysteryBoxTime(WorldType worldType)
        {
            DateTime time;
            return playerData.mysteryBoxTimes.TryGetValue(worldType, out time) ? time : DateTime.MinValue;
        }

        public void SetPlayerMysteryBoxTime(DateTime time, WorldType worldType)
        {
            playerData.mysteryBoxTimes[worldType] = time.ToUniversalTime();
        }

        public float GetFasterCrateRemainigTime()
        {
            return playerData.fasterCrateRemainingTime;
        }

        public void SaveFasterCrateRemainingTime(float remainingTime)
        {
            playerData.fasterCrateRemainingTime = remainingTime;
            PersistPlayerData();
        }

        public void PersistPlayerData()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(playerData));
        }

        /// <summary>
        /// Reads the JSON resource at the path; defaultValue when there is none.
        /// </summary>
        public T GetSingleData<T>(string resourcePath, T defaultValue)
        {
            TextAsset asset = Resources.Load<TextAsset>(resourcePath);
            return asset ? JsonConvert.DeserializeObject<T>(asset.text) : defaultValue;
        }
    }
}
