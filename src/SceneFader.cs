/*
 * Drives a persistent overlay CanvasGroup whose second child is a text label. FadeOut raises alpha
 * to 1 while showing either a random tip or a stage title, and FadeIn lowers alpha to 0. FadeOutIn
 * runs the two in sequence with the configured durations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneFader : MonoBehaviour
{
    private Text text;

    private CanvasGroup canvasGroup;

    public float fadeInDuration;

    public float fadeOutDuration;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        //设置提示文本
        text = transform.GetChild(1).GetComponent<Text>();

        DontDestroyOnLoad(this);

    }

    public IEnumerator FadeOutIn()
    {
        yield return FadeOut(fadeOutDuration);

        yield return FadeIn(fadeInDuration);

    }

    public IEnumerator FadeOut(float time)
    {
        text.fontStyle = FontStyle.Italic;
        text.fontSize = 47;
        // tsText must not be empty: the int form of Random.Range excludes its max, so an empty
        // array is indexed at 0 and throws.
        text.text = "小提示：" + GameManager.Instance.tsText[Random.Range(0, GameManager.Instance.tsText.Length)];

        while (canvasGroup.alpha < 1)
        {
            // Alpha is clamped at 1, so the loop ends; with time 0.5 and 0.02 s frames, each step
            // adds 0.04, about 25 frames.
            canvasGroup.alpha += Time.deltaTime / time;
            yield return null;
        }

    }

    public IEnumerator FadeIn(float time)
    {
        //已经有文本呈现在画面中就需要逐渐隐藏
        while (canvasGroup.alpha != 0)
        {
            canvasGroup.alpha -= Time.deltaTime / time;
            yield return null;
        }
    }


    public IEnumerator FadeOut(float time, string plot)
    {
        text.fontStyle = FontStyle.Bold;
        text.fontSize = 64;
        text.text = "阶段：" + plot;

        while (canvasGroup.alpha < 1)
        {
            canvasGroup.alpha += Time.deltaTime / time;
            yield return null;
        }
    }
}
