// Stand-in for the UniProt FASTA service: the entries it serves, read from a FASTA file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ServiceStandIn
{
    /// <summary>
    /// FASTA entries keyed by accession: the second |-field of the header (">sp|P69905|HBA_HUMAN ..."),
    /// or the first word when the header has no | fields.
    /// </summary>
    internal sealed class FastaStore
    {
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int Count
        {
            get
            {
                return _entries.Count;
            }
        }

        public static FastaStore Load(string path)
        {
            var store = new FastaStore();
            string accession = null;
            var entry = new StringBuilder();
            foreach (var rawLine in File.ReadLines(path))
            {
                var line = rawLine.TrimEnd();
                if (line.StartsWith(">", StringComparison.Ordinal))
                {
                    store.Add(accession, entry);
                    accession = AccessionOf(line);
                    entry.Clear();
                }

                if (line.Length > 0 && accession != null)
                {
                    entry.Append(line).Append('\n');
                }
            }

            store.Add(accession, entry);
            return store;
        }

        /// <summary>
        /// The entry text (header line and sequence lines, each ending in \n), or null.
        /// </summary>
        public string Find(string accession)
        {
            return _entries.TryGetValue(accession, out var entry) ? entry : null;
        }

        private void Add(string accession, StringBuilder entry)
        {
            // The first entry of an accession wins.
            if (!string.IsNullOrEmpty(accession) && entry.Length > 0 && !_entries.ContainsKey(accession))
            {
                _entries[accession] = entry.ToString();
            }
        }

        private static string AccessionOf(string header)
        {
            var firstWord = header.Substring(1).Split(new[] { ' ', '\t' }, 2)[0];
            var fields = firstWord.Split('|');
            return fields.Length >= 2 ? fields[1] : firstWord;
        }
    }
}
