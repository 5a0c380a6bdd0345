// Builds in code what the game's Unity scene and prefabs would hold (they are not part of the
// scripts): the managers, the UI, the player, the camera, and the prefabs GameScene/GameScene1 to 28,
// Prefabs/resPf and the scene fader. Fields are wired while the objects are inactive; then they are activated, as a
// scene load does. Text is placeholder.
using System.Collections.Generic;
using System.Linq;
using IXNELIA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Every object is made in code. Roots from Root are collected inactive and wired, then all
/// switched on together at the end. The stage roots, the fader and resPf are only registered as
/// prefabs and are never activated in this class.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Used both for the number of generated questions, one per stage numbered from 1, and for the
    /// stage prefabs GameScene1 to GameScene28.
    /// </summary>
    const int Stages = 28;

    public static void Build()
    {
        var roots = new List<GameObject>();
        // Each root is deactivated before any component is added and is kept in roots, so nothing
        // on it wakes until the final loop of Build switches it on.
        GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }
        Transform canvas = Root("Canvas").transform;

        var game = Root("GameManager").AddComponent<GameManager>();
        game.tsText = new[] { "按住跳跃键蓄力，松开起跳。", "离靶心越近，得分越高。", "每个阶段的终点都有一个问题。" };
        game.questions = Enumerable.Range(1, Stages).Select(i => "问题" + i + "：你更倾向 A 还是 B？").ToArray();
        GameObject questions = Obj("QuestionPanel", canvas);
        // Alpha 0 keeps the whole panel out of Commands.View, which skips any text that has a
        // CanvasGroup at alpha 0 on itself or on an ancestor, so Title is not printed until the
        // alpha is raised.
        questions.AddComponent<CanvasGroup>().alpha = 0;
        Obj("Background", questions.transform).AddComponent<Image>();
        Label("Title", questions.transform, "人格测试");
        Label("Question", questions.transform, "");
        foreach (string option in new[] { "A", "B" })
        {
            GameObject button = Obj(option, questions.transform);
            button.AddComponent<Button>();
            button.AddComponent<Image>();
        }
        game.questionPanel = questions.transform;
        GameObject result = Obj("PersonalitysPanel", canvas, false);
        Obj("Background", result.transform).AddComponent<Image>();
        foreach (string name in new[] { "Type", "Traits", "Careers" }) Label(name, result.transform, "");
        game.PersonalitysPanel = result.transform;

        GameObject fader = new GameObject("SceneFader");
        // Registered before its components are added, so nothing on this template wakes; the fader
        // is not a root.
        Resources.Register("Prefabs/SceneFader", fader);
        // Starts at alpha 0, so the Tip label on the fader is not printed at first.
        fader.AddComponent<CanvasGroup>().alpha = 0;
        Obj("Background", fader.transform).AddComponent<Image>();
        Label("Tip", fader.transform, "");
        var scenes = Root("SceneController").AddComponent<SceneController>();
        scenes.sceneFaderPrefabs = fader.AddComponent<SceneFader>();
        scenes.sceneFaderPrefabs.fadeInDuration = scenes.sceneFaderPrefabs.fadeOutDuration = 0.5f;
        scenes.gameSceneList = Root("GameSceneList").transform;

        Root("SaveManager").AddComponent<SaveManager>();
        Root("AudioManager").AddComponent<AudioManager>();

        var dialogue = Root("DialogueSystem").AddComponent<DialogueSystem>();
        dialogue.dialoguePanel = Obj("DialoguePanel", canvas);
        dialogue.talk1 = Obj("Talk1", dialogue.dialoguePanel.transform);
        dialogue.talk2 = Obj("Talk2", dialogue.dialoguePanel.transform);
        dialogue.nameText = Label("Name", dialogue.dialoguePanel.transform, "");
        dialogue.dialogueText = Label("Line", dialogue.dialoguePanel.transform, "");
        dialogue.NextButton = Obj("Next", dialogue.dialoguePanel.transform).AddComponent<Button>();

        GameObject facade = Root("GameFacade");
        facade.AddComponent<Example>();
        Obj("Power", canvas).AddComponent<Button>().onClick.AddListener(facade.AddComponent<GameFacade>().PowerReward);

        GameObject player = Root("Player");
        // The centre is at y 0.5, level with each stage's StartPoint, which is 0.5 above the
        // floor's top at y 0.
        player.transform.position = new Vector3(0, 0.5f, 0);
        var stats = player.AddComponent<CharacterStats>();
        stats.characterData = ScriptableObject.CreateInstance<CharacterData_SO>();
        stats.characterData.name = "PlayerData";
        stats.characterData.stage = 1;
        stats.characterData.personalityList = "";
        player.AddComponent<Rigidbody>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        player.AddComponent<SphereCollider>();
        GameObject top = Obj("TopPoint", player.transform);
        top.transform.localPosition = new Vector3(0, 0.5f, 0);
        // TopPoint is 0.5 above the player's centre and has its own 0.3-radius collider and the
        // topPoint tag, apart from the player's own SphereCollider.
        top.tag = "topPoint";
        top.AddComponent<SphereCollider>().radius = 0.3f;
        var pc = player.AddComponent<PlayerContorller>();
        pc.playerData = stats;
        pc.upForce = 600;
        pc.playerEffectTime = 0.1f;
        pc.light = Obj("PlayerLight", player.transform).AddComponent<Light>();
        // The light starts switched off.
        pc.light.intensity = 0;
        pc.slider = Obj("Charge", canvas, false).AddComponent<Slider>();
        pc.storeRewardText = Label("Coins", canvas, "");
        pc.hightText = Label("Height", canvas, "");
        pc.diePanel = Obj("DiePanel", canvas, false);
        Label("DieText", pc.diePanel.transform, "没有命中目标！");
        Obj("Reborn", pc.diePanel.transform).AddComponent<Button>().onClick.AddListener(pc.BeReborn);
        GameObject effect = Obj("Effect", player.transform);
        pc.ps = effect.AddComponent<ParticleSystem>();
        effect.AddComponent<AudioSource>();
        pc.storeAudio = new[] { Clip("store", 0.5f) };
        pc.playerAudio = new[] { Clip("jump", 0.3f) };
        pc.xuliAudio = Clip("charge", 1);
        pc.rewardEntity = Obj("RewardEntity", player.transform, false);
        pc.strs = new[] { "旅者，你要去哪里？", "去找到真正的自己。", "那就继续跳吧，答案在终点。" };
        // strs, nameStrs and auds hold three entries each and line up by index; the voice clips
        // last 2, 1.5 and 2 seconds.
        pc.nameStrs = new[] { "NPC", "旅者", "NPC" };
        pc.auds = new[] { Clip("line1", 2), Clip("line2", 1.5f), Clip("line3", 2) };
        pc.talkaudioSource = Obj("Voice", player.transform).AddComponent<AudioSource>();
        // Jump starts inactive, so the typed "press Jump" and "release Jump" fail with "no active
        // object" until the game activates it. Once it is active, they reach Storage and Jump
        // through PointerTrigger.
        GameObject jump = Obj("Jump", canvas, false);
        pc.jumpButton = jump.AddComponent<ButtonPress>();
        var trigger = jump.AddComponent<PointerTrigger>();
        trigger.down = pc.Storage;
        trigger.up = pc.Jump;

        GameObject cameraObject = Root("Main Camera");
        cameraObject.transform.position = new Vector3(0, 5, -10);
        // The camera starts 5 above and 10 behind the origin and follows the player.
        cameraObject.AddComponent<CameraFollow>().target = player.transform;

        var skill = Root("SkillContorller").AddComponent<SkillContorller>();
        skill.skillPointTLocal = Obj("SkillPointTLocal", skill.transform).transform;
        // The skill point sits 1 above SkillPointTLocal and is hidden at first; its SpriteRenderer
        // is what a DOFade on a SpriteRenderer would act on.
        skill.skillPoint = Obj("SkillPoint", skill.skillPointTLocal, false).transform;
        skill.skillPoint.localPosition = new Vector3(0, 1, 0);
        skill.skillPoint.gameObject.AddComponent<SpriteRenderer>();
        skill.transform.rotation = Quaternion.Euler(0, -90, 0);    // a drag to the right aims forward
        // Called while the object is still inactive, before any of its components wake.
        skill.RegisterPlayerToSkillCol(player.transform);

        var burst = new GameObject("resPf");
        // Registered before its ParticleSystem is added, as with the fader, so nothing on the
        // template wakes.
        Resources.Register("Prefabs/resPf", burst);
        burst.AddComponent<ParticleSystem>();
        for (int i = 1; i <= Stages; i++) GameScene(i);

        // Roots switch on in the order they were created: Canvas, GameManager, SceneController,
        // GameSceneList, SaveManager, AudioManager, DialogueSystem, GameFacade, Player, Main
        // Camera, SkillContorller.
        foreach (GameObject root in roots) root.SetActive(true);
    }

    /// <summary>From the floor, a charge of one second reaches each target in turn: the ball flies
    /// about 4.94 forward and hits the target's underside near its centre.</summary>
    static void GameScene(int stage)
    {
        var root = new GameObject("GameScene" + stage);
        Resources.Register("GameScene/GameScene" + stage, root);
        Obj("StartPoint", root.transform).transform.localPosition = new Vector3(0, 0.5f, 0);
        // EndPoint lies at z 13, past the end target at 8.94.
        Obj("EndPoint", root.transform).transform.localPosition = new Vector3(0, 0.5f, 13);
        GameObject floor = Obj("Floor", root.transform);
        // With its centre at y -0.5 and z 8 and a size of 10 x 1 x 30, the floor's top is at y 0
        // and it spans z -7 to 23 and x -5 to 5.
        floor.transform.localPosition = new Vector3(0, -0.5f, 8);
        floor.AddComponent<BoxCollider>().size = new Vector3(10, 1, 30);
        Transform targets = Obj("Targets", root.transform).transform;
        targets.gameObject.AddComponent<TargetsContorller>();
        // From StartPoint at z 0, a 4.94 flight lands 0.94 past this target's centre, still inside
        // its box, which is 4 deep and runs from z 2 to 6.
        Target(targets, 4, TargetEntityEnum.Normal);
        // 8.94 is 4 + 4.94, so the same charge taken from under the first target reaches the
        // centre of this one.
        Target(targets, 8.94f, TargetEntityEnum.End);
    }

    static void Target(Transform targets, float z, TargetEntityEnum kind)
    {
        GameObject target = Obj(kind + "Target", targets);
        // The centre is 7.5 up; the box is 0.1 tall and scaled by 4, so its underside is at y 7.3.
        target.transform.localPosition = new Vector3(0, 7.5f, z);
        target.transform.localScale = new Vector3(4, 4, 4);
        BoxCollider box = target.AddComponent<BoxCollider>();
        // After the scale of 4, the box is 8 wide, 0.4 tall and 4 deep in world units; as a
        // trigger it reports contacts without stopping the ball.
        box.size = new Vector3(2, 0.1f, 1);
        box.isTrigger = true;
        // One material is given, so reading the renderer's material copies this one rather than
        // starting from a blank material.
        target.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material() };
        var entity = target.AddComponent<TargetEntity>();
        entity.targetEntityEnum = kind;
        // Score is created after the scale is set, so it gets a local scale of 0.25 and keeps a
        // world scale of 1; it starts hidden.
        entity.rewardText = Obj("Score", target.transform, false);
        entity.rewardText.AddComponent<TextMesh>();
        entity.rewardText.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// SetParent keeps the world pose, and a new object starts at the origin with scale 1. Under a
    /// moved or scaled parent, the child's local values are therefore the inverse: a child of the
    /// player at y 0.5 gets local y -0.5 unless its position is set afterwards.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Mono at 8000 samples a second, so the length equals seconds: 1.5 gives 12000 samples and 1.5
    /// s. Any fraction of a sample is truncated.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
}

/// <summary>The jump button's event triggers: pointer down and up call the player.</summary>
public class PointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityAction down, up;
    /// <summary>
    /// Commands passes null as eventData, and it is not read here; down and up must both be set
    /// before a press arrives.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) => down();
    public void OnPointerUp(PointerEventData eventData) => up();
}
