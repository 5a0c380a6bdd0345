/*
 * Keeps a singleton that survives scene loads and grants coins after a rewarded ad. PowerReward
 * starts a coroutine that asks Example to load an ad once per second until its rewardAd is set. It
 * then shows the ad and registers a listener on OnAdOverEvent. When that event fires, the listener
 * clears the event's listeners and adds 999 coins to the player's character data.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace IXNELIA
{
    public class GameFacade : MonoBehaviour
    {
        public static GameFacade _instance;
        public static GameFacade Instance
        {
            get
            {
                return _instance;
            }
        }
        
        private void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

        public void PowerReward()
        {
            StartCoroutine("OnPowerClickI");
        }
        IEnumerator OnPowerClickI()
        {
            int i = 0;
            do
            {
                i++;
                Example.Instance.LoadRewardAd();
                Debug.Log("加载视频中" + i);
                yield return new WaitForSeconds(1f);
            } while (Example.Instance.rewardAd == null);
            yield return new WaitForSeconds(0.02f);
            Example.Instance.ShowRewardAd();
            Debug.Log("ShowRewardAd执行完毕"+i);
            Example.Instance.OnAdOverEvent.AddListener(() =>
            {
                Example.Instance.OnAdOverEvent.RemoveAllListeners();
                GameManager.Instance.playerStats.characterData.Coin+=999;
            });
        }
    }
}
