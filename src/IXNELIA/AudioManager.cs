/*
 * Loads audio clips from Resources folders named after mAudioType values and plays them through a
 * few AudioSource components. OnInit keeps the manager across scene loads and creates one shared
 * GameObject with a DontDestory component. It then adds the background and UI sources to that
 * object, and background music starts at once. Player sources live on the player's GameObject and
 * exist only after Init_PlayerAudio runs. Every play goes through PlaySound, which overwrites
 * clip, volume and loop on the chosen source before playing.
 */
using UnityEngine;
namespace IXNELIA
{
    public class AudioManager : Singleton<AudioManager>
    {
        public enum mAudioType
        {
            BGM,
            Article,
            Skill,
            Step
        }
        GameObject audioSourceGo;

        AudioSource bgAudioSource;
        AudioSource PlayerAudioSource;
        AudioSource PlayerSkillSource;
        AudioSource PlayerMoveSource;
        AudioSource UIAudioSource;

        private void OnEnable()
        {
            OnInit();
        }

        public void OnInit()
        {
            DontDestroyOnLoad(this);
            audioSourceGo = new GameObject("AudioSource(GameObject)");
            audioSourceGo.AddComponent<DontDestory>();

            Init_BGAudio();
            Init_UIAudioSource();
        }
        // 获取指定的AudioClip
        public AudioClip GetAudio(mAudioType audioType, string str)
        {
            // The enum value is joined by its name, so GetAudio(BGM, "TestBGM") loads
            // Audios/BGM/TestBGM; a missing asset is logged and null is returned.
            AudioClip clip = Resources.Load("Audios/" + audioType + "/" + str) as AudioClip;
            if (clip != null)
            {
                return clip;
            }
            else
            {
                Debug.Log("找不到" + str + "对应的AudioClip");
                return null;
            }
        }

        public AudioClip GetStepAudio(mAudioType audioType, string str)
        {
            // Integer Random.Range excludes its upper bound, so one of four numbered variants is
            // picked; for example, str "Grass" loads one of Audios/Step/Grass1 to Grass4.
            AudioClip clip = Resources.Load("Audios/" + audioType + "/" + str + Random.Range(1, 5)) as AudioClip;
            if (clip != null)
            {
                return clip;
            }
            else
            {
                Debug.Log("找不到" + str + "对应的AudioClip");
                return null;
            }
        }


        // 播放指定的AudioClip
        public void PlaySound(AudioSource audioSource, AudioClip clip, float volume, bool loop = false)
        {
            audioSource.clip = clip;
            audioSource.volume = volume;
            audioSource.loop = loop;
            audioSource.Play();
        }
        // 获取指定音频的实际播放时长
        public float GetSoundLength(AudioClip audio)
        {
            return audio.length;
        }






        private void Init_BGAudio()
        {
            // Must run after OnInit creates audioSourceGo; the looping background track starts at
            // 0.4 volume as soon as the source exists.
            bgAudioSource = audioSourceGo.AddComponent<AudioSource>();
            PlayBgSound("TestBGM", 0.4f);
        }
        public void PlayBgSound(string BGMName, float value)
        {
            PlaySound(bgAudioSource, GetAudio(mAudioType.BGM, BGMName), value, true);
        }




        /// <summary>
        /// Call this before PlayMoveSound, because PlayerMoveSource is assigned only here; all
        /// three sources go on the player object taken from GameManager.
        /// </summary>
        public void Init_PlayerAudio()
        {
            Transform playerPos = GameManager.Instance.playerStats.transform;
            PlayerAudioSource = playerPos.gameObject.AddComponent<AudioSource>();
            PlayerSkillSource = playerPos.gameObject.AddComponent<AudioSource>();
            PlayerMoveSource = playerPos.gameObject.AddComponent<AudioSource>();
            Debug.Log("加载情况：" + PlayerMoveSource?.ToString());
        }

        /// <summary>
        /// 播放移动的声音
        /// </summary>
        /// <param name="str"></param>
        public void PlayMoveSound(string str)
        {
            PlaySound(PlayerMoveSource, GetStepAudio(mAudioType.Step, str), 0.5f);
        }

        public void Init_UIAudioSource()
        {
            UIAudioSource = audioSourceGo.AddComponent<AudioSource>();


        }
        public void PlayUISound(mAudioType audioType, string i)
        {
            // UI sounds share one non-looping source at 0.7 volume, so starting one replaces
            // whatever that source was playing.
            PlaySound(UIAudioSource, GetAudio(audioType, i), 0.7f);
        }
    }
}
