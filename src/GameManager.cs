/*
 * A persistent singleton runs the 28-question personality test. PushTestQuestions shows the
 * question and the A/B images for the current stage. A button click appends the answer to the
 * player's data asset and fades the panel out, then the stage advances and the scene named after
 * the new stage loads. After the last stage, the answers are scored into a four-letter type and
 * shown with its characteristics and occupations, and progress resets to stage 1. RigisterPlayer
 * links the player and loads the scene for its saved stage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IXNELIA;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : Singleton<GameManager>
{

    public static float gameSpeed = 1f;

    [Header("Besic Setting")]
    public int Scence;           //阶段，对应28个测试人格的问题

    
    public CharacterStats playerStats;

    [Header("Plot Setting")]
    public bool backPlot;        //返回阶段

    [Header("TS Setting")]
    public string[] tsText;      //提示文本

    [Header("Questions Setting")]
    public string[] questions;     //问题列表
    public Transform questionPanel;   
    public Transform PersonalitysPanel;    //人格预览界面
    public Button buttonA;
    public Button buttonB;
    private Sprite spriteA;   //AB选项图片
    private Sprite spriteB;

    //------------人格测试-------------
    public string test = "1,A^2,A^3,A^4,A^5,A^6,A^7,A^8,A^9,A^10,A^11,A^12,A^13,A^14,A^15,A^16,A^17,A^18,A^19,A^20,A^21,A^22,A^23,A^24,A^25,A^26,A^27,A^28,A^";

    public Dictionary<string, string> testDic = new Dictionary<string, string>();



    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        questionPanel.gameObject.SetActive(false);    //先隐藏问题界面

        // Relies on the panel's child order: child 2 is the question text, and children 3 and 4
        // are the A and B buttons.
        buttonA = questionPanel.GetChild(3).GetComponent<Button>();
        buttonA.onClick.AddListener(QuestionsAClick);

        buttonB = questionPanel.GetChild(4).GetComponent<Button>();
        buttonB.onClick.AddListener(QuestionsBClick);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
           
            PersonalitysPanel.gameObject.SetActive(true);

            // test holds 28 answers, all A, in the stored format, which scores as ENFJ; like the
            // last-stage branch of FadeIn, this also resets the player's progress.
            string personalitys = PersonalityTest(test);
            // The JSON is reparsed on each call, and a type absent from it makes the indexer
            // throw.
            string[] personalitysAttr = JsonParse.ParseAttributeJson()[personalitys];
            PersonalitysPanel.GetChild(1).GetComponent<Text>().text = "人格类型：" + personalitys;
            PersonalitysPanel.GetChild(2).GetComponent<Text>().text = "人格特征" + personalitysAttr[0];
            PersonalitysPanel.GetChild(3).GetComponent<Text>().text = "适合的职业" + personalitysAttr[1];

            playerStats.characterData.stage = 1;
            playerStats.characterData.personalityList = "";
        }
        
    }

    #region 注册玩家，加载游戏摄像机需要
    public void RigisterPlayer(CharacterStats player)
    {
        Debug.Log("玩家已注册进入游戏");
        playerStats = player;
        // Saved data is loaded before the stage is read, so the scene matches the save; for
        // example, stage 3 loads scene "3".
        Singleton<SaveManager>.Instance.LoadPlayerData();


        Singleton<SceneController>.Instance.LoadNextScene(playerStats.characterData.stage.ToString());
    }

    #endregion

    #region 人格问题测试
    //推送问题
    public void PushTestQuestions()
    {
        questionPanel.gameObject.SetActive(true);

        // Stage is 1-based: stage 1 reads questions[0].
        string question = questions[playerStats.characterData.stage-1];

        // Images sit under Resources at Image/MBTI/<stage>/A and /B; a missing file gives a null
        // sprite.
        spriteA = Resources.Load("Image/MBTI/"+ playerStats.characterData.stage.ToString()+"/A",typeof(Sprite)) as Sprite;
        spriteB = Resources.Load("Image/MBTI/" + playerStats.characterData.stage.ToString() + "/B", typeof(Sprite)) as Sprite;

        Debug.Log("Image/MBTI/" + playerStats.characterData.stage.ToString() + "/A");
        
        questionPanel.GetChild(2).GetComponent<Text>().text = question;
        questionPanel.GetChild(3).GetComponent<Image>().sprite = spriteA;
        questionPanel.GetChild(4).GetComponent<Image>().sprite = spriteB;

        // FadeOut brings the panel's alpha up to 1 over 0.2 s and only then makes it clickable.
        StartCoroutine(FadeOut(0.2f));
    }

    
    public IEnumerator FadeOut(float time)
    {
        questionPanel.gameObject.SetActive(true);
        // The panel needs a CanvasGroup, and because alpha is clamped to 0..1, both fade loops
        // end.
        CanvasGroup canvasGroup = questionPanel.GetComponent<CanvasGroup>();
        while (canvasGroup.alpha < 1)
        {
            canvasGroup.alpha += Time.deltaTime / time;
            yield return null;
        }

        canvasGroup.interactable = true;

    }

    public IEnumerator FadeIn(float time)
    {

        // This is checked after the click has appended its answer, so at stage 28 the list holds
        // all 28 answers, and no fade or scene load follows.
        if(playerStats.characterData.stage == 28)
        {
            PersonalitysPanel.gameObject.SetActive(true);

            string personalitys = PersonalityTest(playerStats.characterData.personalityList);
            string[] personalitysAttr = JsonParse.ParseAttributeJson()[personalitys];
            PersonalitysPanel.GetChild(1).GetComponent<Text>().text = "人格类型：" + personalitys;
            PersonalitysPanel.GetChild(2).GetComponent<Text>().text = "人格特征" + personalitysAttr[0];
            PersonalitysPanel.GetChild(3).GetComponent<Text>().text = "适合的职业" + personalitysAttr[1];

            playerStats.characterData.stage = 1;
            playerStats.characterData.personalityList = "";


        }
        else
        {
            CanvasGroup canvasGroup = questionPanel.GetComponent<CanvasGroup>();
            // Disabling interaction first stops a second click from appending another answer
            // during the fade.
            canvasGroup.interactable = false;
            while (canvasGroup.alpha != 0)
            {
                canvasGroup.alpha -= Time.deltaTime / time;
                yield return null;
            }



            questionPanel.gameObject.SetActive(false);


            
            // The stage advances only after the panel is hidden. The scene is named after the
            // new stage number.
            playerStats.characterData.stage++;

            Singleton<SceneController>.Instance.LoadNextScene(playerStats.characterData.stage.ToString());
        }

    }

    public void QuestionsAClick()
    {

        // Example: at stage 3 with "1,B^2,A^", this yields "1,B^2,A^3,A^".
        playerStats.characterData.personalityList = playerStats.characterData.personalityList+playerStats.characterData.stage.ToString()+",A^";
        StartCoroutine(FadeIn(1f));
    }

    public void QuestionsBClick()
    {
        playerStats.characterData.personalityList = playerStats.characterData.personalityList + playerStats.characterData.stage.ToString() + ",B^";
        StartCoroutine(FadeIn(1f));
    }



    //人格判定函数
    public string PersonalityTest(string data)
    {
        Dictionary<int, string> test = new Dictionary<int, string>();


        StringBuilder str = new StringBuilder();

        
        str.Append(data);

        // Drops the trailing '^' so Split yields no empty last entry; an empty string makes Remove
        // throw.
        str.Remove(str.Length - 1, 1);

        foreach (string s in str.ToString().Split('^'))
        {
            string[] strs = s.Split(',');

            int sceneIndex = int.Parse(strs[0]);

            string option = strs[1];

            // A repeated stage number makes Add throw, and any stage from 1 to 28 absent here
            // makes a lookup below throw.
            test.Add(sceneIndex, option);


        }

        // 最后的性格类型


        StringBuilder mbti = new StringBuilder();

        //EI判断
        int E = 0;
        int I = 0;
        // Questions 1-7 score E/I, 8-14 N/S, 15-21 F/T and 22-28 J/P, with each A counting for the
        // first letter. Seven answers per pair rule out a tie; for example, 4 A and 3 B gives E.
        for (int i = 1; i < 8; i++)
        {
            Debug.Log(i+"EI:"+ test[i]);
            if (test[i] == "A")
            {
                E += 1;
            }
            else
            {
                I += 1;
            }
        }

        if (E > I)
        {
            mbti.Append("E");
        }
        else
        {
            mbti.Append("I");
        }


        //NS判断
        int N = 0;
        int S = 0;
        for (int i = 8; i < 15; i++)
        {
            if (test[i] == "A")
            {
                N += 1;
            }
            else
            {
                S += 1;
            }
        }

        if (N > S)
        {
            mbti.Append("N");
        }
        else
        {
            mbti.Append("S");
        }



        //FT判断
        int F = 0;
        int T = 0;
        for (int i = 15; i < 22; i++)
        {
            if (test[i] == "A")
            {
                F += 1;
            }
            else
            {
                T += 1;
            }
        }

        if (F > T)
        {
            mbti.Append("F");
        }
        else
        {
            mbti.Append("T");
        }


        //JP判断
        int J = 0;
        int P = 0;
        for (int i = 22; i < 29; i++)
        {
            if (test[i] == "A")
            {
                J += 1;
            }
            else
            {
                P += 1;
            }
        }

        if (J > P)
        {
            mbti.Append("J");
        }
        else
        {
            mbti.Append("P");
        }


        Debug.Log("mbti:" + mbti);

        return mbti.ToString();
    }

    #endregion

}
