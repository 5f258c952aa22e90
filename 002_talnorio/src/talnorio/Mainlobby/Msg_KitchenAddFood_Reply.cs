/*
 * Add-food reply; FoodCard matches its idx to decrement its count.
 */
using System;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class Msg_KitchenAddFood_Reply
    {
        public Int64 idx;
    }
}
