/*
 * Switches stages by swapping a prefab under gameSceneList behind a fade. LoadScene fades out,
 * saves player data, destroys the current stage's children and waits one second. It then
 * instantiates the Resources prefab "GameScene/GameScene" plus the name (for example, "3" gives
 * GameScene3), restarts the player and fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace IXNELIA
{
    public class SceneController : Singleton<SceneController>
    {

        public SceneFader sceneFaderPrefabs;
        public Transform gameSceneList;
        SceneFader fade;

        protected override void Awake()
        {
            base.Awake();
            fade = Instantiate(sceneFaderPrefabs);
            DontDestroyOnLoad(this);
        }
        public void LoadNextScene(string starName)
        {
            StartCoroutine(LoadScene(starName));
        }
        IEnumerator LoadScene(string scene)
        {
            yield return StartCoroutine(fade.FadeOut(0.2f,scene));
            SaveManager.Instance.SavePlayerData();

            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // stable during this loop.
            for (int i = 0; i < gameSceneList.childCount; i++)
            {
                Destroy(gameSceneList.GetChild(i).gameObject);
            }
            yield return new WaitForSeconds(1);
            Instantiate(Resources.Load("GameScene/GameScene"+ scene) as GameObject).transform.SetParent(gameSceneList);
            
            PlayerContorller.Instance.StartGame();
  
            yield return StartCoroutine(fade.FadeIn(0.2f));
        }
    }
}
