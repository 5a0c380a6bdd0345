/*
 * Scores a landing on a target and removes that target. When a collider tagged topPoint first
 * enters, Next grades the hit by its distance from the target's centre against the target's x
 * scale. It animates the reward text, adds 20, 10 or 1 coin and clears the player's Miss flag
 * before DiePD runs. It then briefly freezes the player, spawns an effect under the stage root,
 * drops the target from TargetsContorller.targets, and fades and destroys it. A target marked End
 * also calls EndGame.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace IXNELIA
{

    /// <summary>
    /// 用于挂载在目标物上
    /// </summary>
    public class TargetEntity : MonoBehaviour
    {
        public TargetEntityEnum targetEntityEnum;


        public GameObject rewardText;


        /// <summary>
        /// Set in Next so that later trigger entries are ignored while the target fades out over
        /// 1.5 s.
        /// </summary>
        private bool isDie = false;
        void OnTriggerEnter(Collider other)
        {

            if (other.tag == "topPoint" && isDie == false)
            {
                int newScale = UnityEngine.Random.Range(4, 9);
                int height = UnityEngine.Random.Range(28, 50);
                int xPos = UnityEngine.Random.Range(-3, 3);
                Vector3 pos = new Vector3(transform.position.x, transform.position.y+newScale, xPos);

                // Full 3D distance between the two centres, compared below against the target's x
                // scale.
                float dis = (transform.position - other.transform.position).magnitude;

                // The effect spawns at the contact point's y and z, with x fixed at 0.
                Vector3 disPos=new Vector3(0,other.transform.position.y, other.transform.position.z);
                Next(disPos, dis);

                CameraFollow.Instance.shake = 0.2f;


                // The End check runs after scoring, so the last target still pays its coins.
                if (targetEntityEnum==TargetEntityEnum.End)
                {
                    PlayerContorller.Instance.EndGame();
                }
            }
        }




        private void Next(Vector3 pos, float dis)
        {
            PlayerContorller.Instance.Miss = false;
            rewardText.SetActive(true);
            Debug.Log("TargetEntityDIS:" + dis);
            //靶心
            if (dis <= transform.localScale.x * 0.35f)
            {
                PlayerContorller.Instance.Miss = false;
                Debug.LogError("命中靶心");
                rewardText.GetComponent<TextMesh>().text = "完美！+" + 20;
                // The text pops to 0.2 scale over 0.2 s and shrinks to zero over 0.8 s while its
                // material fades in and out.
                rewardText.transform.DOScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f).OnComplete(() => 
                {
                    rewardText.transform.DOScale(new Vector3(0, 0, 0), 0.8f);
                });
               rewardText.transform.GetComponent<Renderer>().material.DOFade(1f, 0.4f).OnComplete(() => { rewardText.transform.GetComponent<Renderer>().material.DOFade(0, 0.5f); });
                GameManager.Instance.playerStats.characterData.Coin+=20;
            }
            else if (dis <= transform.localScale.x)
            {
                PlayerContorller.Instance.Miss = false;
                Debug.LogError("成功命中");
                rewardText.GetComponent<TextMesh>().text = "精准！+" + 10;
                // Only the two lower grades set a colour; the bullseye branch leaves the text
                // colour unchanged.
                rewardText.GetComponent<TextMesh>().color = new Color(132f / 255f, 229f / 255f, 156f / 255f, 1);
                rewardText.transform.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 0.2f).OnComplete(() =>
                {
                    rewardText.transform.DOScale(new Vector3(0, 0, 0), 0.8f);
                });
                rewardText.transform.GetComponent<Renderer>().material.DOFade(1f, 0.4f).OnComplete(() => { rewardText.transform.GetComponent<Renderer>().material.DOFade(0, 0.3f); });
                GameManager.Instance.playerStats.characterData.Coin+=10;
            }
            else
            {
                PlayerContorller.Instance.Miss = false;
                Debug.LogError("危险命中");
                rewardText.GetComponent<TextMesh>().text = "危险！+" + 1;
                rewardText.GetComponent<TextMesh>().color = new Color(0, 229f / 255f, 156f / 255f, 1);
                rewardText.transform.DOScale(new Vector3(0.05f, 0.05f, 0.05f), 0.2f).OnComplete(() =>
                {
                    rewardText.transform.DOScale(new Vector3(0, 0, 0), 0.8f);
                });
                rewardText.transform.GetComponent<Renderer>().material.DOFade(1f, 0.4f).OnComplete(() => { rewardText.transform.GetComponent<Renderer>().material.DOFade(0, 0.3f); });
                GameManager.Instance.playerStats.characterData.Coin+=1;
            }


            //粒子特效
            PlayerContorller.Instance.P_Rig();
            // Parented to the stage root so that SceneController destroys the effect along with
            // the stage.
            GameObject vfx = Instantiate(Resources.Load("Prefabs/resPf") as GameObject, pos, Quaternion.identity);
            vfx.transform.SetParent(SceneController.Instance.gameSceneList);

            //碰撞体消除
            isDie = true;
            // Removing the target before the fade lets the next AutoUp aim at the following target
            // at once.
            TargetsContorller.Instance.targets.Remove(this.transform);
            transform.GetComponent<Renderer>().material.DOFade(0f,1.5f).OnComplete(()=> 
            {
                Destroy(gameObject);
            });
        }




        private void CreateTargetEntity(Vector3 pos, int scale)
        {
            // Spawns a target turned 90 degrees about y with a uniform scale and, like a hit,
            // freezes the player and clears Miss.
            GameObject vfx = Instantiate(Resources.Load("Prefabs/TargetEntity") as GameObject, pos, Quaternion.Euler(new Vector3(0, 90, 0)));
            vfx.transform.localScale = new Vector3(scale, scale, scale);
            PlayerContorller.Instance.P_Rig();
            PlayerContorller.Instance.Miss = false;
        }
    }
}
