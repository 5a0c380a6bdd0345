/*
 * Drifts its object along its own local axes at constant speeds in units per second; an x speed of
 * 2 moves it 2 units each second at any frame rate.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    [Range(-10, 10)]
    public float cameraMoveSpeed_x;   //相机移动速度
    [Range(-10, 10)]
    public float cameraMoveSpeed_y;   //相机移动速度
    [Range(-10, 10)]
    public float cameraMoveSpeed_z;   //相机移动速度

    private void Update()
    {
        //叭gameobjet的那一坨东西移动的脚本
        gameObject.transform.Translate(cameraMoveSpeed_x * Time.deltaTime, cameraMoveSpeed_y * Time.deltaTime, cameraMoveSpeed_z * Time.deltaTime);
    }
}
