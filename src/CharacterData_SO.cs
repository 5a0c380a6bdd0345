/*
 * Asset holding the player's coins, happiness and test progress; personalityList gathers answers
 * as "stage,A^" or "stage,B^" entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Data", menuName = "Character Stats/Datas")]
public class CharacterData_SO : ScriptableObject
{
    [Header("Player")]
    public int Coin;   //玩家货币

    public int currentHappiness; //当前幸福点
    public int MaxHappiness;   //最大幸福点

    public int stage;   //阶段，对应28个测试人格的问题

    public string personalityList;   //测试问题的结果
}
