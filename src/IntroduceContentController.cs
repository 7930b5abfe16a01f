using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 管理每一类的问题回答
/// </summary>
public class IntroduceContentController : MonoBehaviour
{
    /// <summary>
    /// 问答的根目录
    /// </summary>
    public GameObject parent;
    /// <summary>
    /// 用来生成的预设
    /// </summary>
    public GameObject preItem;

    /// <summary>
    /// 初始化问答列表
    /// </summary>
    /// <param name="configs">问答数据的列表</param>
    public void Init(List<HelpConfig> configs)
    {
        // Adds one child per entry and never clears the old ones, so Init is meant to run once per
        // object.
        for (int i = 0; i < configs.Count; i++)
        {
            GameObject go = NGUITools.AddChild(parent, preItem);
            go.SetActive(true);
            go.GetComponent<IntroduceItem>().Init(configs[i]);
        }

        // The table is repositioned once, after all rows exist.
        parent.GetComponent<UITable>().Reposition();
    }
}
