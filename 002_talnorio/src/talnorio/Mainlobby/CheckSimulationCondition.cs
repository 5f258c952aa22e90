/*
 * Contains an empty class with no members or behaviour.
 */
namespace talnorio.Mainlobby
{
    public class CheckSimulationCondition
    {
    }
}
