using UnityEngine;

/// <summary>
/// Keeps the player's data asset (coins, happiness, stage, answers) across runs in PlayerPrefs,
/// keyed by the asset's name.
/// </summary>
public class SaveManager : Singleton<SaveManager>
{
    public void SavePlayerData()
    {
        CharacterData_SO data = GameManager.Instance.playerStats.characterData;
        PlayerPrefs.SetString(data.name, JsonUtility.ToJson(data));
        PlayerPrefs.Save();
    }

    //没有存档时保持原数据
    public void LoadPlayerData()
    {
        CharacterData_SO data = GameManager.Instance.playerStats.characterData;
        if (PlayerPrefs.HasKey(data.name))
        {
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(data.name), data);
        }
    }
}
