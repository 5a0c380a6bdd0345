/*
 * Links a player object to its data asset and the property components it owns.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStats : MonoBehaviour
{
    //角色数据
    [Header("PUBLIC")]
    public CharacterData_SO characterData;

    //资产数据
    [Header("PROPERTY")]
    public List<PropertyStats> propertyList;

}
