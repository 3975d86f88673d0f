/*
 * Delivers mission messages to subscribers through a manager that reuses message objects.
 * PostMessage takes a cached message if there is one and overwrites its type, player id and param.
 * It then fires onMessage synchronously and returns the message to the cache. A listener that
 * keeps an IMessage after its call returns will therefore see it overwritten by the next post.
 */
using Util;

namespace garderel
{
    public class FEMessageModule
    {
        public interface IMessage<T>
        {
            long playerId { get; }
            T etype { get; }

            int param { get; }
        }

        Manager<MissionMsgType> m_missionMgr = new Manager<MissionMsgType>();
        public Param1Actions<IMessage<MissionMsgType>> onMissionMessage
        {
            get
            {
                return m_missionMgr.onMessage;
            }
        }
        /// <summary>
        /// playerId defaults to -1 and param to 0 when the caller omits them.
        /// </summary>
        public void PostMessage(MissionMsgType etype, long playerId = -1, int param = 0)
        {
            m_missionMgr.PostMessage(etype, playerId, param);
        }

        class Message<T> : IMessage<T>
        {
            public T etype { get; internal set; }
            public long playerId { get; internal set; }
            public int param { get; internal set; }

            internal Message(T etype) : this(etype, -1, 0) { }

            internal Message(T etype, long playerId, int param)
            {
                this.etype = etype;
                this.playerId = playerId;
                this.param = param;
            }
        }

        class Manager<T>
        {
            CVector<Message<T>> m_cacheMsgs = new CVector<Message<T>>();
            public Param1Actions<IMessage<T>> onMessage = new Param1Actions<IMessage<T>>();

            public void PostMessage(T etype, long playerId, int param)
            {
                Message<T> message = null;
                if (m_cacheMsgs.Count > 0)
                {
                    message = m_cacheMsgs[m_cacheMsgs.Count - 1];
                    message.etype = etype;
                    message.playerId = playerId;
                    message.param = param;

                    // The message is out of the cache while it is being fired. A post made from
                    // inside a listener therefore finds no cached message and allocates a new one,
                    // and the cache grows by one.
                    m_cacheMsgs.RemoveAt(m_cacheMsgs.Count - 1);
                }
                else
                {
                    message = new Message<T>(etype, playerId, param);
                }
                onMessage.Fire(message);

                m_cacheMsgs.Add(message);
            }
        }
    }
}
