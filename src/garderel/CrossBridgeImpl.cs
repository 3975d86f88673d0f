/*
 * Links host interface types to bridge classes in the VM environment, and keeps a list of
 * converters for the values that script methods return. The parameterless Reg pairs each interface
 * type with its _XxxImpl class through VM.Env.RegCrosser. Each bridge method passes its script
 * result through Conv, keyed by interface type and method name. Conv applies a converter added
 * with Reg(type, method, conv), or returns the value unchanged when none matches.
 */
using System.Collections.Generic;
using System;

namespace garderel {
    public class CrossBridgeImpl {
        /// <summary>
        /// One converter entry, matched on both the declaring type and the method name.
        /// </summary>
        private class Convert {
            public Type type;
            public string method;
            public Func<object, object> conv;
        }

        private static List<Convert> m_converts = new List<Convert>();
        /// <summary>
        /// Each call pairs a host interface or type with the bridge class that forwards its calls
        /// into a script instance.
        /// </summary>
        public static void Reg() {
            VM.Env.RegCrosser (typeof(IDisposable), typeof(_IDisposableImpl));
            VM.Env.RegCrosser (typeof(System.Collections.IEnumerator), typeof(_IEnumeratorImpl));
            VM.Env.RegCrosser (typeof(System.Collections.IEnumerable), typeof(_IEnumerableImpl));
            VM.Env.RegCrosser (typeof(Util.ILogger), typeof(_ILoggerImpl));
            VM.Env.RegCrosser (typeof(Util.IYieldInstruction), typeof(_IYieldInstructionImpl));
            VM.Env.RegCrosser (typeof(Util.ISerializable), typeof(_ISerializableImpl));
            VM.Env.RegCrosser (typeof(Util.ICfgSerializer), typeof(_ICfgSerializerImpl));
            VM.Env.RegCrosser (typeof(Util.AutoRelease), typeof(_AutoReleaseImpl));
            VM.Env.RegCrosser (typeof(IModule), typeof(_IModuleImpl));
            VM.Env.RegCrosser (typeof(IGameEvent), typeof(_IGameEventImpl));
            VM.Env.RegCrosser (typeof(Net.IProto), typeof(_IProtoImpl));
            VM.Env.RegCrosser (typeof(Net.IProtoFactory), typeof(_IProtoFactoryImpl));
            VM.Env.RegCrosser (typeof(IActionState), typeof(_IActionStateImpl));
            VM.Env.RegCrosser (typeof(IChatAudioInput), typeof(_IChatAudioInputImpl));
            VM.Env.RegCrosser (typeof(ILoadingFrame), typeof(_ILoadingFrameImpl));
            VM.Env.RegCrosser (typeof(ITouchMessage), typeof(_ITouchMessageImpl));
            VM.Env.RegCrosser (typeof(ILockStepUpdate), typeof(_ILockStepUpdateImpl));
			VM.Env.RegCrosser (typeof(IAIInterface), typeof(_IAIInterfaceImpl));
			VM.Env.RegCrosser (typeof(IPlayer), typeof(_IPlayerImpl));
			VM.Env.RegCrosser (typeof(AIScriptManager.Impl), typeof(_ImplImpl));
			VM.Env.RegCrosser (typeof(IListRectable), typeof(_IListRectableImpl));
			VM.Env.RegCrosser (typeof(IArea2D), typeof(_IArea2DImpl));
        }
        /// <summary>
        /// Entries are appended with no duplicate check; because Conv uses Find, the first entry
        /// registered for a type and method wins.
        /// </summary>
        public static void Reg(Type type, string method, Func<object, object> conv) {
            m_converts.Add(new Convert() {
                type = type,
                method = method,
                conv = conv
            });
        }

        /// <summary>
        /// This is a linear search over every converter on each bridged call. Unmatched pairs pass
        /// src through untouched, so the bridge's cast must fit the raw script value.
        /// </summary>
        public static object Conv(Type type, string method, object src) {
            var convert = m_converts.Find(it => {
                return it.type == type && it.method == method;
            });
            if (convert == null) {
                return src;
            }
            return convert.conv(src);
        }
    }

}
