/*
 * Bridges host interfaces to script-defined objects. Each class implements one interface plus
 * ICrosserBridge and forwards every member call to a CuaInstance through that instance's
 * environment. Create must run first. It stores the instance and, once per script type, resolves
 * each interface member to a script method and records the pair in the class's static
 * _MethodCache, trying the plain member name first and then a qualified name. At call time each
 * member finds its entry using its own MethodBase as the key, then passes the instance and boxed
 * arguments to env.Call. Results are turned back into host types with Convert or
 * CrossBridgeImpl.Conv.
 */
using System;
using VM;

namespace garderel
{
    /// <summary>
    /// Adapter whose one property and five methods each run the matching script method on the
    /// wrapped instance, all routed through the shared static cache below.
    /// </summary>
    class _IChatAudioInputImpl : IChatAudioInput, ICrosserBridge
    {
        /// <summary>
        /// Flags for the reflection lookups in Create. Public is needed because the interface
        /// members are public. Lookups go by name alone, so each name must map to a single method
        /// on this class, or GetMethod throws AmbiguousMatchException.
        /// </summary>
        const System.Reflection.BindingFlags BINDING_ALL = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
        /// <summary>
        /// Script object that every member forwards to. It stays null until Create runs, and every
        /// member reads inst.type, so calling a member before Create throws NullReferenceException.
        /// </summary>
        CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            // Stored before the cache check, so that an instance of a script type that is already
            // resolved still gets its own target.
            this.inst = inst;
            // Resolution is done per script type, not per instance. Because the cache is static,
            // the second and later bridges for the same type skip every lookup below.
            if (cache.Cached(inst.type)) return;
            // The getter is looked up by its compiler name get_recording. That is the MethodBase
            // the getter reports about itself at call time, so the key stored here and the key
            // used in cache.Find are the same method.
            var getter_recording = GetType().GetMethod("get_recording", BINDING_ALL);
            // Argument types come from the reflected C# signature (none for a getter), so the
            // script method is matched against the host method's parameters. The return type is
            // left unset.
            var getter_recording_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, getter_recording), gargs = Helper.NullTypes };
            var getter_recording_method = CuaEntry.CuaMethod(inst.type, "get_recording", getter_recording_types);
            // Plain name first. A script type that implements the member explicitly is found under
            // the interface-qualified name instead. If neither name resolves, null is what gets
            // cached for this member.
            if (getter_recording_method == null) getter_recording_method = CuaEntry.CuaMethod(inst.type, "IChatAudioInput.get_recording", getter_recording_types);
            cache.Add(inst.type, getter_recording, getter_recording_method);
            // Each remaining member repeats the same three steps in turn: reflect the host method,
            // resolve the script method with its fallback, then add the pair to the cache.
            var StartRecord = GetType().GetMethod("StartRecord", BINDING_ALL);
            var StartRecord_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, StartRecord), gargs = Helper.NullTypes };
            var StartRecord_method = CuaEntry.CuaMethod(inst.type, "StartRecord", StartRecord_types);
            if (StartRecord_method == null) StartRecord_method = CuaEntry.CuaMethod(inst.type, "IChatAudioInput.StartRecord", StartRecord_types);
            cache.Add(inst.type, StartRecord, StartRecord_method);
            var StopRecord = GetType().GetMethod("StopRecord", BINDING_ALL);
            var StopRecord_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, StopRecord), gargs = Helper.NullTypes };
            var StopRecord_method = CuaEntry.CuaMethod(inst.type, "StopRecord", StopRecord_types);
            if (StopRecord_method == null) StopRecord_method = CuaEntry.CuaMethod(inst.type, "IChatAudioInput.StopRecord", StopRecord_types);
            cache.Add(inst.type, StopRecord, StopRecord_method);
            var CancelRecord = GetType().GetMethod("CancelRecord", BINDING_ALL);
            var CancelRecord_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, CancelRecord), gargs = Helper.NullTypes };
            var CancelRecord_method = CuaEntry.CuaMethod(inst.type, "CancelRecord", CancelRecord_types);
            if (CancelRecord_method == null) CancelRecord_method = CuaEntry.CuaMethod(inst.type, "IChatAudioInput.CancelRecord", CancelRecord_types);
            cache.Add(inst.type, CancelRecord, CancelRecord_method);
            var Canceling = GetType().GetMethod("Canceling", BINDING_ALL);
            var Canceling_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, Canceling), gargs = Helper.NullTypes };
            var Canceling_method = CuaEntry.CuaMethod(inst.type, "Canceling", Canceling_types);
            if (Canceling_method == null) Canceling_method = CuaEntry.CuaMethod(inst.type, "IChatAudioInput.Canceling", Canceling_types);
            cache.Add(inst.type, Canceling, Canceling_method);
            var Resuming = GetType().GetMethod("Resuming", BINDING_ALL);
            var Resuming_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, Resuming), gargs = Helper.NullTypes };
            var Resuming_method = CuaEntry.CuaMethod(inst.type, "Resuming", Resuming_types);
            if (Resuming_method == null) Resuming_method = CuaEntry.CuaMethod(inst.type, "IChatAudioInput.Resuming", Resuming_types);
            cache.Add(inst.type, Resuming, Resuming_method);
        }
        public bool recording
        {
            get
            {
                // Inside the getter, GetCurrentMethod yields get_recording, the key registered in
                // Create.
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // Convert.ToBoolean takes the script's boxed result. A null result reads as false,
                // a nonzero number as true, and a string such as "True" is parsed. A value that is
                // not convertible throws InvalidCastException.
                return Convert.ToBoolean(inst.type.env.Call(cuafun, inst, null));
            }
            set
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // The new value is boxed into a one-element array and passed to whatever
                // cache.Find returned for this accessor.
                inst.type.env.Call(cuafun, inst, new object[] { value });
            }
        }
        public void StartRecord()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // A null argument list is passed because the method takes no parameters, and any value
            // the script returns is discarded.
            inst.type.env.Call(cuafun, inst, null);
        }
        public void StopRecord()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, null);
        }
        public void CancelRecord()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, null);
        }
        public void Canceling()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, null);
        }
        public void Resuming()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, null);
        }
        /// <summary>
        /// Shared by every instance of this bridge class and keyed by script type plus host method,
        /// so a script type's methods are resolved once for as long as the class is loaded.
        /// Declared last, but static initialization sets it before Create first runs.
        /// </summary>
        static _MethodCache cache = new _MethodCache();
    }
    /// <summary>
    /// Adapter for a single method that forwards a float to the script object's HideAtTime.
    /// </summary>
    class _ILoadingFrameImpl : ILoadingFrame, ICrosserBridge
    {
        const System.Reflection.BindingFlags BINDING_ALL = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
        CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type)) return;
            // A name-only lookup is enough because this interface has a single method.
            var HideAtTime = GetType().GetMethod("HideAtTime", BINDING_ALL);
            var HideAtTime_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, HideAtTime), gargs = Helper.NullTypes };
            var HideAtTime_method = CuaEntry.CuaMethod(inst.type, "HideAtTime", HideAtTime_types);
            // The fallback here is qualified with the garderel namespace, while the chat and touch
            // bridges use the bare interface name. A script type that implements the member
            // explicitly must use the matching form.
            if (HideAtTime_method == null) HideAtTime_method = CuaEntry.CuaMethod(inst.type, "garderel.ILoadingFrame.HideAtTime", HideAtTime_types);
            cache.Add(inst.type, HideAtTime, HideAtTime_method);
        }
        public void HideAtTime(float time)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // The float is boxed into the argument array as is. For example, HideAtTime(1.5f)
            // passes an object array holding 1.5f. Any script result is dropped.
            inst.type.env.Call(cuafun, inst, new object[] { time });
        }
        /// <summary>
        /// Cache for this class only, separate from every other bridge's cache, keyed the same way.
        /// </summary>
        static _MethodCache cache = new _MethodCache();
    }
    /// <summary>
    /// Adapter for eight pointer and drag callbacks. Each callback takes one PointerEventData from
    /// Unity's EventSystems and hands it to the script object unchanged.
    /// </summary>
    class _ITouchMessageImpl : ITouchMessage, ICrosserBridge
    {
        const System.Reflection.BindingFlags BINDING_ALL = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
        CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type)) return;
            // All eight callbacks share one signature, so Helper.MakeParameters gives each the
            // same argument types and they differ only by name. The script type may implement any
            // mix of plain and ITouchMessage-qualified names.
            var OnPointerClick = GetType().GetMethod("OnPointerClick", BINDING_ALL);
            var OnPointerClick_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnPointerClick), gargs = Helper.NullTypes };
            var OnPointerClick_method = CuaEntry.CuaMethod(inst.type, "OnPointerClick", OnPointerClick_types);
            if (OnPointerClick_method == null) OnPointerClick_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnPointerClick", OnPointerClick_types);
            cache.Add(inst.type, OnPointerClick, OnPointerClick_method);
            var OnPointerDown = GetType().GetMethod("OnPointerDown", BINDING_ALL);
            var OnPointerDown_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnPointerDown), gargs = Helper.NullTypes };
            var OnPointerDown_method = CuaEntry.CuaMethod(inst.type, "OnPointerDown", OnPointerDown_types);
            if (OnPointerDown_method == null) OnPointerDown_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnPointerDown", OnPointerDown_types);
            cache.Add(inst.type, OnPointerDown, OnPointerDown_method);
            var OnPointerUp = GetType().GetMethod("OnPointerUp", BINDING_ALL);
            var OnPointerUp_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnPointerUp), gargs = Helper.NullTypes };
            var OnPointerUp_method = CuaEntry.CuaMethod(inst.type, "OnPointerUp", OnPointerUp_types);
            if (OnPointerUp_method == null) OnPointerUp_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnPointerUp", OnPointerUp_types);
            cache.Add(inst.type, OnPointerUp, OnPointerUp_method);
            var OnPointerExit = GetType().GetMethod("OnPointerExit", BINDING_ALL);
            var OnPointerExit_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnPointerExit), gargs = Helper.NullTypes };
            var OnPointerExit_method = CuaEntry.CuaMethod(inst.type, "OnPointerExit", OnPointerExit_types);
            if (OnPointerExit_method == null) OnPointerExit_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnPointerExit", OnPointerExit_types);
            cache.Add(inst.type, OnPointerExit, OnPointerExit_method);
            var OnBeginDrag = GetType().GetMethod("OnBeginDrag", BINDING_ALL);
            var OnBeginDrag_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnBeginDrag), gargs = Helper.NullTypes };
            var OnBeginDrag_method = CuaEntry.CuaMethod(inst.type, "OnBeginDrag", OnBeginDrag_types);
            if (OnBeginDrag_method == null) OnBeginDrag_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnBeginDrag", OnBeginDrag_types);
            cache.Add(inst.type, OnBeginDrag, OnBeginDrag_method);
            var OnDrag = GetType().GetMethod("OnDrag", BINDING_ALL);
            var OnDrag_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnDrag), gargs = Helper.NullTypes };
            var OnDrag_method = CuaEntry.CuaMethod(inst.type, "OnDrag", OnDrag_types);
            if (OnDrag_method == null) OnDrag_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnDrag", OnDrag_types);
            cache.Add(inst.type, OnDrag, OnDrag_method);
            var OnEndDrag = GetType().GetMethod("OnEndDrag", BINDING_ALL);
            var OnEndDrag_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnEndDrag), gargs = Helper.NullTypes };
            var OnEndDrag_method = CuaEntry.CuaMethod(inst.type, "OnEndDrag", OnEndDrag_types);
            if (OnEndDrag_method == null) OnEndDrag_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnEndDrag", OnEndDrag_types);
            cache.Add(inst.type, OnEndDrag, OnEndDrag_method);
            var OnStationary = GetType().GetMethod("OnStationary", BINDING_ALL);
            var OnStationary_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnStationary), gargs = Helper.NullTypes };
            var OnStationary_method = CuaEntry.CuaMethod(inst.type, "OnStationary", OnStationary_types);
            if (OnStationary_method == null) OnStationary_method = CuaEntry.CuaMethod(inst.type, "ITouchMessage.OnStationary", OnStationary_types);
            cache.Add(inst.type, OnStationary, OnStationary_method);
        }
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // No conversion is done here; the event object goes into the argument array as
            // received, and the script result is ignored.
            inst.type.env.Call(cuafun, inst, new object[] { eventData });
        }
        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // Same forwarding as OnPointerClick; only the cache key, the pressed-down callback's
            // own MethodBase, differs.
            inst.type.env.Call(cuafun, inst, new object[] { eventData });
        }
        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, new object[] { eventData });
        }
        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, new object[] { eventData });
        }
        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // The drag callbacks follow the same pattern, each resolved to its own script method
            // under its own name.
            inst.type.env.Call(cuafun, inst, new object[] { eventData });
        }
        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, new object[] { eventData });
        }
        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, new object[] { eventData });
        }
        /// <summary>
        /// The parameter is named ev instead of eventData, but the forwarding is identical, since
        /// the cache key is the method and parameter names play no part in it.
        /// </summary>
        public void OnStationary(UnityEngine.EventSystems.PointerEventData ev)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // The event is boxed as the only argument, matching the single PointerEventData
            // parameter that MakeParameters recorded for this method in Create.
            inst.type.env.Call(cuafun, inst, new object[] { ev });
        }
        /// <summary>
        /// Holds the resolved entries for all eight callbacks of each script type.
        /// </summary>
        static _MethodCache cache = new _MethodCache();
    }
    /// <summary>
    /// Adapter for one method that forwards a millisecond step count to the script object.
    /// </summary>
    class _ILockStepUpdateImpl : ILockStepUpdate, ICrosserBridge
    {
        const System.Reflection.BindingFlags BINDING_ALL = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
        CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type)) return;
            // A script type that implements this member explicitly must use the
            // namespace-qualified form that follows.
            var OnLockStepUpdate = GetType().GetMethod("OnLockStepUpdate", BINDING_ALL);
            var OnLockStepUpdate_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnLockStepUpdate), gargs = Helper.NullTypes };
            var OnLockStepUpdate_method = CuaEntry.CuaMethod(inst.type, "OnLockStepUpdate", OnLockStepUpdate_types);
            if (OnLockStepUpdate_method == null) OnLockStepUpdate_method = CuaEntry.CuaMethod(inst.type, "garderel.ILockStepUpdate.OnLockStepUpdate", OnLockStepUpdate_types);
            cache.Add(inst.type, OnLockStepUpdate, OnLockStepUpdate_method);
        }
        public void OnLockStepUpdate(int deltaMs)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // deltaMs is boxed as an int and passed unchanged. For example, a 33 ms step reaches
            // the script as 33.
            inst.type.env.Call(cuafun, inst, new object[] { deltaMs });
        }
        /// <summary>
        /// Kept apart from _IAIInterfaceImpl's cache even though both bridge OnLockStepUpdate,
        /// because each class has its own static field and keys by its own MethodInfo.
        /// </summary>
        static _MethodCache cache = new _MethodCache();
    }
    /// <summary>
    /// Adapter for start, stop and per-step updates on a script object. Each of the three members
    /// is resolved in Create and run through env.Call.
    /// </summary>
    class _IAIInterfaceImpl : IAIInterface, ICrosserBridge
    {
        const System.Reflection.BindingFlags BINDING_ALL = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
        CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type)) return;
            // Start, Stop and OnLockStepUpdate are resolved in this order, each with a
            // garderel.IAIInterface-qualified fallback.
            var Start = GetType().GetMethod("Start", BINDING_ALL);
            var Start_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, Start), gargs = Helper.NullTypes };
            var Start_method = CuaEntry.CuaMethod(inst.type, "Start", Start_types);
            if (Start_method == null) Start_method = CuaEntry.CuaMethod(inst.type, "garderel.IAIInterface.Start", Start_types);
            cache.Add(inst.type, Start, Start_method);
            var Stop = GetType().GetMethod("Stop", BINDING_ALL);
            var Stop_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, Stop), gargs = Helper.NullTypes };
            var Stop_method = CuaEntry.CuaMethod(inst.type, "Stop", Stop_types);
            if (Stop_method == null) Stop_method = CuaEntry.CuaMethod(inst.type, "garderel.IAIInterface.Stop", Stop_types);
            cache.Add(inst.type, Stop, Stop_method);
            // The fallback name is qualified with IAIInterface, not ILockStepUpdate, so an
            // explicit implementation must name this interface.
            var OnLockStepUpdate = GetType().GetMethod("OnLockStepUpdate", BINDING_ALL);
            var OnLockStepUpdate_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnLockStepUpdate), gargs = Helper.NullTypes };
            var OnLockStepUpdate_method = CuaEntry.CuaMethod(inst.type, "OnLockStepUpdate", OnLockStepUpdate_types);
            if (OnLockStepUpdate_method == null) OnLockStepUpdate_method = CuaEntry.CuaMethod(inst.type, "garderel.IAIInterface.OnLockStepUpdate", OnLockStepUpdate_types);
            cache.Add(inst.type, OnLockStepUpdate, OnLockStepUpdate_method);
        }
        public void Start()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // No arguments, and any script result is discarded; the same holds for Stop.
            inst.type.env.Call(cuafun, inst, null);
        }
        public void Stop()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cuafun, inst, null);
        }
        public void OnLockStepUpdate(int deltaMs)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // Forwards deltaMs exactly as the lock-step bridge does, but looks it up in this
            // class's own cache.
            inst.type.env.Call(cuafun, inst, new object[] { deltaMs });
        }
        /// <summary>
        /// Holds the three resolved entries per script type for this bridge.
        /// </summary>
        static _MethodCache cache = new _MethodCache();
    }
    /// <summary>
    /// Adapter for six properties and three methods of a player held by a script object. Getters
    /// convert the script's result back to the declared host type.
    /// </summary>
    class _IPlayerImpl : IPlayer, ICrosserBridge
    {
        const System.Reflection.BindingFlags BINDING_ALL = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
        CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type)) return;
            // Each property is registered under its get_ accessor name, the key its getter reports
            // through GetCurrentMethod.
            var getter_playerId = GetType().GetMethod("get_playerId", BINDING_ALL);
            var getter_playerId_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, getter_playerId), gargs = Helper.NullTypes };
            var getter_playerId_method = CuaEntry.CuaMethod(inst.type, "get_playerId", getter_playerId_types);
            if (getter_playerId_method == null) getter_playerId_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.get_playerId", getter_playerId_types);
            cache.Add(inst.type, getter_playerId, getter_playerId_method);
            var getter_camp = GetType().GetMethod("get_camp", BINDING_ALL);
            var getter_camp_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, getter_camp), gargs = Helper.NullTypes };
            var getter_camp_method = CuaEntry.CuaMethod(inst.type, "get_camp", getter_camp_types);
            if (getter_camp_method == null) getter_camp_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.get_camp", getter_camp_types);
            cache.Add(inst.type, getter_camp, getter_camp_method);
            var getter_pdp = GetType().GetMethod("get_pdp", BINDING_ALL);
            var getter_pdp_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, getter_pdp), gargs = Helper.NullTypes };
            var getter_pdp_method = CuaEntry.CuaMethod(inst.type, "get_pdp", getter_pdp_types);
            if (getter_pdp_method == null) getter_pdp_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.get_pdp", getter_pdp_types);
            cache.Add(inst.type, getter_pdp, getter_pdp_method);
            var getter_robot = GetType().GetMethod("get_robot", BINDING_ALL);
            var getter_robot_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, getter_robot), gargs = Helper.NullTypes };
            var getter_robot_method = CuaEntry.CuaMethod(inst.type, "get_robot", getter_robot_types);
            if (getter_robot_method == null) getter_robot_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.get_robot", getter_robot_types);
            cache.Add(inst.type, getter_robot, getter_robot_method);
            var getter_linkbroken = GetType().GetMethod("get_linkbroken", BINDING_ALL);
            var getter_linkbroken_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, getter_linkbroken), gargs = Helper.NullTypes };
            var getter_linkbroken_method = CuaEntry.CuaMethod(inst.type, "get_linkbroken", getter_linkbroken_types);
            if (getter_linkbroken_method == null) getter_linkbroken_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.get_linkbroken", getter_linkbroken_types);
            cache.Add(inst.type, getter_linkbroken, getter_linkbroken_method);
            var getter_loadProgress = GetType().GetMethod("get_loadProgress", BINDING_ALL);
            var getter_loadProgress_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, getter_loadProgress), gargs = Helper.NullTypes };
            var getter_loadProgress_method = CuaEntry.CuaMethod(inst.type, "get_loadProgress", getter_loadProgress_types);
            if (getter_loadProgress_method == null) getter_loadProgress_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.get_loadProgress", getter_loadProgress_types);
            cache.Add(inst.type, getter_loadProgress, getter_loadProgress_method);
            // The three plain methods follow the properties and use the same plain-then-qualified
            // resolution.
            var OnLinkBroken = GetType().GetMethod("OnLinkBroken", BINDING_ALL);
            var OnLinkBroken_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnLinkBroken), gargs = Helper.NullTypes };
            var OnLinkBroken_method = CuaEntry.CuaMethod(inst.type, "OnLinkBroken", OnLinkBroken_types);
            if (OnLinkBroken_method == null) OnLinkBroken_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.OnLinkBroken", OnLinkBroken_types);
            cache.Add(inst.type, OnLinkBroken, OnLinkBroken_method);
            var OnReconnect = GetType().GetMethod("OnReconnect", BINDING_ALL);
            var OnReconnect_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, OnReconnect), gargs = Helper.NullTypes };
            var OnReconnect_method = CuaEntry.CuaMethod(inst.type, "OnReconnect", OnReconnect_types);
            if (OnReconnect_method == null) OnReconnect_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.OnReconnect", OnReconnect_types);
            cache.Add(inst.type, OnReconnect, OnReconnect_method);
            var SetLoadProgress = GetType().GetMethod("SetLoadProgress", BINDING_ALL);
            var SetLoadProgress_types = new MethodTypes { returnType = null, args = Helper.MakeParameters(inst.type.env, SetLoadProgress), gargs = Helper.NullTypes };
            var SetLoadProgress_method = CuaEntry.CuaMethod(inst.type, "SetLoadProgress", SetLoadProgress_types);
            if (SetLoadProgress_method == null) SetLoadProgress_method = CuaEntry.CuaMethod(inst.type, "garderel.IPlayer.SetLoadProgress", SetLoadProgress_types);
            cache.Add(inst.type, SetLoadProgress, SetLoadProgress_method);
        }
        public long playerId
        {
            get
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // Convert.ToInt64 takes whatever numeric type the script returns. A fractional
                // value is rounded to nearest with ties to even, so 7.5 gives 8 and 6.5 gives 6,
                // and a null result gives 0.
                return Convert.ToInt64(inst.type.env.Call(cuafun, inst, null));
            }
            set
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // The long is boxed and passed as the only argument to whatever cache.Find
                // returned for this accessor.
                inst.type.env.Call(cuafun, inst, new object[] { value });
            }
        }
        public Camp camp
        {
            get
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // The result is read as an int and cast to Camp. The cast does not check that the
                // number is a defined Camp value, so 99 comes through as (Camp)99, and a null
                // result becomes (Camp)0.
                return (Camp)Convert.ToInt32(inst.type.env.Call(cuafun, inst, null));
            }
            set
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // The value is passed as the boxed enum itself; no conversion to int happens on
                // the way in.
                inst.type.env.Call(cuafun, inst, new object[] { value });
            }
        }
        public global::garderel.vellabex.ProtoDetailPlayer pdp
        {
            get
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // Object-valued results are kept as object until converted below.
                var iret = inst.type.env.Call(cuafun, inst, null);
                // CrossBridgeImpl.Conv is given the interface type and the property name, and the
                // as cast follows, so a converted value of any other type reads as null instead of
                // throwing.
                return CrossBridgeImpl.Conv(typeof(IPlayer), "pdp", iret) as global::garderel.vellabex.ProtoDetailPlayer;
            }
            set
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                inst.type.env.Call(cuafun, inst, new object[] { value });
            }
        }
        public global::garderel.vellabex.GMapPvpLoadNotify.Robot robot
        {
            get
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                var iret = inst.type.env.Call(cuafun, inst, null);
                // Same two-step conversion as pdp, keyed by the property name robot. A result that
                // is not a Robot reads as null.
                return CrossBridgeImpl.Conv(typeof(IPlayer), "robot", iret) as global::garderel.vellabex.GMapPvpLoadNotify.Robot;
            }
            set
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                inst.type.env.Call(cuafun, inst, new object[] { value });
            }
        }
        public bool linkbroken
        {
            get
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // As with recording, a null result reads as false and a nonzero number as true.
                return Convert.ToBoolean(inst.type.env.Call(cuafun, inst, null));
            }
            set
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                inst.type.env.Call(cuafun, inst, new object[] { value });
            }
        }
        public int loadProgress
        {
            get
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                // Convert.ToInt32 rounds ties to even, so a script value of 2.5 yields 2. A value
                // beyond the int range throws OverflowException.
                return Convert.ToInt32(inst.type.env.Call(cuafun, inst, null));
            }
            set
            {
                var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                inst.type.env.Call(cuafun, inst, new object[] { value });
            }
        }
        public void OnLinkBroken()
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // No arguments; any script result is dropped.
            inst.type.env.Call(cuafun, inst, null);
        }
        public void OnReconnect(int value)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // value is the only argument passed to the script method.
            inst.type.env.Call(cuafun, inst, new object[] { value });
        }
        public void SetLoadProgress(int loadProgress)
        {
            var cuafun = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // The bridge keeps no state of its own, so whether loadProgress reflects this call
            // depends entirely on the script method.
            inst.type.env.Call(cuafun, inst, new object[] { loadProgress });
        }
        /// <summary>
        /// Holds the nine resolved entries per script type, six getters and three methods.
        /// </summary>
        static _MethodCache cache = new _MethodCache();
    }
}
