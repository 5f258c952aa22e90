namespace talnorio.Battle
{
    /// <summary>
    /// Shared definitions of the passive skills.
    /// </summary>
    public static class ControllerPassiveSkills
    {
        /// <summary>
        /// The passive_condition codes of a passive skill: 1 to 3 fire on events, 4 and 5 compare
        /// the ship's HP with passive_condition_value percent of its MAXHP.
        /// </summary>
        public enum eCONDITION
        {
            START_BATTLE = 1,
            DEATH_SHIP_FRIEND = 2,
            DEATH_SHIP_ENEMY = 3,
            HP_BELOW = 4,
            HP_ABOVE = 5,
        }
    }
}
