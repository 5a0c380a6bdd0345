/*
 * Spins its object at set degrees per second around its local x and y axes; a speed of 10 gives
 * one full turn in 36 seconds.
 */
using UnityEngine;

public class SunControl : MonoBehaviour
{
    [Range(-10, 10)]
    public float sunRotationSpeed_x;//太阳移动速度
    [Range(-10, 10)]
    public float sunRotationSpeed_y;//太阳移动速度

    private void Update()
    {
        gameObject.transform.Rotate(sunRotationSpeed_x * Time.deltaTime, sunRotationSpeed_y * Time.deltaTime, 0);//旋转
    }
}
