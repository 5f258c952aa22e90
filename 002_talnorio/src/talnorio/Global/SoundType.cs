namespace talnorio.Global
{
    /// <summary>Which kind of sound a sound manager plays.</summary>
    public enum SoundType
    {
        Voice,
        Effect,
    }
}
