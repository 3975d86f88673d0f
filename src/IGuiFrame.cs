/*
 * Declares the contracts that list, display, scene, factory, plugin and frame code work through;
 * only interfaces are here, so beyond their signatures no behaviour or call order is fixed.
 * IListItemBase<TValue> extends IListItem with a typed value and a typed list. ISuperDisplayImpl
 * binds list items that are both Unity components and IListItemBase<TValue> to a display logic.
 * IGuiFrame carries the same three invoke methods as IInvokable without inheriting it, while
 * ILSharpAPI does inherit IInvokable.
 */
using garderel;
public interface I3DDragListener
{
    void OnSlipping(float offset);
    void OnFocus(int index);
    void OnLoseFocus(int index);
}

public interface ILayout
{
    /// <summary>
    /// Gets the container and the whole element list in one call, so a single call places every
    /// element.
    /// </summary>
    void OnLayout(UnityEngine.RectTransform container, System.Collections.Generic.List<IListItem> elements);
}

public interface IListRectableAttach
{
    void Attach(IListRectable rectable);
}

public interface IListRectable
{
    /// <summary>
    /// Size is asked for per index, so entries need not share one size.
    /// </summary>
    UnityEngine.Vector2 Size(int index);
}

public interface IItemSelectDisplayer
{
    void OnInitialize(IListItem it);
    void OnUnInitialize();
    void Select(bool flag);
}

public interface IPrefabLoader
{
    UnityEngine.GameObject Load(string path, string name);
}

public interface IActionState
{
    void Enter();
    void Leave();

    void SubEnter(int value);
    void SubLeave(int value);
    void SubDone(int value);
}

public interface IAMRVisit
{
    int GetData(System.IntPtr m_cpp, int offset, int maxLength);
}

public interface ICacheDataVisit<KEY, VALUE>
{
    void Flush(KEY key, VALUE data);
}

public interface IChatAudioInput
{
    bool recording
    {
        get;
    }
    void StartRecord();
    void StopRecord();
    void CancelRecord();
    void Canceling();
    void Resuming();
}

public interface ICleanable
{
    void Clean();
}

public interface IFactory<TItem>
{
    void OnUnInitialize();
    void DeleteItem(TItem item);
}

/// <summary>
/// NewItem builds an item from a TDef; deleting items and teardown come from IFactory&lt;TItem&gt;.
/// </summary>
public interface IPrefabFactory<TItem, TDef> : IFactory<TItem>
{
    TItem NewItem(TDef listItem);
}

public interface IPluginLib
{
    void Initialize(UnityEngine.AndroidJavaClass unityPlayer, UnityEngine.AndroidJavaObject toaster, UnityEngine.GameObject msgReceiver, bool debugMode);
    void UnInitialize();
    void Update();
}

public interface IPoolVisit<KEY, VALUE>
{
    bool Exist(KEY key);
    VALUE Get(KEY key);
}

public interface ISceneLoad
{
    /// <summary>
    /// prepare takes a GameObject and returns an IEnumerator, so it can be stepped as a coroutine;
    /// allDone takes no arguments.
    /// </summary>
    void Begin(string scene, System.Func<UnityEngine.GameObject, System.Collections.IEnumerator> prepare, bool autoSet, System.Action allDone);
    void SubLeave();
    bool IsSwitching();
    void CompleteSwitch();
}

/// <summary>
/// Internal, and TItem must be a Unity Component that also implements IListItemBase&lt;TValue&gt;.
/// </summary>
internal interface ISuperDisplayImpl<TItem, TValue> where TItem : UnityEngine.Component, IListItemBase<TValue>
{
    bool isCustom
    {
        get;
    }
    int column
    {
        get;
    }
    int row
    {
        get;
    }
    void SetValues(int column);
    /// <summary>
    /// center defaults to false, so callers may leave it out.
    /// </summary>
    void Goto(int index, bool center = false);
    RangeValue DisplayCount();
    void Layout(UnityEngine.RectTransform rc, int index);
    ISuperDisplayImpl<TItem, TValue> Attach(ISuperLogic<TItem, TValue> displayer, AlignSuper autoInterval);
}

public interface ITree<TTreeItem, TValue> where TTreeItem : ITreeItem<TTreeItem, TValue>
{
    TTreeItem Find(System.Predicate<TTreeItem> match);
    TTreeItem New(UnityEngine.Transform parent);
    void Free(TTreeItem it);
    void Relay();
    void Clear();
}

public interface IUIFXRender
{
    void Render(System.Collections.Generic.List<UIParticle> paricles, UnityEngine.Material material);
}

#region 组合继承虚拟

public interface IInvokable
{
    object CarefullyInvoke(string methodName, params object[] objs);
    object GetMethod(string methodName, params System.Type[] types);
    object Invoke(object method, params object[] objs);
}

public interface IGuiFrame
{
    bool TransparentMessage
    {
        get;
    }
    bool Fullscreen
    {
        get;
    }
    bool AutoRelease
    {
        get;
    }
    bool TopMost
    {
        get;
    }
    bool FirstLevelFrame
    {
        get;
    }
    FrameParam.DisplayAnim displayAnim
    {
        get;
    }

    bool hideAnimEnable
    {
        get;
    }

    /// <summary>
    /// These match IInvokable's three methods, but IGuiFrame does not inherit IInvokable, so an
    /// IGuiFrame can be used as an IInvokable only if its class implements both.
    /// </summary>
    object CarefullyInvoke(string methodName, params object[] objs);
    object GetMethod(string methodName, params System.Type[] types);
    object Invoke(object method, params object[] objs);
}

/// <summary>
/// Inherits IInvokable, so an implementer also supplies its three invoke methods.
/// </summary>
public interface ILSharpAPI : IInvokable
{ 
    object hotfixScript
    {
        get;
    }
    void OnInitialize(string name, BehaviorWrapper api);
    void OnUnInitialize();
    void OnShow();
    void OnHide();
}
#endregion

#region 基础接口

public interface IListItem
{
    int index { get; set; }
    IListBase ListComponent { get; set; }
}

public interface IListItemBase<TValue> : IListItem
{
    TValue AttachValue { get; set; }
    /// <summary>
    /// Declares a new ListComponent of type IGuiList&lt;TValue&gt; that hides IListItem's IListBase
    /// one, so an implementer supplies both, at least one of them explicitly.
    /// </summary>
    IGuiList<TValue> ListComponent { get; set; }
}

#endregion
