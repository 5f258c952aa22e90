/*
 * Message that carries a random box index in its single field, randomBoxIdx.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using UnityEngine;
using WizardInventory = DataStructs.Consts.Wizard.Inventory;

namespace talnorio.Mainlobby
{
    public class Msg_PopupOpen_RandomBox_Probability
    {
        public int randomBoxIdx;
    }
}
