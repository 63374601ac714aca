// Stand-in for Windows PowerShell 5.1's System.Management.Automation, written from its callers in
// this project: the script text given to AddScript or RunspaceInvoke is not run by PowerShell. Only
// the simplest form is understood, one line of commands joined by '|':
//     Verb-Noun [identity] -Param value -Param 'value' -Param "value" -Param:$false -Switch
// A value without a parameter name is the Identity. Variables, expressions, blocks and several
// statements are not understood; such a script gives the "not recognized" error for its first word.
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    internal static class Script
    {
        // Returns the commands of the script, or null when it is not of the form above.
        internal static List<Command> Parse(string text)
        {
            List<KeyValuePair<string, bool>> tokens = Tokens(text.Trim()); // text, quoted
            if (tokens == null) return null;
            var commands = new List<Command>();
            Command command = null;
            for (int i = 0; i < tokens.Count; i++)
            {
                string token = tokens[i].Key;
                bool quoted = tokens[i].Value;
                if (!quoted && token == "|")
                {
                    if (command == null) return null;
                    command = null;
                }
                else if (command == null)
                {
                    if (quoted || !Regex.IsMatch(token, "^[A-Za-z]+-[A-Za-z0-9]+$")) return null;
                    command = new Command(token);
                    commands.Add(command);
                }
                else if (IsParameterName(tokens[i]))
                {
                    int colon = token.IndexOf(':');
                    string name = colon > 0 ? token.Substring(1, colon - 1) : token.Substring(1);
                    object value = null;
                    bool valid = true;
                    if (colon > 0 && colon < token.Length - 1)
                        valid = TryValue(token.Substring(colon + 1), false, out value);
                    else if (colon > 0 || (i + 1 < tokens.Count && !IsParameterName(tokens[i + 1]) && tokens[i + 1].Key != "|"))
                        valid = ++i < tokens.Count && TryValue(tokens[i].Key, tokens[i].Value, out value);
                    if (!valid) return null;
                    command.Parameters.Add(name, value);
                }
                else
                {
                    if (!TryValue(token, quoted, out object identity)) return null;
                    command.Parameters.Add("Identity", identity);
                }
            }
            return command == null && commands.Count > 0 ? null : commands;
        }

        internal static string FirstWord(string text)
        {
            string trimmed = text.Trim();
            int end = trimmed.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
            return end < 0 ? trimmed : trimmed.Substring(0, end);
        }

        private static bool IsParameterName(KeyValuePair<string, bool> token) =>
            !token.Value && token.Key.Length > 1 && token.Key[0] == '-' && char.IsLetter(token.Key[1]);

        private static bool TryValue(string token, bool quoted, out object value)
        {
            value = token;
            if (quoted || !token.StartsWith("$")) return true;
            switch (token.ToLowerInvariant())
            {
                case "$true": value = true; return true;
                case "$false": value = false; return true;
                case "$null": value = null; return true;
                default: return false;
            }
        }

        // Words, quoted strings ('' and "" stand for a quote inside) and '|'; null when the text
        // holds anything else PowerShell would read as syntax.
        private static List<KeyValuePair<string, bool>> Tokens(string text)
        {
            var tokens = new List<KeyValuePair<string, bool>>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == ' ' || c == '\t')
                {
                    i++;
                }
                else if (c == '|')
                {
                    tokens.Add(new KeyValuePair<string, bool>("|", false));
                    i++;
                }
                else if (c == '\'' || c == '"')
                {
                    var quoted = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= text.Length) return null;
                        if (text[i] != c) quoted.Append(text[i]);
                        else if (i + 1 < text.Length && text[i + 1] == c) quoted.Append(text[++i]);
                        else break;
                    }
                    i++;
                    tokens.Add(new KeyValuePair<string, bool>(quoted.ToString(), true));
                }
                else
                {
                    int start = i;
                    while (i < text.Length && " \t|'\"".IndexOf(text[i]) < 0) i++;
                    string word = text.Substring(start, i - start);
                    if (word.IndexOfAny(";{}()`\r\n".ToCharArray()) >= 0 || word[0] == '@') return null;
                    tokens.Add(new KeyValuePair<string, bool>(word, false));
                }
            }
            return tokens;
        }
    }
}
