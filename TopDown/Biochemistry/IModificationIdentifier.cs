namespace TopDown.Biochemistry
{
    /// <summary>
    /// Names a modification by its set, such as "Unimod", and its id in that set.
    /// </summary>
    public interface IModificationIdentifier
    {
        string ModificationSetId { get; }

        int ModificationId { get; }
    }
}
