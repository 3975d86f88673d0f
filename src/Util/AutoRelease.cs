/*
 * Disposing returns the object through a stored pool callback.
 */
using System;

namespace Util {
    public abstract class AutoRelease : IPoolable, IDisposable {
        private Action<IPoolable> m_handler;

        public abstract void UnInitialize();

        public void __SetPoolHandler(Action<IPoolable> handler) {
            m_handler = handler;
        }

        public void Dispose() {
            if( m_handler != null ) {
                m_handler( this );
                // Cleared so a repeated Dispose does nothing until __SetPoolHandler stores a new
                // callback.
                m_handler = null;
            }
        }

        ~AutoRelease() { }
    }
}
