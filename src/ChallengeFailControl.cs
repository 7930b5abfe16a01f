using UnityEngine;

/// <summary>
/// Failure details for the challenge result screen: the two pass conditions with what was reached,
/// and the patients of the run from the server's "patientInfo" ([{configId, num}]).
/// </summary>
public class ChallengeFailControl : MonoBehaviour
{
    public UILabel failTip;
    public UILabel condition1Lab;
    public UILabel condition2Lab;
    public UIGrid patientGrid;
    //病人子项：头像和数量
    public GameObject patientItem;

    public void Init(JsonValue patientJson)
    {
        ChallengeManager manager = ChallengeManager.GetInstance();
        ChallengeConfig config = manager.curChallengeConfig;
        failTip.text = LanguageManager.GetInstance().GetText("challenge_fail_tip");
        condition1Lab.text = GetConditionText(manager, config.condition1);
        condition2Lab.text = GetConditionText(manager, config.condition2);

        NGUIUtility.ClearChildren(patientGrid.gameObject);
        patientItem.SetActive(true);
        for (int i = 0; i < patientJson.GetLength(); i++)
        {
            JsonValue one = patientJson.Get(i);
            GameObject go = NGUITools.AddChild(patientGrid.gameObject, patientItem);
            go.GetComponentInChildren<UISprite>().spriteName = one.Get("configId").GetInt().ToString();
            go.GetComponentInChildren<UILabel>().text = "x" + one.Get("num").GetInt();
        }
        patientItem.SetActive(false);
        patientGrid.Reposition();
    }

    /// <summary>
    /// The condition text with the value reached and the target, e.g. "... 12/20"; rates carry "%".
    /// </summary>
    private string GetConditionText(ChallengeManager manager, ChallengePassCondition condition)
    {
        string sign = condition.conditionType == ChallengeConditionType.CureRate ? "%" : string.Empty;
        string desc = LanguageManager.GetInstance().GetText("challenge_pass_condition_" + (int)condition.conditionType);
        return string.Format(desc, condition.num + sign) + " " + manager.GetCurConditionNum(condition) + sign + "/" + condition.num + sign;
    }
}
