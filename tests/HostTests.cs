/*
 * Plays the built game through typed commands and checks what the player would see. Each test
 * starts in World's new, empty world with its own save folder, and Scene.Build makes the scene.
 * Run passes press, release, wait, click, key, send and mouse commands to Commands.Run in order
 * and returns the view text after the last one. Tests also read live objects found by name, and
 * some set the player's data or step the engine directly.
 */
using System.Linq;
using IXNELIA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs as a player meets them: host/'s scene, typed commands and the stand-in's frames.</summary>
public class HostTests : World
{
    /// <summary>
    /// One charged jump: the button is held for one second, then two seconds pass for the flight
    /// and landing before the next command.
    /// </summary>
    static readonly string[] Jump = { "press Jump", "wait 1", "release Jump", "wait 2" };

    public HostTests()
    {
        Scene.Build();
    }

    static string Run(params string[] commands)
    {
        string view = "";
        foreach (string command in commands) view = Commands.Run(command);
        return view;
    }
    /// <summary>
    /// Both look the player up by name on each read, so after the scene is rebuilt they reach the
    /// new player.
    /// </summary>
    static CharacterData_SO Data => GameObject.Find("Player").GetComponent<CharacterStats>().characterData;
    static Transform Player => GameObject.Find("Player").transform;

    /// <summary>
    /// Two seconds let the first stage come in behind the fader. As
    /// EndTarget_BringsTheStageQuestion checks, the second jump lands at the end point and brings
    /// the question.
    /// </summary>
    static string PlayToQuestion()
    {
        Run("wait 2");
        Run(Jump);
        return Run(Jump);
    }

    [Fact]
    public void Start_LoadsTheSavedStageBehindTheFader()
    {
        Assert.Contains("Tip: 阶段：1", Run("wait 0.3"));
        string view = Run("wait 1.5");
        Assert.DoesNotContain("阶段", view);
        Assert.Equal(1, SceneController.Instance.gameSceneList.childCount);
        Assert.Equal("GameScene1(Clone)", SceneController.Instance.gameSceneList.GetChild(0).name);
        Assert.True(GameObject.Find("StartPoint").transform.position == Player.position);
        Assert.NotNull(GameObject.Find("Jump"));
        Assert.True(PlayerPrefs.HasKey("PlayerData"));
    }

    [Fact]
    public void ChargedJump_HitsTheTarget()
    {
        string view = Run("wait 2", "press Jump", "wait 1");
        Assert.Contains("Charge: 1.0", view);
        Assert.InRange(PlayerContorller.Instance.light.intensity, 0.9f, 1.1f);
        Transform target = TargetsContorller.Instance.targets[0];
        Run("release Jump");
        Assert.DoesNotContain("Charge", Commands.View());
        Assert.True(Player.GetComponent<Rigidbody>().velocity.z > 0);
        while (Data.Coin == 0 && Time.time < 10) Engine.Step();
        // The loop above steps until coins arrive but stops at ten seconds of game time, so a miss
        // fails here instead of hanging.
        Assert.Equal(20, Data.Coin);
        Assert.Contains("Score: 完美！+20", Commands.View());
        Assert.True(CameraFollow.Instance.shake > 0);
        Assert.DoesNotContain(target, TargetsContorller.Instance.targets);
        Transform list = SceneController.Instance.gameSceneList;
        Assert.Contains(Enumerable.Range(0, list.childCount), i => list.GetChild(i).name == "resPf(Clone)");
        Assert.DoesNotContain("DieText", Run("wait 2"));
        // The target leaves the list at the hit but is destroyed only later, so this is checked
        // with == null, where a destroyed object counts as gone.
        Assert.True(target == null);
    }

    [Theory]
    [InlineData(1.5f, 10, "精准！+10")]
    [InlineData(4.1f, 1, "危险！+1")]
    public void Hit_ScoresLessFurtherFromTheCentre(float sideways, int coins, string shown)
    {
        Run("wait 2");
        // Moving the first target sideways makes the same one-second charge land off-centre: 1.5
        // units gives 10 coins and 4.1 gives 1, against 20 for a centred hit.
        TargetsContorller.Instance.targets[0].position += new Vector3(sideways, 0, 0);
        string view = Run("press Jump", "wait 1", "release Jump", "wait 0.9");
        Assert.Contains("Score: " + shown, view);
        Assert.Equal(coins, Data.Coin);
    }

    [Fact]
    public void Tap_MissesAndRebornReloadsTheStage()
    {
        Assert.Contains("DieText: ", Run("wait 2", "press Jump", "release Jump", "wait 1.2"));
        Transform stage = SceneController.Instance.gameSceneList.GetChild(0);
        string view = Run("click Reborn", "wait 0.3");
        Assert.DoesNotContain("DieText", view);
        Assert.Contains("Tip: 阶段：1", view);
        Run("wait 1.5");
        Assert.True(stage == null);
        Assert.Equal("GameScene1(Clone)", SceneController.Instance.gameSceneList.GetChild(0).name);
    }

    [Fact]
    public void EndTarget_BringsTheStageQuestion()
    {
        string view = PlayToQuestion();
        Assert.Contains("Question: 问题1：", view);
        Assert.Equal(GameObject.Find("EndPoint").transform.position.z, Player.position.z);
        Assert.Null(GameManager.Instance.questionPanel.GetChild(3).GetComponent<Image>().sprite);
        // Two centred hits at 20 each are the 40 coins already saved by the time the question
        // shows.
        Assert.Contains("\"Coin\":40", PlayerPrefs.GetString("PlayerData"));
        Assert.Null(GameObject.Find("Jump"));
    }

    [Fact]
    public void Answer_IsRecordedAndTheNextStageLoads()
    {
        PlayToQuestion();
        string view = Run("click B", "wait 0.5", "click B", "wait 0.8");
        Assert.Equal("1,B^", Data.personalityList);
        Assert.Equal(2, Data.stage);
        Assert.DoesNotContain("Question", view);
        Assert.Contains("Tip: 阶段：2", view);
    }

    [Fact]
    public void AnswerAtStage28_ShowsThePersonalityAndStartsAgain()
    {
        Data.stage = 28;
        // With 27 earlier B answers, the click at stage 28 completes all 28. Every letter then
        // takes its B side, giving ISTP, and the data goes back to stage 1 with no answers.
        Data.personalityList = string.Concat(Enumerable.Range(1, 27).Select(i => i + ",B^"));
        PlayToQuestion();
        string view = Run("click B");
        Assert.Contains("Type: 人格类型：ISTP", view);
        Assert.Contains("Traits: 人格特征冷静、务实、动手能力强", view);
        Assert.Contains("Careers: 适合的职业机械师", view);
        Assert.Equal(1, Data.stage);
        Assert.Equal("", Data.personalityList);
    }

    [Fact]
    public void KeyA_ShowsTheSampleResultAndStartsAgain()
    {
        Run("wait 2");
        Data.stage = 5;
        Data.personalityList = "1,B^";
        Assert.Contains("Type: 人格类型：ENFJ", Run("key A"));
        Assert.Equal(1, Data.stage);
        Assert.Equal("", Data.personalityList);
    }

    [Fact]
    public void Restart_ResumesTheSavedProgress()
    {
        Data.stage = 3;
        Data.Coin = 7;
        Data.personalityList = "1,A^2,B^";
        Run("wait 2");
        // LoadScene(true) empties the world but leaves the save folder that World set, so the
        // rebuilt scene reads back what was saved within the first two seconds.
        Engine.LoadScene(true);
        Scene.Build();
        Assert.Contains("Tip: 阶段：3", Run("wait 0.3"));
        Assert.Equal(7, Data.Coin);
        Assert.Equal("1,A^2,B^", Data.personalityList);
    }

    [Fact]
    public void PowerButton_PlaysTheAdThenGives999Coins()
    {
        Run("wait 2", "click Power", "wait 3");
        // Three seconds after the click the ad still exists and no coins have been given. Two more
        // seconds bring the 999 coins and clear the ad.
        Assert.NotNull(Example.Instance.rewardAd);
        Assert.Equal(0, Data.Coin);
        Assert.Contains("Coins: 999", Run("wait 2"));
        Assert.Null(Example.Instance.rewardAd);
    }

    [Fact]
    public void RolePause_RunsTheDialogueLineByLineThenGivesThePlayerBack()
    {
        string view = Run("wait 2", "send Player RolePause");
        Assert.Contains("Line: 旅者，你要去哪里？", view);
        Assert.Contains("Name: NPC", view);
        Assert.NotNull(GameObject.Find("Talk2"));
        // A click 1.8 seconds in leaves the first line on show, while one 0.2 seconds later moves
        // on. Talk2 exists only while the NPC speaks.
        Assert.Contains("Line: 旅者，你要去哪里？", Run("wait 1.8", "click Next"));
        view = Run("wait 0.2", "click Next");
        Assert.Contains("Line: 去找到真正的自己。", view);
        Assert.Contains("Name: 旅者", view);
        Assert.Null(GameObject.Find("Talk2"));
        Assert.Contains("Line: 那就继续跳吧，答案在终点。", Run("wait 1.5", "click Next"));
        Assert.DoesNotContain("Line", Run("wait 2", "click Next"));
        Assert.False(PlayerContorller.Instance.canCol);
        Run("wait 1");
        Assert.True(PlayerContorller.Instance.canCol);
        Assert.NotNull(GameObject.Find("RewardEntity"));
    }

    [Fact]
    public void Drag_TurnsTheAimWithin30DegreesAndUpPushesAlongIt()
    {
        Transform aim = SkillContorller.Instance.skillPointTLocal;
        Run("wait 2", "mouse 0 0 down", "mouse 10 100 hold");
        // The drag from (0, 0) to (10, 100) leans 10 across per 100 up: atan(0.1) ≈ 5.71 degrees,
        // read as 354.29 because the turn is negative. The drag to (100, 10) would be about 84
        // degrees, which is past 30, so the aim keeps its old angle.
        Assert.Equal(360 - 5.71f, aim.localEulerAngles.z, 1);
        Run("mouse 100 10 hold");
        Assert.Equal(360 - 5.71f, aim.localEulerAngles.z, 1);
        Run("mouse 100 10 up");
        PlayerContorller.Instance.upForceMf = 1;
        PlayerContorller.Instance.Up();
        Engine.Step();
        Vector3 v = Player.GetComponent<Rigidbody>().velocity;
        // Gravity's change for the one step is added back to y, so the ratio is the push's own z
        // over y, tan(5.71) ≈ 0.1.
        Assert.Equal(0.1f, v.z / (v.y + 9.81f * Time.deltaTime), 2);
    }
}
