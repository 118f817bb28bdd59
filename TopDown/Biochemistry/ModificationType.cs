/*
 * Holds a modification type's id, name and colour, all set once in the constructor and read-only
 * afterwards.
 */
namespace TopDown.Biochemistry
{
    public class ModificationType : IModificationType
    {
        public ModificationType(int id, string name, string color)
        {
            Id = id;
            Name = name;
            Color = color;
        }

        public int Id { get; }

        public string Name { get; }

        public string Color { get; }
    }
}
