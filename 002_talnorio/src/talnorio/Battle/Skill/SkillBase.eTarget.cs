namespace talnorio.Battle.Skill
{
    public partial class SkillBase
    {
        /// <summary>
        /// Whom a skill is aimed at. The passive skill nodes name this type (as Skill_eTarget) but
        /// read no member of it.
        /// </summary>
        public enum eTarget
        {
        }
    }
}
