/*
 * Unity component that holds one arbitrary object in a settable property.
 */
using UnityEngine;

namespace garderel
{
    public class AttackScript : MonoBehaviour
    {
        public object o { get; set; }
    }

}
