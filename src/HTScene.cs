/*
 * Base scene record holding a name and a load-direct flag, plus empty virtual hooks.
 * HTSceneManager calls these hooks in order around a switch: the old scene's OnPreUnLoad, the new
 * scene's OnPreLoad, then after the load the old scene's OnPostUnLoad and the new scene's
 * OnPostLoad.
 */
using UnityEngine;

/// <summary>
/// 所有场景的基类
/// </summary>
public class HTScene
{
    protected string name_;

    protected bool isLoadDirect_ = false;

    public HTScene() { }

    public virtual void Init() { }

    /// <summary>
    /// With isLoadDirect true, HTSceneManager loads the scene itself asynchronously; with false, it
    /// goes through the loading scene.
    /// </summary>
    public virtual void Init(string name, bool isLoadDirect)
    {
        name_ = name;

        isLoadDirect_ = isLoadDirect;
    }

    public virtual void Init(string name)
    {
        // Defaults to loading through the loading scene.
        Init(name, false);
    }

    public virtual string GetName()
    {
        return name_;
    }

    /// <summary>
    /// 切换场景之前的回调函数
    /// </summary>
    public virtual void OnPreLoad() { }

    /// <summary>
    /// 场景切换之后，用来初始化新场景的回调函数
    /// </summary>
    public virtual void OnPostLoad(HTScene lastScene) { }

    /// <summary>
    /// 卸载新场景之前的回调函数
    /// </summary>
    public virtual void OnPreUnLoad(HTScene nextScene) { }

    /// <summary>
    /// 卸载新场景之后的回调函数
    /// </summary>
    public virtual void OnPostUnLoad() { }

    /// <summary>
    /// 是由loadingscene处理加载还是这个HTScene自己处理加载
    /// </summary>
    /// <returns></returns>
    public virtual bool IsLoadDirect()
    {
        return isLoadDirect_;
    }
}
