/*
 * Abstract, empty turret base from which the passive skill nodes derive.
 */
using UnityEngine;
using UniRx;
using UniRx.Diagnostics;
namespace talnorio.Battle
{
    public abstract class NodePassiveSkillBase : NodeTurretBase
    {

    }
}
