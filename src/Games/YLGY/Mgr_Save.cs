/*
 * Stores gm.data in PlayerPrefs as JsonUtility JSON under a single key. Save only marks the data
 * dirty; Update then starts SaveAsync when the data is dirty and no save is running, so many Save
 * calls between writes collapse into one write. SaveInstance writes immediately, and DeleteSave or
 * DeleteSaveStatic remove the key. LoadSaveData reports whether usable data was restored.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class Mgr_Save : MgrBase
    {
        public const string Key = "SaveData";

        #region 字段 + 属性

        public bool isDirty { get; set; }
        public bool isSaveing { get; set; }

        #endregion

        #region 消息函数 + 方法

        public override void Init()
        {
        }

        /// <summary>
        /// 读取存档
        /// </summary>
        public bool LoadSaveData()
        {
            // Returns false with no stored key or when the JSON fails to parse; on failure gm.data
            // keeps its current value and isDirty makes the next Update overwrite the bad save
            // with it.
            if (PlayerPrefs.HasKey(Key))
            {
                var json = PlayerPrefs.GetString(Key);
                try
                {
                    gm.data = JsonUtility.FromJson<GameData>(json);
                    Debug.Log("读取存档成功:" + json);
                    return true;
                }
                catch (Exception e)
                {
                    isDirty = true;
                    Debug.LogError($"json 反序列化错误,重开存档:" + json);
                    Debug.LogException(e);
                }
            }

            return false;
        }

        public override void Update()
        {
            if (isDirty && !isSaveing)
            {
                SaveAsync();
            }
        }

        /// <summary>
        /// 数据被污染，稍后保存存档
        /// </summary>
        public void Save()
        {
            isDirty = true;
        }

        /// <summary>
        /// 异步保存数据
        /// </summary>
        public async void SaveAsync()
        {
            // isSaveing stops Update from starting another save while this one waits; since the
            // write runs after the yield, changes made during the yield are included before
            // isDirty is cleared.
            isSaveing = true;
            await Task.Yield();
            SaveInstance();
            isSaveing = false;
            isDirty = false;
        }

        /// <summary>
        /// 直接保存数据
        /// </summary>
        public void SaveInstance()
        {
            // Bypasses the dirty flag and writes and flushes at once.
            PlayerPrefs.SetString(Key, JsonUtility.ToJson(gm.data));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 删除存档
        /// </summary>
        public void DeleteSave()
        {
            DeleteSaveStatic();
        }

        /// <summary>
        /// Static so a save can be removed without a manager instance; the log shows true when the
        /// key is gone.
        /// </summary>
        public static void DeleteSaveStatic()
        {
            PlayerPrefs.DeleteKey(Key);
            PlayerPrefs.Save();
            Debug.Log($"删除存档:{!PlayerPrefs.HasKey(Key)}");
        }

        #endregion
    }
}
