using System.Collections.Generic;
using UnityEngine;
namespace IXNELIA
{
    /// <summary>
    /// 目标管理
    /// </summary>
    public class TargetsContorller : Singleton<TargetsContorller>
    {
        public List<Transform> targets=new List<Transform>();

        // Start is called before the first frame update
        void Start()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                targets.Add(transform.GetChild(i));
            }
        }



    }
}
