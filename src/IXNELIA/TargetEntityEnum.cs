/*
 * Two target kinds: Normal is 0 and End is 1; the host places one of each in every stage.
 */
namespace IXNELIA
{
    public enum TargetEntityEnum
    {
        Normal,
        End      //阶段终点，命中后推送问题
    }
}
