/*
 * Keeps the camera at a fixed offset from a target, measured once in Start, and moves it there in
 * FixedUpdate either smoothly or at once. While shake is positive, it adds a decaying random
 * jitter. A static accessor finds the component on the object named "Main Camera" on first use.
 */
using UnityEngine;
using UnityEngine.TextCore;

public class CameraFollow : MonoBehaviour

{
    private static CameraFollow _instance;

    public float smoothing = 5f;
    public bool isLerp = true;
    public float shake = 0;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1f;
    public GameObject Cylider;

    public static CameraFollow Instance
    {
        get
        {
            // The result is cached only once found; while no matching object or component exists,
            // each call searches again and may return null.
            if (_instance == null)
            {
                GameObject gameObj = GameObject.Find("Main Camera");
                //找不到就返回空
                if (gameObj == null)
                {
                    return null;
                }
                
                _instance = gameObj.GetComponent<CameraFollow>();
            }
            return _instance;
        }
    }


    public Transform target;            //靠近的目标  如果有多个目标则可以使靠近点在多个目标的中心     工具:空物体

    private Vector3 offset;             //偏移量        目标位置减去相机位置

    private void Start()
    {
        //要更新偏移量  
        offset = transform.position - target.position;
    }

    private void FixedUpdate()   //FixedUpdate  每隔0.02秒调用一次  
    {
      
        //把物体的位置赋值给相机        重新计算偏移量      
        Vector3 targetCamPos = target.position + offset;   

        if (isLerp)
        {
            // In FixedUpdate, Time.deltaTime gives the fixed step, so with smoothing 5 and a 0.02
            // s step the camera covers 10% of the remaining gap each step.
            transform.position = Vector3.Lerp(transform.position, targetCamPos, smoothing * Time.deltaTime);

        }
        else
        {
            transform.position = targetCamPos ;    //世界空间
        }
        
        // shake counts down in seconds scaled by decreaseFactor; shake 0.5 with factor 1 lasts
        // about 25 steps, each placing the camera at the target point plus a random offset of up
        // to shakeAmount.
        if (shake > 0)
        {
            transform.localPosition = targetCamPos + Random.insideUnitSphere * shakeAmount;
            shake -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shake = 0;
        }
    }
}
