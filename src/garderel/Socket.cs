/*
 * Attachment points resolved from a model's hierarchy. Each point missing from the model falls
 * back to the model's root transform, so none is null after Init. Being a struct, copies such as
 * IGameObj.socket are snapshots, and Init must run on the stored field.
 */
using UnityEngine;
using Util;

namespace garderel
{
    public struct Socket
    {
        public Transform hp;
        public Transform talk;
        public Transform head;
        public Transform body;
        public Transform foot;
        public Transform attack;

        public void Init(GameObject go)
        {
            // hp, talk, head, body and foot are looked up at fixed paths under "model".
            hp = go.transform.Find("model/hp");
            if (!hp)
            {
                hp = go.transform;
            }

            talk = go.transform.Find("model/talk");
            if (!talk)
            {
                talk = go.transform;
            }

            head = go.transform.Find("model/head");
            if (!head)
            {
                head = go.transform;
            }

            body = go.transform.Find("model/body");
            if (!body)
            {
                body = go.transform;
            }

            foot = go.transform.Find("model/foot");
            if (!foot)
            {
                foot = go.transform;
            }

            // attack is found by name through the helper instead of a fixed path.
            attack = UnityHelper.FindChild(go.transform, "attack");
            if (!attack)
            {
                attack = go.transform;
            }
        }

        /// <summary>
        /// Any socket value not listed, and Area2d without an area, resolves to body.
        /// </summary>
        public Transform GetSocket(cfg.effect._socket socket, Transform area2d = null)
        {
            switch (socket)
            {
                case cfg.effect._socket.Head: return head;
                case cfg.effect._socket.Foot: return foot;
                case cfg.effect._socket.Body: return body;
                case cfg.effect._socket.Attack: return attack;
                case cfg.effect._socket.Area2d: return area2d ? area2d : body;
            }

            return body;
        }
    }
}
