/*
 * Exercises single scripts on objects each test builds with World.Make, apart from the full scene
 * that HostTests uses. Tests set fields by hand, advance frames with Engine.Step and read results
 * straight from components, saved data and parsed data. Two tests reset the world with
 * Engine.LoadScene to check what survives it.
 */
using System;
using System.Collections.Generic;
using IXNELIA;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The scripts' own jobs and rules, on objects made for each test.</summary>
public class ScriptTests : World
{
    /// <summary>
    /// Builds 'stage,option^' entries for stages 1 to 28 in order; s =&gt; "A" gives 1,A^2,A^ up to
    /// 28,A^.
    /// </summary>
    static string Answers(Func<int, string> option)
    {
        string answers = "";
        for (int stage = 1; stage <= 28; stage++) answers += stage + "," + option(stage) + "^";
        return answers;
    }

    [Fact]
    public void PersonalityTest_TakesEachLetterFromItsSevenQuestionsAndJsonParseGivesItsTraits()
    {
        // E by 4 to 3, S by 3 to 4, F by 4 to 3, P by 3 to 4.
        string type = Make<GameManager>().PersonalityTest(Answers(s => (s - 1) % 7 < ((s - 1) / 7 % 2 == 0 ? 4 : 3) ? "A" : "B"));
        // (s - 1) / 7 picks the block of seven stages and (s - 1) % 7 the place within it. Stage 9
        // is place 1 of block 1, which takes A below place 3, so stage 9 answers A. The parsed
        // entry holds the traits first, then the careers.
        Assert.Equal("ESFP", type);
        Assert.Equal(new[] { "热情、开朗、享受当下", "演员、导游、活动策划" }, JsonParse.ParseAttributeJson()[type]);
    }

    [Fact]
    public void PersonalityTest_ThrowsOnARepeatedOrMissingStage()
    {
        GameManager game = Make<GameManager>();
        // A second stage-1 entry must throw ArgumentException. Replace also cuts '19,B^' inside
        // '18,B^19,B^20,B^' down to '18,B^120,B^', so stages 9, 19 and 20 lose their entries.
        Assert.Throws<ArgumentException>(() => game.PersonalityTest("1,A^" + Answers(s => "A")));
        Assert.Throws<KeyNotFoundException>(() => game.PersonalityTest(Answers(s => "B").Replace("9,B^", "")));
    }

    [Fact]
    public void SaveManager_KeepsThePlayerDataAcrossANewWorld()
    {
        // The data is named PlayerData, the same key that HostTests finds in PlayerPrefs, and a
        // new GameManager and SaveManager are made around it.
        CharacterData_SO Player(int coins)
        {
            CharacterStats stats = Make<CharacterStats>();
            stats.characterData = ScriptableObject.CreateInstance<CharacterData_SO>();
            stats.characterData.name = "PlayerData";
            stats.characterData.Coin = coins;
            Make<GameManager>().playerStats = stats;
            Make<SaveManager>();
            return stats.characterData;
        }
        CharacterData_SO data = Player(5);
        SaveManager.Instance.LoadPlayerData();
        Assert.Equal(5, data.Coin);
        data.stage = 4;
        data.personalityList = "1,A^2,B^3,A^";
        SaveManager.Instance.SavePlayerData();

        // LoadScene(true) empties the world but keeps the save folder World set, so the player
        // made with 0 coins loads back 5 coins, stage 4 and the three answers.
        Engine.LoadScene(true);
        data = Player(0);
        SaveManager.Instance.LoadPlayerData();
        Assert.Equal(5, data.Coin);
        Assert.Equal(4, data.stage);
        Assert.Equal("1,A^2,B^3,A^", data.personalityList);
    }

    [Fact]
    public void SceneFader_FadeOutInShowsATipThenFadesBack()
    {
        GameManager game = Make<GameManager>();
        game.tsText = new[] { "tip one", "tip two" };
        var fader = new GameObject("Fader");
        fader.SetActive(false);
        fader.AddComponent<CanvasGroup>().alpha = 0;
        new GameObject("Background").transform.SetParent(fader.transform);
        UnityEngine.UI.Text text = new GameObject("Tip").AddComponent<UnityEngine.UI.Text>();
        text.transform.SetParent(fader.transform);
        SceneFader sceneFader = fader.AddComponent<SceneFader>();
        sceneFader.fadeOutDuration = sceneFader.fadeInDuration = 0.2f;
        fader.SetActive(true);

        sceneFader.StartCoroutine(sceneFader.FadeOutIn());
        float peak = 0;
        // Thirty steps cover the 0.2 seconds out and the 0.2 seconds in: the alpha peaks at 1 and
        // ends back at 0.
        for (int i = 0; i < 30; i++, Engine.Step()) peak = Math.Max(peak, fader.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, peak);
        Assert.Equal(0, fader.GetComponent<CanvasGroup>().alpha);
        Assert.Contains(text.text.Replace("小提示：", ""), game.tsText);
        Assert.StartsWith("小提示：", text.text);
    }

    [Fact]
    public void AudioManager_LoopsTheBgmAndPlaysUiAndStepSounds()
    {
        CharacterStats player = Make<CharacterStats>("Player");
        Make<GameManager>().playerStats = player;
        AudioManager audio = Make<AudioManager>();
        // Source 0 loops the one-second TestBGM at 0.4. Source 1 takes UI sounds at 0.7 without
        // looping, even for the BGM type.
        AudioSource[] sources = GameObject.Find("AudioSource(GameObject)").GetComponents<AudioSource>();
        Assert.Equal("TestBGM", sources[0].clip.name);
        Assert.True(sources[0].loop && sources[0].isPlaying && sources[0].volume == 0.4f);
        Assert.InRange(sources[0].clip.length, 0.9f, 1.1f);

        audio.PlayUISound(AudioManager.mAudioType.BGM, "TestBGM");
        Assert.True(sources[1].isPlaying && sources[1].volume == 0.7f && !sources[1].loop);

        audio.Init_PlayerAudio();
        audio.PlayMoveSound("Step");
        // The third source that Init_PlayerAudio puts on the player plays move sounds at 0.5, and
        // after "Step" its clip is still null.
        AudioSource move = player.gameObject.GetComponents<AudioSource>()[2];
        Assert.Equal(0.5f, move.volume);
        Assert.Null(move.clip);
    }

    [Fact]
    public void CameraFollow_KeepsItsOffsetSmoothedOrNotAndShakeRunsDown()
    {
        Transform target = new GameObject("Target").transform;
        CameraFollow follow = Make<CameraFollow>("Main Camera");
        follow.transform.position = new Vector3(0, 5, -10);
        follow.target = target;
        Engine.Step();
        target.position = new Vector3(10, 0, 0);
        Engine.Step();
        // The offset (0, 5, -10) holds from the first frame. After the target jumps 10 along x,
        // one smoothed frame moves the camera a tenth of the way, to x = 1, while an unsmoothed
        // frame puts it exactly at target plus offset.
        Assert.Equal(1, follow.transform.position.x, 3);
        follow.isLerp = false;
        Engine.Step();
        Assert.True(follow.transform.position == new Vector3(10, 5, -10));

        CameraFollow.Instance.shake = 0.1f;
        Engine.Step();
        Assert.True(follow.transform.position != new Vector3(10, 5, -10));
        // A shake of 0.1 moves the camera off by at most shakeAmount, and a 0.1-second step runs
        // the shake down to 0 and puts the camera back.
        Assert.InRange(Vector3.Distance(follow.transform.position, new Vector3(10, 5, -10)), 0, follow.shakeAmount);
        Engine.Step(0.1f);
        Assert.Equal(0, follow.shake);
        Assert.True(follow.transform.position == new Vector3(10, 5, -10));
    }

    [Fact]
    public void Scenery_MovesAndTurnsAtItsSpeedsPerSecond()
    {
        CameraControl cameraControl = Make<CameraControl>();
        cameraControl.transform.rotation = Quaternion.Euler(0, 90, 0);
        cameraControl.cameraMoveSpeed_z = 2;
        CloudsControl clouds = Make<CloudsControl>();
        clouds.cloudsMoveSpeed_x = -3;
        SunControl sun = Make<SunControl>();
        sun.sunRotationSpeed_x = 10;
        Light fire = Make<Light>();
        fire.gameObject.AddComponent<FireLightControl>();
        var seen = new HashSet<float>();
        for (int i = 0; i < 50; i++, seen.Add(fire.intensity)) Engine.Step();

        // Fifty default steps give each speed times one. The camera moves 2 along its forward,
        // which the 90-degree turn points along +x; the clouds move -3 along x and the sun turns
        // 10 degrees. Meanwhile the fire light flickers within 1.5 to 2.5.
        Assert.True(cameraControl.transform.position == new Vector3(2, 0, 0));
        Assert.True(clouds.transform.position == new Vector3(-3, 0, 0));
        Assert.Equal(10, sun.transform.localEulerAngles.x, 2);
        Assert.All(seen, v => Assert.InRange(v, 1.5f, 2.5f));
        Assert.True(seen.Count > 10);
    }

    [Fact]
    public void SkinPart_CopiesMeshAndMaterialsAndResetsToDefaultOrNone()
    {
        GameObject Clothes()
        {
            var clothes = new GameObject("Clothes");
            clothes.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            clothes.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(), new Material() };
            return clothes;
        }
        SkinPart part = Make<SkinPart>();
        SkinnedMeshRenderer skin = part.gameObject.AddComponent<SkinnedMeshRenderer>();
        GameObject shirt = Clothes();
        part.SetClothes(shirt);
        // The mesh is shared by reference and the two materials are compared element by element.
        Assert.Same(shirt.GetComponent<MeshFilter>().sharedMesh, skin.sharedMesh);
        Assert.Equal(shirt.GetComponent<MeshRenderer>().sharedMaterials, skin.sharedMaterials);

        part.defaultClothes = Clothes();
        part.ResetClothes();
        Assert.Same(part.defaultClothes.GetComponent<MeshFilter>().sharedMesh, skin.sharedMesh);
        part.defaultClothes = null;
        part.ResetClothes();
        // With no default, ResetClothes clears the mesh and leaves no materials.
        Assert.Null(skin.sharedMesh);
        Assert.Empty(skin.sharedMaterials);
    }

    [Fact]
    public void ButtonPress_FollowsThePointerEachFrame()
    {
        ButtonPress button = Make<ButtonPress>();
        button.OnPointerDown(new PointerEventData());
        // isPressed follows the handlers only at the next frame, not at the call itself.
        Assert.False(button.isPressed);
        Engine.Step();
        Assert.True(button.isPressed);
        button.OnPointerUp(new PointerEventData());
        Engine.Step();
        Assert.False(button.isPressed);
    }

    [Fact]
    public void Singleton_KeepsTheFirstAndDontDestoryKeepsItsObjectAcrossLoads()
    {
        SaveManager first = Make<SaveManager>();
        SaveManager second = Make<SaveManager>();
        DontDestory kept = Make<DontDestory>();
        GameObject plain = new GameObject("Plain");
        Engine.Step();
        Assert.Same(first, SaveManager.Instance);
        // Once a frame runs, the second SaveManager is destroyed and the first stays as Instance.
        // Without the true that World passes, the load keeps the DontDestory object and removes
        // the plain one.
        Assert.True(second == null);

        Engine.LoadScene();
        Assert.True(kept != null);
        Assert.True(plain == null);
    }
}
