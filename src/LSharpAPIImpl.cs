/*
 * Bridges a UI panel to a script class run through VM.CuaEntry. OnInitialize looks the class up by
 * name and constructs an instance into hotfixScript. The lifecycle methods forward to that
 * instance's methods of the same name, and each forward is skipped while no instance exists.
 * Static helpers load a prefab panel and turn path-like names into identifier-safe strings.
 */
using Util;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Text;
using System;

/// <summary>
/// demo 那边的C#接口的纯虚类
/// </summary>
public class LSharpAPIImpl : ILSharpAPI, IInvokable
{
    /// <summary>
    /// c#脚本类
    /// </summary>
    object m_clrType;

    /// <summary>
    /// 加载预制
    /// </summary>
    public static LSharpItemPanel LoadPrefab(string path, string uiName)
    {
        // The asset name is uiName plus the EX.PREFAB suffix; if the prefab has no LSharpItemPanel
        // component, one is added.
        GameObject go = BundleManager.Inst().LoadSync<GameObject>(path, uiName + EX.PREFAB);
        LSharpItemPanel panel = go.GetComponent<LSharpItemPanel>();
        if (!panel)
        {
            panel = go.AddComponent<LSharpItemPanel>();
        }

        return panel;
    }

    /// <summary>
    /// 创建一个api
    /// </summary>
    public static ILSharpAPI New()
    {
        return new LSharpAPIImpl();
    }

    /// <summary>
    /// 格式化名称
    /// </summary>
    public static string Regular(string name)
    {
        var builder = new StringBuilder();
        // Keeps letters, digits and underscores, drops '@', maps either slash to '_', and throws
        // on any other character; for example, "ui/@main_panel" becomes "ui_main_panel".
        for (var i = 0; i < name.Length; ++i)
        {
            var ch = name[i];
            if (ch == '_' || (ch >= '0' && ch <= '9' || ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z'))
                builder.Append(ch);
            else if (ch == '@')
                continue;
            else if (ch == '/' || ch == '\\')
                builder.Append('_');
            else
                throw new Exception("invalid name : " + name);
        }

        return builder.ToString();
    }

    /// <summary>
    /// 格式化一个类型名称
    /// </summary>
    public static string RegularType(string name)
    {
        name = LSharpAPIImpl.Regular(name);
        // Capitalises the first character only when upper-casing changes it; for example,
        // "bag/item" becomes "Bag_item". An empty result is returned as it is.
        if (name.Length > 0 && char.ToUpper(name[0]) != name[0])
        {
            return char.ToUpper(name[0]) + name.Substring(1, name.Length - 1);
        }
        return name;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void OnInitialize(string name, BehaviorWrapper api)
    {
        // If no type is found, no instance is constructed and the script's OnInitialize is not
        // called.
        m_clrType = VM.CuaEntry.GetType(name);
        if (m_clrType != null)
        {
            hotfixScript = VM.CuaEntry.CtorInvoke(m_clrType);
        }
        if (hotfixScript != null)
        {
            this.CarefullyInvoke("OnInitialize", api);
        }
    }

    /// <summary>
    /// 销毁逻辑代码
    /// </summary>
    public virtual void OnUnInitialize()
    {
        if (hotfixScript != null)
        {
            this.CarefullyInvoke("OnUnInitialize");
        }
    }

    /// <summary>
    /// 显示
    /// </summary>
    public virtual void OnShow()
    {
        if (hotfixScript != null)
        {
            this.CarefullyInvoke("OnShow");
        }
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public virtual void OnHide()
    {
        if (hotfixScript != null)
        {
            this.CarefullyInvoke("OnHide");
        }
    }

    /// <summary>
    /// 调用脚本方法
    /// </summary>
    public object CarefullyInvoke(string methodName, params object[] objs)
    {
        // Passes the stored type, the method name and the instance, so this method and GetMethod
        // depend on OnInitialize having set m_clrType.
        return VM.CuaEntry.CarefullyCall(m_clrType, methodName, hotfixScript, objs);
    }

    /// <summary>
    /// 获取lua函数引用
    /// </summary>
    /// <param name="types">类型列表</param>
    public object GetMethod(string methodName, params Type[] types)
    {
        return VM.CuaEntry.GetMethod(m_clrType, methodName, types);
    }

    /// <summary>
    /// 调用
    /// </summary>
    /// <param name="method">方法句柄</param>
    /// <param name="objs">参数列表</param>
    public object Invoke(object method, params object[] objs)
    {
        // A null handle returns null without calling into VM.CuaEntry.
        if (method == null)
            return null;
        return VM.CuaEntry.Invoke(method, hotfixScript, objs);
    }

    /// <summary>
    /// 获取C#脚本代理
    /// </summary>
    public object hotfixScript
    {
        get;
        private set;
    }
}
