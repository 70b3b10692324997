// Part of the stand-in for NVelocity (in stubs/), replacing the real library, which no registry
// here serves: Commons.Collections.ExtendedProperties, which ships inside NVelocity.
namespace Commons.Collections
{
    using System.Collections;
    using System.IO;

    /// <summary>
    /// A table of properties; enumerates as DictionaryEntry.
    /// </summary>
    public class ExtendedProperties : Hashtable
    {
        /// <summary>
        /// Reads "key = value" lines. Blank lines, lines without "=" and lines starting with "#" are
        /// skipped; a later key replaces an earlier one. The stream is left open.
        /// </summary>
        public void Load(Stream input)
        {
            StreamReader reader = new StreamReader(input);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int equals = line.IndexOf('=');
                if (equals > 0 && !line.TrimStart().StartsWith("#"))
                    SetProperty(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
            }
        }

        public void SetProperty(string key, object value)
        {
            this[key] = value;
        }
    }
}
