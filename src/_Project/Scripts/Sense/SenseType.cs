namespace _Project.Scripts.Sense
{
    /// <summary>
    /// The kind of sense that a creature rewards. No script names a value yet.
    /// </summary>
    public enum SenseType
    {
    }
}
