/*
 * Fills one question entry from a help config: the question label gets localized text, and the
 * localized answer is split so that each line becomes its own answer child from answerPre under
 * answerParent.
 */
using UnityEngine;

/// <summary>
/// 问题回答的预设
/// </summary>
public class IntroduceItem : MonoBehaviour 
{
    /// <summary>
    /// 问题的物体
    /// </summary>
    public UILabel question;

    /// <summary>
    /// 回答的预设
    /// </summary>
    public GameObject answerPre;
    /// <summary>
    /// 回答生成的目录
    /// </summary>
    public GameObject answerParent;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="config">配置表中的数据</param>
    public void Init(HelpConfig config)
    {
        // An answer text holding one newline yields two answer children; text without a newline
        // yields one.
        string[] texts = LanguageManager.GetInstance().GetText(config.answer).Split('\n');
        gameObject.name = config.question;
        question.text = LanguageManager.GetInstance().GetText(config.question);
        for (int i = 0; i < texts.Length; i++)
        {
            GameObject go = NGUITools.AddChild(answerParent, answerPre);
            go.SetActive(true);
            go.GetComponent<RichDialogBaseNGUI>().realStr = texts[i];
        }

        answerParent.GetComponent<UITable>().Reposition();
    }
}
