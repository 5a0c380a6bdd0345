/*
 * Runs one dialogue at a time. AddNewDialogue stores the lines, voice clips, speaker names and
 * audio source, and CreatDialogue shows and plays the first line. Each NextButton click then shows
 * the following line, until a click past the last line closes the panel. Clicks are accepted only
 * after the current clip has finished, through a delayed Next call that reopens CanNext. Closing
 * sets the player's canCol flag and shows its rewardEntity one second later.
 */
using System.Collections.Generic;
using IXNELIA;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

//全局对话系统
public class DialogueSystem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other scripts reach.
    /// </summary>
    public static DialogueSystem Instance;
    private string _content;

    /// <summary>
    /// Keyed by line text, so two identical lines in one dialogue make Add throw.
    /// </summary>
    private Dictionary<string, AudioClip> dialogues = new Dictionary<string, AudioClip>();
    private List<string> dialoguesL = new List<string>();
    private List<string> dialoguesN = new List<string>();
    private bool CanNext = true;


    private AudioSource SpokeMan;
    /// <summary>
    /// Index of the next line to show.
    /// </summary>
    private int index;

    //对话面板
    public GameObject dialoguePanel;


    //精灵背景图
    public GameObject talk1;
    public GameObject talk2;


    //文本内容
    public Text dialogueText;
    public Text nameText;


    //确认按钮
    public Button NextButton;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        //先隐藏背景面板和聊天面板
        talk1.SetActive(false);
        talk2.SetActive(false);
        dialoguePanel.SetActive(false);
        NextButton.onClick.AddListener(ContinueDialogue);
    }

    //添加对话内容函数
    public void AddNewDialogue(string[] lines, AudioClip[] aud, AudioSource audio, string[] names)
    {
        int len;
        // Only as many entries are kept as the shorter of lines and clips, and names must have at
        // least that many; for example, 3 lines with 2 clips keeps 2.
        if (aud.Length > lines.Length)
        {
            len = lines.Length;
        }
        else
        {
            len = aud.Length;
        }

        dialogues = new Dictionary<string, AudioClip>(len);
        dialoguesL = new List<string>();
        dialoguesN = new List<string>();

        for (int i = 0; i < len; i++)
        {
            dialogues.Add(lines[i], aud[i]);
            dialoguesL.Add(lines[i]);
            dialoguesN.Add(names[i]);
        }

        SpokeMan = audio;
    }


    //播放已添加的对话
    public void CreatDialogue()
    {
        // AddNewDialogue must have stored at least one line first, or the list lookup throws.
        index = 0;

        //更新文本内容和语音
        dialogueText.text = dialoguesL[index];
        SpokeMan.PlayOneShot(dialogues[dialoguesL[index]]);

        CanNext = false;
        
        // Clicks are ignored until Next runs, after the clip's length in seconds.
        Invoke("Next", dialogues[dialoguesL[index]].length);

        //更新姓名
        nameText.text = dialoguesN[index];

        //显示对话文本面板
        dialoguePanel.SetActive(true);

        //更新主客背景
        if (dialoguesN[index] == "NPC")
        {
            talk2.SetActive(true);
            talk1.SetActive(false);
        }

        // Speaker names other than these two leave both backgrounds as they were.
        if (dialoguesN[index] == "旅者")
        {
            talk1.SetActive(true);
            talk2.SetActive(false);
        }

        // index now points at the second line, which the next accepted click shows.
        index++;
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently stops clicks from being unlocked.
    /// </summary>
    void Next()
    {
        Debug.Log("执行CanNext = true");

        CanNext = true;
    }

    public void ContinueDialogue()
    {
        if (CanNext)
        { 
            // After the last line, an allowed click closes the dialogue.
            if (index < dialogues.Count )
        {
            //播放对白
            dialogueText.text = dialoguesL[index];
            SpokeMan.PlayOneShot(dialogues[dialoguesL[index]]);

            nameText.text = dialoguesN[index];

            //更新主客背景
            if (dialoguesN[index] == "NPC")
            {
                talk2.SetActive(true);
                talk1.SetActive(false);
            }

            if (dialoguesN[index] == "旅者")
            {
                talk1.SetActive(true);
                talk2.SetActive(false);
            }

            Invoke("Next", dialogues[dialoguesL[index]].length);

            index++;
        }
        else
        {
            ExitDialogues();
        }

            // Cleared in both branches; after closing, it stays false until CreatDialogue
            // schedules Next again.
            CanNext = false;
        }
    }

    //退出对话
    public void ExitDialogues()
    {
        Debug.LogError("执行了");
        dialoguePanel.SetActive(false);

        Invoke("CanCol",1f);

        // SpokeMan is still null if no dialogue was ever added.
        if (SpokeMan != null)
        {
            SpokeMan.Stop();
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed call.
    /// </summary>
    public void CanCol()
    {
        PlayerContorller.Instance.canCol = true;
        PlayerContorller.Instance.rewardEntity.SetActive(true);
    }
}
