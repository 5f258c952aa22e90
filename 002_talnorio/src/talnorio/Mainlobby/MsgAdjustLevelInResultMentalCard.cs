/*
 * Declares an empty public class in the Mainlobby namespace, with no members.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class MsgAdjustLevelInResultMentalCard
   {


   }
}
