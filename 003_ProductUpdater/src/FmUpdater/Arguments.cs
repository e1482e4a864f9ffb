/*
 * Turns a raw command line into a name-to-value map of the slash-prefixed tokens after the first.
 * Parse drives the private Split iterator, which walks the text one character at a time and
 * toggles quote mode at each double quote. The quote marks are dropped, and whitespace inside
 * quotes stays in the token. The resulting map is exposed whole and through the indexer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FmUpdater
{
    /// <summary>
    /// The program's command line: after the program path, each <c>/Name=value</c> (or a bare <c>/Name</c>,
    /// whose value is null) becomes an entry of ArgumentDictionary. Double quotes group words.
    /// </summary>
    public class Arguments
    {
        private Arguments(Dictionary<string, string> argumentDictionary)
        {
            ArgumentDictionary = argumentDictionary;
        }

        public Dictionary<string, string> ArgumentDictionary { get; }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was not given, and a bare flag returns null,
        /// so test presence with ArgumentDictionary.ContainsKey.
        /// </summary>
        public string this[string name] => ArgumentDictionary[name];

        public static Arguments Parse(string commandLine)
        {
            var argumentDictionary = new Dictionary<string, string>();
            foreach (string token in Split(commandLine).Skip(1).Where(t => t.StartsWith("/")))
            {
                // Splits at the first '=', so /Url=a=b gives name Url and value a=b; names are
                // case-sensitive, and a repeated name keeps its last value.
                int separator = token.IndexOf('=');
                if (separator < 0)
                {
                    argumentDictionary[token.Substring(1)] = null;
                }
                else
                {
                    argumentDictionary[token.Substring(1, separator - 1)] = token.Substring(separator + 1);
                }
            }

            return new Arguments(argumentDictionary);
        }

        private static IEnumerable<string> Split(string commandLine)
        {
            var token = new StringBuilder();
            bool inQuotes = false;
            bool inToken = false;
            // A null command line yields no tokens.
            foreach (char c in commandLine ?? string.Empty)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    // Setting inToken here means a pair of quotes with nothing between them still
                    // yields a token.
                    inToken = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (inToken)
                    {
                        yield return token.ToString();
                    }

                    token.Clear();
                    inToken = false;
                }
                else
                {
                    token.Append(c);
                    inToken = true;
                }
            }

            // Emits the last token, which has no trailing whitespace to end it.
            if (inToken)
            {
                yield return token.ToString();
            }
        }
    }
}
