using UnityEngine;

[CreateAssetMenu(fileName = "New Data", menuName = "Property Stats/Datas")]
public class PropertyData_SO : ScriptableObject
{
    [Header("Property")]
    public int id;
    /// <summary>
    /// Name and description hold integer IDs, not text.
    /// </summary>
    public int name;

	//0：商店 ，1：可激活产出的商场，2：可激活提升幸福的商场，3 可有效提高人格适应度的工作场所,4 NPC或可开启支线任务道具,5 增幅器，6 减少金币消耗的道具
	public int type;  

    public int description;  //物品描述ID
    public int buyPrice;  //物品买入价格
    public int sellPrice; //物品卖出价格

    public int createValueSpeed;  //产出货币的速度/6
    public int priceValueChangeSpeed;  //物品升值速度

    public int Happiness;
}
