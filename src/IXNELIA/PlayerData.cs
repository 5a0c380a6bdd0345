namespace IXNELIA
{
    public class PlayerData
    {
        //生命
        public int hp { get; set; }

        //能量
        public int energy { get; set; }


        //游戏进度
        public int gameProgress { get; set; }

        /// <summary>
        /// 最大高度
        /// </summary>
        public int hight { get; set; }
        /// <summary>
        /// 金钱
        /// </summary>
        public int property { get; set; }

        //背包
        public int inventory { get; set; }
    }
}
