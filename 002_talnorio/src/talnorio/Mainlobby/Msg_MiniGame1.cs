/*
 * Carries a mini-game step, selected card index, correctness and replay flag.
 */
namespace talnorio.Mainlobby
{
    public class Msg_MiniGame1
    {
        public Page_MiniGame1_Manager.GameStep gameStep;
        public int selectedCardIndex;
        public bool isRight;
        public bool rePlay;
    }
}
