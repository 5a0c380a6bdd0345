/*
 * Drives the player's charge-and-launch jump and the landing, death and restart flow around it.
 * While jumpButton is held, AutomaticMode grows upForceMf to about 3 and mirrors it on the light
 * and the slider. Jump then calls AutoUp, which pushes the Rigidbody toward the first entry of
 * TargetsContorller.targets and schedules Insert half a second later. Insert sets Miss, blocks
 * launches for 0.2 s and runs DiePD at 0.6 s; a TargetEntity hit clears Miss in between, and
 * otherwise the die panel opens. StartGame and EndGame load or save player data and move the
 * player to the StartPoint or EndPoint object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace IXNELIA
{
    public class PlayerContorller : Singleton<PlayerContorller>
    {
        public CharacterStats playerData;
        public Transform targetEntity;
        PlayerState playerState;
        Rigidbody playerRig;
        Animator playerAni;
        public ParticleSystem ps;
        AnimatorStateInfo animatorInfo;
        /// <summary>
        /// Insert clears this and CanUpS restores it 0.2 s later; while it is false, Jump and the
        /// mouse release skip the launch.
        /// </summary>
        bool CanUp=true;


        public float upForce;
        public float upForceMf;
        public  float playerEffectTime;
        public AudioClip[] storeAudio;
        public AudioClip[] playerAudio;
        public AudioClip xuliAudio;
        AudioSource audioSource;
        public Text storeRewardText;
        public Text hightText;
        public int storeReward;
        public GameObject diePanel;
        public string[] strs;
        public string[] nameStrs;
        public AudioClip[] auds;
        public AudioSource talkaudioSource;
        public int diaHight;
        public bool hasdiaHight;
        public GameObject rewardEntity;
        public ButtonPress jumpButton;
        public Light light;
        public Slider slider;


        /// <summary>
        /// When false, Update stops charging and dimming the light; RolePause clears it before
        /// opening dialogue.
        /// </summary>
        public bool canCol = true;

        /// <summary>
        /// AutoUp and Insert set this to true and a TargetEntity hit clears it; DiePD reads it to
        /// decide whether the player dies.
        /// </summary>
        public bool Miss = false;
        bool isDie;
        public void Init()
        {
            Singleton<GameManager>.Instance.RigisterPlayer(playerData);
        }
        
        void Start()
        {
            playerRig = GetComponent<Rigidbody>();
            playerAni = GetComponent<Animator>();
            audioSource = GetComponent<AudioSource>();
            Init();
        }
        void Update()
        {
            if (isDie == false && canCol == true)
            {
                
                // The light dims at 3 units per second only while no charge is building; for
                // example, it falls from 2 to 0 in about 0.67 s.
                if (light.intensity>0 && upForceMf==0)
                {
                    light.intensity -= Time.deltaTime * 3;
                }
                AutomaticMode();
            }


            
            // Shows height to one decimal, so 12.345 becomes 12.3, and it keeps updating after
            // death.
            this.hightText.text = (transform.position.y).ToString("F1");
            
        }



        /// <summary>
        /// 主动控球 上飞方案
        /// </summary>
        private void ActiveControlMode()
        {
            // Mouse-driven variant: a press shows the aiming point and, mid-jump, lands early
            // through Insert. Holding charges upForceMf and fades the point in. Release launches
            // with Up if CanUp allows, then resets the charge.
            this.storeRewardText.text = Singleton<GameManager>.Instance.playerStats.characterData.Coin.ToString();

            if (Input.GetMouseButtonDown(0))
            {
                if (playerState == PlayerState.jump)
                {
                    Insert();
                }

                SkillContorller.Instance.skillPoint.gameObject.SetActive(true);
             
            }
            if (Input.GetMouseButtonUp(0))
            {


                if (CanUp)
                {
                    Up();
                }
                upForceMf = 0;
                SkillContorller.Instance.skillPoint.GetComponent<SpriteRenderer>().DOFade(0f, 0);
                SkillContorller.Instance.skillPoint.gameObject.SetActive(false);
            }
            if (Input.GetMouseButton(0))
            {
                // The charge grows by elapsed time, so a one-second hold gives about 1; the check
                // comes before the add, so it can slightly exceed 3.
                if (upForceMf <= 3)
                {
                    upForceMf += Time.deltaTime;
                }
                // A zero-length DOFade sets the point's alpha straight to the current charge.
                SkillContorller.Instance.skillPoint.GetComponent<SpriteRenderer>().DOFade(upForceMf, 0);
            }
        }

        /// <summary>
        /// 被动控球 下坠
        /// </summary>
        private void AutomaticMode()
        {
            this.storeRewardText.text = Singleton<GameManager>.Instance.playerStats.characterData.Coin.ToString();
            if (jumpButton.isPressed)
            {
                if (upForceMf <= 3)
                {
                    // The light takes the charge from before this frame's increment and the slider
                    // takes it from after.
                    light.intensity = upForceMf;
                    upForceMf += Time.deltaTime;
                    slider.value = upForceMf;
                }
            }
        }
        /// <summary>
        /// Shows the charge slider and plays the charging clip on the player's own AudioSource.
        /// </summary>
        public void Storage()
        {
            slider.gameObject.SetActive(true);
            audioSource.clip = xuliAudio;

            audioSource.Play();

        }


        /// <summary>
        /// The launch happens only if CanUp allows it, and the charge reset must come after AutoUp
        /// because the force reads upForceMf.
        /// </summary>
        public void Jump()
        {
            slider.gameObject.SetActive(false);
            playerAni.SetBool("isJumping", true);
            if (CanUp)
            {
                AutoUp();
            }
            upForceMf = 0;
            SkillContorller.Instance.skillPoint.GetComponent<SpriteRenderer>().DOFade(0f, 0);

            SkillContorller.Instance.skillPoint.transform.gameObject.SetActive(false);
        }
        
        
        public void AutoUp()
        {
            Miss = true;
            playerState = PlayerState.jump;
            // Animation speed is the inverse of the charge, so a charge of 2 plays JumpStart at
            // half speed; it is applied only when the animator reports that state.
            float time = 1 / upForceMf;
            playerAni.SetTrigger("Jump");
            animatorInfo = playerAni.GetCurrentAnimatorStateInfo(0);
            if (animatorInfo.IsName("JumpStart"))
            {
                playerAni.speed = time;
            }
            Debug.Log("PlayerAddForceUP:" + upForce.ToString());
            
            
            UpAddForceAuto();
            if (playerAudio.Length > 0)
            {
                audioSource.clip = playerAudio[UnityEngine.Random.Range(0, playerAudio.Length)];
                audioSource.Play();
            }
            // Ends the jump half a second after launch wherever the player is, which starts the
            // 0.6 s death check.
            Invoke("Insert", 0.5f);


        }
        /// <summary>
        /// Works like AutoUp but aims with the skill point, and it neither sets Miss nor schedules
        /// Insert.
        /// </summary>
        public void Up()
        {
            playerState = PlayerState.jump;
            float time = 1 / upForceMf;
            playerAni.SetTrigger("Jump");
            animatorInfo = playerAni.GetCurrentAnimatorStateInfo(0);
            if (animatorInfo.IsName("JumpStart"))
            {
                playerAni.speed = time;
            }
               
            Debug.Log("PlayerAddForceUP:" + upForce.ToString());
            UpAddForce();
            if (playerAudio.Length > 0)
            {
                audioSource.clip = playerAudio[UnityEngine.Random.Range(0, playerAudio.Length)];
                audioSource.Play();
            }


        }
        public void UpAddForceAuto()
        {
            // Aims at the first remaining target, and a hit target removes itself from this list.
            targetEntity = TargetsContorller.Instance.targets[0];
            // The forward force is the vertical force times the target's z offset over its y
            // offset; with upForce 100, a charge of 2, and a target 5 ahead and 10 above, forceZ =
            // 0.5 * 200 = 100.
            float forceZ = ((this.targetEntity.position.z - transform.position.z) / (this.targetEntity.position.y - transform.position.y)) * (upForce * upForceMf);
            Debug.Log("PlayerAddForceX~~~:" + forceZ.ToString());
            playerRig.AddForce(new Vector3(0, upForce * upForceMf, forceZ));
        }

        public void UpAddForce()
        {
            // Uses the same ratio, taken from skillPointTLocal to skillPoint, so the pointer's
            // tilt sets the forward push.
            float forceZ = ((SkillContorller.Instance.skillPoint.position.z - SkillContorller.Instance.skillPointTLocal.position.z) / (SkillContorller.Instance.skillPoint.position.y - SkillContorller.Instance.skillPointTLocal.position.y)) *
                (upForce * upForceMf);

            Debug.Log(forceZ);
            playerRig.AddForce(new Vector3(0, upForce * upForceMf, forceZ));
        }
        public void Down()
        {
        }
        /// <summary>
        /// Ends a jump: returns to idle, plays the landing effect after playerEffectTime, allows
        /// launches again after 0.2 s, and runs DiePD after 0.6 s.
        /// </summary>
        public void Insert()
        {
            Miss = true;
            CanUp = false;
            Debug.Log("PlayerInsert:");
            playerAni.SetTrigger("EndJump");
            playerState = PlayerState.idle;
            Invoke("PlayerEffect", playerEffectTime);
            Invoke("CanUpS", 0.2f);
            Invoke("DiePD", 0.6f);

        }
        public void CanUpS()
        {
            CanUp = true;
        }
        public void PlayerEffect()
        {
            ps.Play();
            // Integer Random.Range excludes its upper bound, so any clip index from 0 to Length-1
            // can be chosen.
            ps.transform.gameObject.GetComponent<AudioSource>().clip = storeAudio[UnityEngine.Random.Range(0, storeAudio.Length)];
            ps.transform.gameObject.GetComponent<AudioSource>().Play();
        }

        /// <summary>
        /// Makes the body kinematic for 0.1 s, then S_Rig restores physics; TargetEntity calls this
        /// on a hit.
        /// </summary>
        public void P_Rig()
        {
            playerRig.isKinematic = true;
            Invoke("S_Rig", 0.1f);
        }
        public void S_Rig()
        {
            playerRig.isKinematic = false;
        }
        /// <summary>
        /// The player dies only if no target cleared Miss within 0.6 s of Insert.
        /// </summary>
        private void DiePD()
        {
            Debug.Log("MissBOOL:" + Miss);
            if (Miss)
            {
                isDie=true;
                diePanel.SetActive(true);
            }
        }
        /// <summary>
        /// Hides the die panel and reloads the stage stored in the character data through
        /// SceneController.
        /// </summary>
        public void BeReborn()
        {
            isDie = false;
            diePanel.SetActive(false);
            SceneController.Instance.LoadNextScene(Singleton<GameManager>.Instance.playerStats.characterData.stage.ToString());
        }

    

        private void RolePause()
        {
            canCol = false;
            Interact();
        }
        private void Interact()
        {
            DialogueSystem.Instance.AddNewDialogue(strs, auds, talkaudioSource, nameStrs);

            DialogueSystem.Instance.CreatDialogue();

        }
        /// <summary>
        /// SceneController calls this after instantiating a stage, and the name lookup needs a
        /// StartPoint object in that stage.
        /// </summary>
        public void StartGame()
        {
            playerAni.SetBool("isJumping", false);
            jumpButton.gameObject.SetActive(true);

            SaveManager.Instance.LoadPlayerData();
            this.transform.position = GameObject.Find("StartPoint").transform.position;
            
        }
        /// <summary>
        /// Saves before moving to EndPoint and then asks GameManager for test questions; an End
        /// target calls this.
        /// </summary>
        public void EndGame()
        {
            playerAni.SetBool("isJumping", false);
            jumpButton.gameObject.SetActive(false);

            SaveManager.Instance.SavePlayerData();
            
            this.transform.position = GameObject.Find("EndPoint").transform.position;
            GameManager.Instance.PushTestQuestions();
        }
    }
}
