/*
 * Scene contract of Enter, Leave and PreLoad, an IEnumerator given a GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;
namespace garderel
{
    /// <summary>
    /// 场景接口. 
    /// </summary>
    public interface IScene
    {
        void Enter();
        void Leave();
        IEnumerator PreLoad(GameObject go);
    }
}
