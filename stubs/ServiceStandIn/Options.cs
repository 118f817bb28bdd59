// Stand-in for the ORCID sign-in service and the UniProt FASTA service: command-line options.
using System;
using System.Globalization;
using System.IO;

namespace ServiceStandIn
{
    /// <summary>
    /// Command-line options: --port, --orcid, --name and --fasta.
    /// </summary>
    internal sealed class Options
    {
        public int Port { get; private set; } = 5080;

        public string Orcid { get; private set; } = "0000-0002-1825-0097";

        public string Name { get; private set; } = "Josiah Carberry";

        public string FastaPath { get; private set; } = Path.Combine(AppContext.BaseDirectory, "sample.fasta");

        /// <summary>
        /// Reads "--key value" pairs; throws ArgumentException on an unknown key or a missing value.
        /// </summary>
        public static Options Parse(string[] args)
        {
            var options = new Options();
            for (var i = 0; i < args.Length; i++)
            {
                var key = args[i];
                if (i + 1 >= args.Length)
                {
                    throw new ArgumentException("Missing value for " + key);
                }

                var value = args[++i];
                switch (key)
                {
                    case "--port":
                        if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var port) || port < 1 || port > 65535)
                        {
                            throw new ArgumentException("Invalid port: " + value);
                        }

                        options.Port = port;
                        break;
                    case "--orcid":
                        options.Orcid = value;
                        break;
                    case "--name":
                        options.Name = value;
                        break;
                    case "--fasta":
                        options.FastaPath = value;
                        break;
                    default:
                        throw new ArgumentException("Unknown option: " + key);
                }
            }

            return options;
        }
    }
}
