/*
 * Marks its GameObject to survive scene loads, starting from its first Start call.
 */
using UnityEngine;

public class DontDestory : MonoBehaviour
{
    private void Start()
    {
        DontDestroyOnLoad(this);
    }
}
