/*
 * Holds a modification group's id and name, both fixed when the group is constructed.
 */
namespace TopDown.Biochemistry
{
    public class ModificationGroup : IModificationGroup
    {
        public ModificationGroup(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>
        /// Displays the group by its name alone.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
