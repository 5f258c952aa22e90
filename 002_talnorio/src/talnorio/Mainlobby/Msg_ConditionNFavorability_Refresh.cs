/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;
using talnorio.Mainlobby;

namespace talnorio.Mainlobby
{
    public class Msg_ConditionNFavorability_Refresh
    {

    }
}
