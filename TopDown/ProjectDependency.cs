using System;

namespace TopDown
{
    /// <summary>
    /// A library the program is built on, as listed in the about dialog.
    /// </summary>
    public class ProjectDependency
    {
        public ProjectDependency(string name, Version version, string license)
        {
            Name = name;
            Version = version;
            License = license;
        }

        public string Name { get; }

        public Version Version { get; }

        public string License { get; }
    }
}
