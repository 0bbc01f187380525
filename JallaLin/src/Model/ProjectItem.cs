/*
 * Holds a project name that is set once at construction.
 */
namespace JallaLin.Model
{
    class ProjectItem
    {
        public ProjectItem(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public int ProjectId { get; private set; }

        /// <summary>
        /// Default text rendering of the item shows its Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
