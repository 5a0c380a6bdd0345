// Stand-in for the reward-ad SDK's Example script. There is no ad network here: an ad loads at
// once, plays for adSeconds of game time, then OnAdOverEvent fires once and the ad is used up.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Example : MonoBehaviour
{
    public static Example Instance;
    public float adSeconds = 3;
    public object rewardAd;
    public UnityEvent OnAdOverEvent = new UnityEvent();

    void Awake()
    {
        Instance = this;
    }

    public void LoadRewardAd()
    {
        rewardAd ??= new object();
    }

    public void ShowRewardAd()
    {
        if (rewardAd != null) StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        yield return new WaitForSeconds(adSeconds);
        rewardAd = null;
        OnAdOverEvent.Invoke();
    }
}
