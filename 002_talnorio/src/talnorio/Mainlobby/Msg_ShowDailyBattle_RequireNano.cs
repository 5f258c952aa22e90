/*
 * Message carrying the daily battle's nanomaterial cost to subscribers.
 */
namespace talnorio.Mainlobby
{
    public class Msg_ShowDailyBattle_RequireNano
    {
        public int requireNano;
    }
}
