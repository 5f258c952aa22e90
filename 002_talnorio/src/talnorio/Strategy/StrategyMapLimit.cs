/*
 * Turns its object into an invisible, immovable physics marker for one edge of the map and records
 * which side it guards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace talnorio.Strategy {
    public class StrategyMapLimit : MonoBehaviour {
        public enum Type : int {
            None = 0,
            Up,
            Down,
            Left,
            Right,
        }

        [SerializeField]
        private Type type;

        void Awake () {
            this.gameObject.tag = "StrategyMapLimit";

            // Gravity off and every axis frozen keep the body fixed in place while it still takes
            // part in physics contacts.
            Rigidbody rigid =  this.gameObject.AddComponent<Rigidbody>();
            rigid.useGravity = false;
            rigid.constraints = RigidbodyConstraints.FreezeAll;

            this.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        void Update () {
        }

        public void Init(Type _type) {
            this.type = _type;
        }
    }
}
