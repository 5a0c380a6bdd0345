/*
 * Names two values in IXNELIA: idle is 0 and jump is 1.
 */
namespace IXNELIA
{
    public enum PlayerState
    {
        idle,
        jump
    }
}
