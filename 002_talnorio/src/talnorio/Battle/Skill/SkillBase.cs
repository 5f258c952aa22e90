/*
 * Plain data holder for one skill: its column type, index, name, weapon type and the stat column
 * its attack reads. The enum numbers the weapon and skill kinds, and buff messages use NONE as a
 * wildcard.
 */
using talnorio.Battle.Chunk;
using UnityEngine;

namespace talnorio.Battle.Skill
{
    public partial class SkillBase
    {
        public enum SkillType
        {
            NONE = -1,
            AUTOCANNON = 0,
            /// <summary>
            /// NORMAL shares the value 0 with AUTOCANNON, so a switch cannot list both as case
            /// labels.
            /// </summary>
            NORMAL = AUTOCANNON,
            CANNON = 1,
            LASER = 2,
            MISSILE = 3,
            TORPEDO = 4,
            PAS_DECOY = 5,
            ACT_DECOY = 6,
            HEAL = 7,
            RAIDEN = 8,
            KLEINFIELD = 9,
            NEGATE = 10,
            SPECIAL = 11,
            PASSIVE = 12,
            MAX = 13,
        }

        public ControllerShip.SkillColType sct;
        public string idx;
        public string name;
        public SkillType skt = SkillType.NONE;
        public string value_reference;
    }
}
