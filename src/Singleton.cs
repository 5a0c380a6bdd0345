/*
 * Base class giving each subclass one static instance: the first to wake claims it, later copies
 * destroy their GameObject, and the slot is cleared when its owner is destroyed.
 */
using UnityEngine;
using UnityEngine.Rendering;

//继承该类的类都变成单例对象
public class Singleton<T> : MonoBehaviour where T:Singleton<T>  //T必须继承该类的对象
{
    private static T instance;
    public static T Instance
    {
        get { return instance; }
    }
    /// <summary>
    /// Overrides must call this first so duplicates are removed before their own setup.
    /// </summary>
    protected virtual void Awake()
    {
        if (Instance!=null)        //不是最开始的对象
        {
            Destroy(gameObject);
            return;
        }
        instance = (T)this;     //把传入的对象赋值给instance，使得继承了该类的对象序列化为单例
    }
    public static bool IsInitialized
    {
        get { return instance != null; }
    }

    protected virtual void OnDestroy()  //销毁
    {
        if (instance == this)
        {
            instance = null;
        }
    }

}
