/*
 * Holds, for one map position identified by Idx, the list of neighbouring positions it connects
 * to. Each Link stores the neighbour's index, its object, an optional road object and a linked
 * flag. Neighbours are registered first with AddLinkInfo; AddLinkRoad and SetLink then act only on
 * registered indices, and IsUseAble asks a neighbour's StrategyShipPos who occupies it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

namespace talnorio.Strategy {
    public class StrategyPosLink {
        /// <summary>
        /// One neighbour entry; IsUse reads occupancy from the StrategyShipPos component on the
        /// neighbour's object each time it is called.
        /// </summary>
        public class Link {
            private GameObject posObj_ = null;
            private GameObject roadObj_ = null;
            private int idx_ = -1;

            public Link(GameObject posObj, int idx) {
                this.posObj_ = posObj;
                this.idx_ = idx;
            }
            public int Idx { get { return idx_; } }
            public GameObject PosObj { get { return posObj_; } }
            public GameObject RoadObj { 
                get { return roadObj_; }
                set { roadObj_ = value; }
            }
            public bool IsLink { get; set; }

            public ShipType IsUse() {
                StrategyShipPos script = this.posObj_.GetComponent<StrategyShipPos>();
                return script.IsUse;
            }

            ~Link() {}
        }

        public int Idx { get; set;}

        private List<Link> linkInfo_ = new List<Link>();

        public int Count {
            get { return this.linkInfo_.Count; }
        }

        public StrategyPosLink(int idx) { 
            this.Idx = idx;
        }

        ~StrategyPosLink() { }

        /// <summary>
        /// Duplicate indices are rejected, keeping Search's SingleOrDefault from ever seeing two
        /// matches.
        /// </summary>
        public bool AddLinkInfo(int _idx, GameObject _posObj) {
            if (this.Search(_idx) == null) {
                this.linkInfo_.Add(new Link(_posObj, _idx));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the neighbour as linked and attaches its road; returns false and changes nothing
        /// if the index was never added.
        /// </summary>
        public bool AddLinkRoad(int idx, GameObject roadObj) {
            Link find = this.Search(idx);
            if (find != null) {
                SetLink(idx, true);
                find.RoadObj = roadObj;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Indexes by position in the list, not by neighbour Idx, so this[0] is the first link
        /// added.
        /// </summary>
        public Link this[int key] {
            get { return this.linkInfo_[key]; }
            set { this.linkInfo_[key] = value; }
        }

        public Link Search(int idx) {
            return this.linkInfo_.SingleOrDefault(link => link.Idx == idx);
        }

        /// <summary>
        /// Reports whether a ship of the given side may move to neighbour idx; an index that is not
        /// a neighbour gives false.
        /// </summary>
        public bool IsUseAble(int idx, ShipType type) {
            foreach (Link elem in this.linkInfo_) {
                if (elem.Idx == idx) {
                    // For My, a neighbour held by My or Decoy blocks the move; for any other side
                    // only Enemy blocks it, so an Enemy may move onto a My-occupied neighbour.
                    if (type == ShipType.My) {
                        if (elem.IsUse() != ShipType.My && elem.IsUse() != ShipType.Decoy) {
                            return true;
                        }
                    } else {
                        if (elem.IsUse() != ShipType.Enemy) {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        public bool SetLink(int idx, bool isLink) {
            Link find = this.Search(idx);
            if (find != null) {
                find.IsLink = isLink;
                return true;
            }
            return false;
        }
    }
}
