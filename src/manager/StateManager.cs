using System.Collections.Generic;
using garderel;

/// <summary>
/// The client's top state (Login, Cg, Main). Entering Login logs the modules in, entering Main
/// runs their OnMainEnter and leaving it their OnMainExit; logging out runs OnLogout.
/// </summary>
public class StateManager : Singleton<StateManager>
{
    readonly List<IModule> m_modules;

    public StateManager(params IModule[] modules)
    {
        m_modules = new List<IModule>(modules);
    }

    public StateType state { get; private set; }
    public int value { get; private set; }

    public void Change(StateType next, int value)
    {
        var last = state;
        if (last == StateType.Main && next != StateType.Main) m_modules.ForEach(it => it.OnMainExit());
        if (last != StateType.Unknown && next == StateType.Login) m_modules.ForEach(it => it.OnLogout());
        state = next;
        this.value = value;
        if (next == StateType.Login) m_modules.ForEach(it => it.OnLogin());
        if (next == StateType.Main && last != StateType.Main) m_modules.ForEach(it => it.OnMainEnter());
        Util.Logger.Instance.Info("state " + last + " -> " + next + " (" + value + ")");
    }

    /// <summary>
    /// Returns to state after a failure; value says why.
    /// </summary>
    public void PopWithFailed(StateType state, int value)
    {
        Change(state, value);
    }
}
