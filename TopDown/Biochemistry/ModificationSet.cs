namespace TopDown.Biochemistry
{
    /// <summary>
    /// A source of modifications. ModificationUrl is a format string whose {0} takes a
    /// modification id; it may be empty.
    /// </summary>
    public class ModificationSet
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ModificationUrl { get; set; }
    }
}
