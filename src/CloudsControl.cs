/*
 * Slides clouds at set units per second along their local x and z axes, keeping height fixed.
 */
using UnityEngine;

public class CloudsControl : MonoBehaviour
{
    [Range(-10, 10)]
    public float cloudsMoveSpeed_x;
    [Range(-10, 10)]
    public float cloudsMoveSpeed_z;

    private void Update()
    {
        //相机视角内的云动起来
        gameObject.transform.Translate(cloudsMoveSpeed_x * Time.deltaTime, 0, cloudsMoveSpeed_z * Time.deltaTime);
    }
}
