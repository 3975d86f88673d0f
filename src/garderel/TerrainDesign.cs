/*
 * Holds references into a scene object: an optional terrain collider at dynamic/terrain, and one
 * Group per child of dynamic/pet with that child's camera and its tv text and animation. Init
 * appends groups and UnInit clears them, so calling Init again without UnInit duplicates the
 * groups.
 */
using System.Collections.Generic;
using UnityEngine;

namespace garderel
{
    public class TerrainDesign
    {
        public GameObject go { get; private set; }

        public Collider terrain { get; private set; }

        public class Group
        {
            public Camera eye;

            public TextMesh tv;

            public Animation tvAnim;

            public List<Transform> designPets = new List<Transform>();
        }

        public List<Group> groups = new List<Group>();

        public void Init(GameObject go)
        {
            this.go = go;

            Transform terrrain = go.transform.Find("dynamic/terrain");
            terrain = terrrain ? terrrain.GetComponent<Collider>() : null;

            Transform pt = go.transform.Find("dynamic/pet");
            // dynamic/pet must exist, since its child count is read without a check.
            for (int i = 0; i < pt.childCount; i++)
            {
                groups.Add(MakeGroup(pt.GetChild(i)));
            }
        }

        public void UnInit()
        {
            groups.Clear();
        }

        Group MakeGroup(Transform p)
        {
            Group item = new Group();
            for (int i = 0; i < p.childCount; i++)
            {
                Transform ct = p.GetChild(i);

                Camera eye = ct.GetComponent<Camera>();
                // A child with a Camera is never checked for the tv name. The last camera child
                // found becomes the group's eye, and it is disabled.
                if (eye)
                {
                    eye.enabled = false;
                    item.eye = eye;
                }
                else if (ct.name == "tv")
                {
                    item.tv = ct.GetComponentInChildren<TextMesh>();
                    item.tvAnim = ct.GetComponentInChildren<Animation>();
                }
            }
            return item;
        }

        public Transform Find(string path)
        {
            return go.transform.Find(path);
        }
    }
}
