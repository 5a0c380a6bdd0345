/*
 * Per-item component pairing a template asset with the item's own data and its purchase time.
 */
using UnityEngine;

public class PropertyStats : MonoBehaviour
{
    [Header("PUBLIC")]
    public PropertyData_SO templateData;  //物品索引，便于调用

    public PropertyData_SO propertyData;  //物品原型


    [Header("Attribute")]
    public string buyTime;     //物品购入时间
}
