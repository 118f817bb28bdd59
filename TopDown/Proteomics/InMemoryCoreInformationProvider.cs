/*
 * Parses one JSON document into residues, ion types, fragmentation methods, modification sets,
 * groups and modifications, then answers lookups from the lists and dictionaries it filled.
 * CreateFromEmbedded opens the embedded resource and hands it to Create, which fills a fresh
 * instance's private fields; nothing changes them afterwards. The list getters return the stored
 * lists themselves, in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using TopDown.Biochemistry;
using TopDown.MassSpectrometry;

namespace TopDown.Proteomics
{
    /// <summary>
    /// Serves the reference data from memory. CreateFromEmbedded reads it from the data file
    /// embedded in this assembly (Proteomics/CoreData.json).
    /// </summary>
    public class InMemoryCoreInformationProvider : ICoreInformationProvider
    {
        /// <summary>
        /// Manifest resource names join the default namespace and the folder path with dots, so
        /// this must change if the file is moved or renamed.
        /// </summary>
        private const string EmbeddedDataName = "TopDown.Proteomics.CoreData.json";

        /// <summary>
        /// Keyed by the first character of each residue's symbol string; GetResidue looks up the
        /// upper-cased character.
        /// </summary>
        private readonly Dictionary<char, IResidue> _residues = new Dictionary<char, IResidue>();
        private readonly List<IIonType> _ionTypes = new List<IIonType>();
        private readonly List<IFragmentationMethod> _fragmentationMethods = new List<IFragmentationMethod>();
        /// <summary>
        /// Maps a method id to the ion types it lists, which are the same objects held in
        /// _ionTypes.
        /// </summary>
        private readonly Dictionary<string, List<IIonType>> _ionTypesByMethod = new Dictionary<string, List<IIonType>>();
        private readonly List<IModificationGroup> _modificationGroups = new List<IModificationGroup>();
        /// <summary>
        /// Every group from the file has a list here, empty until a modification names that group.
        /// </summary>
        private readonly Dictionary<IModificationGroup, List<IModification>> _modificationsByGroup = new Dictionary<IModificationGroup, List<IModification>>();
        private readonly List<ModificationSet> _modificationSets = new List<ModificationSet>();
        private double _waterMonoisotopicMass;
        private double _waterAverageMass;
        private double _protonMass;

        public static InMemoryCoreInformationProvider CreateFromEmbedded()
        {
            using (var stream = typeof(InMemoryCoreInformationProvider).Assembly.GetManifestResourceStream(EmbeddedDataName))
            {
                return Create(stream);
            }
        }

        /// <summary>
        /// Sections are read in an order the lookups need: ion types before fragmentation methods,
        /// which find their ion types by id, and groups before modifications, which find their
        /// group by name. A missing property, a wrong JSON type or an unknown enum name throws, and
        /// no provider is returned.
        /// </summary>
        private static InMemoryCoreInformationProvider Create(Stream stream)
        {
            var root = JsonDocument.Parse(stream).RootElement;
            var provider = new InMemoryCoreInformationProvider
            {
                _waterMonoisotopicMass = root.GetProperty("waterMass").GetProperty("monoisotopic").GetDouble(),
                _waterAverageMass = root.GetProperty("waterMass").GetProperty("average").GetDouble(),
                _protonMass = root.GetProperty("protonMass").GetDouble()
            };

            foreach (var residue in root.GetProperty("residues").EnumerateArray())
            {
                // Only the first character of the symbol is kept; an empty symbol throws, and a
                // second residue with the same character makes Add throw.
                var symbol = residue.GetProperty("symbol").GetString()[0];
                provider._residues.Add(symbol, new Residue(symbol, residue.GetProperty("name").GetString(),
                    residue.GetProperty("monoisotopic").GetDouble(), residue.GetProperty("average").GetDouble()));
            }

            foreach (var ionType in root.GetProperty("ionTypes").EnumerateArray())
            {
                provider._ionTypes.Add(new IonType(ionType.GetProperty("id").GetString(), ionType.GetProperty("shortName").GetString(),
                    Enum.Parse<Terminus>(ionType.GetProperty("terminus").GetString()),
                    ionType.GetProperty("monoisotopic").GetDouble(), ionType.GetProperty("average").GetDouble()));
            }

            foreach (var method in root.GetProperty("fragmentationMethods").EnumerateArray())
            {
                var id = method.GetProperty("id").GetString();
                provider._fragmentationMethods.Add(new FragmentationMethod(id, method.GetProperty("description").GetString(), method.GetProperty("psi").GetString()));
                // Each listed id must match exactly one loaded ion type, or Single throws. A
                // repeated method id replaces the earlier mapping here, while both entries stay in
                // _fragmentationMethods.
                provider._ionTypesByMethod[id] = method.GetProperty("ionTypes").EnumerateArray()
                    .Select(x => provider._ionTypes.Single(ionType => ionType.Id == x.GetString())).ToList();
            }

            foreach (var set in root.GetProperty("modificationSets").EnumerateArray())
            {
                provider._modificationSets.Add(new ModificationSet
                {
                    Id = set.GetProperty("id").GetString(),
                    Name = set.GetProperty("name").GetString(),
                    ModificationUrl = set.GetProperty("url").GetString()
                });
            }

            foreach (var group in root.GetProperty("modificationGroups").EnumerateArray())
            {
                var modificationGroup = new ModificationGroup(group.GetProperty("id").GetInt32(), group.GetProperty("name").GetString());
                provider._modificationGroups.Add(modificationGroup);
                provider._modificationsByGroup[modificationGroup] = new List<IModification>();
            }

            foreach (var item in root.GetProperty("modifications").EnumerateArray())
            {
                // The item's group string is passed to ModificationType together with its color,
                // and is used again below to file the modification.
                var modification = new Modification(item.GetProperty("name").GetString(), item.GetProperty("id").GetInt32(),
                    item.GetProperty("description").GetString(), item.GetProperty("formula").GetString(),
                    item.GetProperty("monoisotopic").GetDouble(), item.GetProperty("average").GetDouble(),
                    item.GetProperty("residues").GetString(),
                    Enum.Parse<ModificationTerminalSpecificity>(item.GetProperty("termini").GetString()),
                    new ModificationType(0, item.GetProperty("group").GetString(), item.GetProperty("color").GetString()),
                    item.GetProperty("set").GetString());
                var groupName = item.GetProperty("group").GetString();
                // The group is found by exact, case-sensitive name; a name that matches no group,
                // or several, makes Single throw.
                provider._modificationsByGroup[provider._modificationGroups.Single(x => x.Name == groupName)].Add(modification);
            }

            return provider;
        }

        public IEnumerable<IIonType> GetIonTypes()
        {
            return _ionTypes;
        }

        public IEnumerable<IFragmentationMethod> GetFragmentationMethods()
        {
            return _fragmentationMethods;
        }

        /// <summary>
        /// A null id, or one not in the data, gives an empty sequence.
        /// </summary>
        public IEnumerable<IIonType> GetIonTypesByFragmentationMethodId(string fragmentationMethodId)
        {
            return fragmentationMethodId != null && _ionTypesByMethod.TryGetValue(fragmentationMethodId, out var ionTypes)
                ? ionTypes
                : Enumerable.Empty<IIonType>();
        }

        public IEnumerable<IModificationGroup> GetModificationGroups()
        {
            return _modificationGroups;
        }

        /// <summary>
        /// Null, or a group with no entry in the dictionary, gives an empty sequence.
        /// </summary>
        public IEnumerable<IModification> GetModificationsByGroup(IModificationGroup group)
        {
            return group != null && _modificationsByGroup.TryGetValue(group, out var modifications)
                ? modifications
                : Enumerable.Empty<IModification>();
        }

        /// <summary>
        /// Scans every group's list in group order and returns the first modification with this set
        /// id and number, or null when none matches.
        /// </summary>
        public IModification GetModification(string modificationSetId, int modificationId)
        {
            return _modificationsByGroup.Values.SelectMany(x => x)
                .FirstOrDefault(x => x.ModificationSetId == modificationSetId && x.ModificationId == modificationId);
        }

        public IEnumerable<ModificationSet> GetModificationSets()
        {
            return _modificationSets;
        }

        /// <summary>
        /// Upper-casing lets 'm' and 'M' find the same residue; a character with no residue throws
        /// KeyNotFoundException.
        /// </summary>
        public IResidue GetResidue(char symbol)
        {
            return _residues[char.ToUpperInvariant(symbol)];
        }

        /// <summary>
        /// Average selects the average mass; Monoisotopic and Unknown both get the monoisotopic
        /// one.
        /// </summary>
        public double GetWaterMass(MassType massType)
        {
            return massType == MassType.Average ? _waterAverageMass : _waterMonoisotopicMass;
        }

        public double GetProtonMass()
        {
            return _protonMass;
        }
    }
}
