/*
 * Keeps registered game-event listeners and notifies each in registration order when a game starts
 * or stops.
 */
using System.Collections.Generic;

namespace garderel
{
    public class ControllerManager : Singleton<ControllerManager> 
    {
        private List<IGameEvent> m_controllers = new List<IGameEvent>();

        public void StartGame()
        {
            for (int i = 0; i < m_controllers.Count; i++)
            {
                m_controllers[i].OnStartGame();
            }
        }

        public void StopGame()
        {
            for (int i = 0; i < m_controllers.Count; i++)
            {
                m_controllers[i].OnStopGame();
            }
            // Every listener is dropped here, so listeners must register again before the next
            // StartGame.
            m_controllers.Clear();
        }

        public void Regist(IGameEvent ev)
        {
            m_controllers.Add(ev);
        }
    }
}
