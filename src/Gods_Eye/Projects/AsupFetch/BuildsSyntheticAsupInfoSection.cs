/*
 * Builds a short "key:value" text in the style of an asup_info section by scanning SYSCONFIG-A
 * text line by line with a fixed table of regular expressions. The constructor stores the text and
 * builds the table. AsupInfo renders the text on its first read and caches it. Each capture group
 * of a matching line is stored under the name listed for that expression, and the collected pairs
 * are written out sorted by key.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class BuildsSyntheticAsupInfoSection
    {
        private string sysConfigAContent;

        private string asupInfoSection;

        /// <summary>
        /// Maps each pattern to the names of its capture groups in group order: group n is stored
        /// under element n-1.
        /// </summary>
        private Dictionary<Regex, string[]> expressions;

        public BuildsSyntheticAsupInfoSection(string sysConfigAContent)
        {
            this.sysConfigAContent = sysConfigAContent;
            InitializeExpressionList();
        }

        public string AsupInfo
        {
            get
            {
                // Null means the text has not been built yet, so the scan runs at most once per
                // instance.
                if (asupInfoSection == null)
                {
                    asupInfoSection = BuildSyntheticAsupInfoSection();
                }
                return asupInfoSection;
            }
        }

        private string BuildSyntheticAsupInfoSection()
        {
            Dictionary<string, string> found_values = new Dictionary<string, string>();
            using (StringReader sysConfigReader = new StringReader(sysConfigAContent))
            {
                // Counts the distinct key names, 8 with the current table, because both System ID
                // patterns share system_id and hostname. The scan stops early only when all 8 are
                // found. For a system with no partner line the p0 keys never appear, so the whole
                // text is read.
                int n_values = expressions.Values.SelectMany(keys => keys).Distinct().Count();
                while (found_values.Count < n_values)
                {
                    string rawLine = sysConfigReader.ReadLine();
                    // ReadLine returns null at the end of the text, which ends the scan even when
                    // some keys were never found.
                    if (rawLine == null)
                    {
                        break;
                    }
                    string line = rawLine.Trim();
                    FindValuesInLineUsingExpressions(found_values, line);
                }
            }
            return RenderFoundValuesInAsupInfoFormat(found_values);
        }

        private void FindValuesInLineUsingExpressions(Dictionary<string, string> foundValues, string line)
        {
            foreach (var expression in expressions.Keys)
            {
                var match = expression.Match(line);
                if (match.Success)
                {
                    string[] keys = expressions[expression];
                    // Starts at group 1 because group 0 is the whole match. An optional group that
                    // did not take part still yields an empty string, which is stored.
                    for (int n = 1; n < match.Groups.Count; n++)
                    {
                        // Dictionary.Add throws ArgumentException if the key is already present. A
                        // second line that matches a pattern whose keys were already stored ends
                        // the build with that exception.
                        foundValues.Add(keys[n - 1], match.Groups[n].Value);
                    }
                    // Only the first matching expression, in the table's enumeration order, is
                    // used for a line. The standalone System ID pattern can also match a partner
                    // line, because its lazy group can stretch across "; partner ID". So the order
                    // in which the patterns are tried decides whether the p0 keys are captured.
                    return;
                }
            }
        }

        private static string RenderFoundValuesInAsupInfoFormat(Dictionary<string, string> foundValues)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var key in foundValues.Keys.OrderBy(key => key))
            {
                // Each pair becomes one line, for example "hostname:filer1\n".
                builder.AppendFormat("{0}:{1}\n", key, foundValues[key]);
            }
            return builder.ToString();
        }

        private void InitializeExpressionList()
        {
            expressions = new Dictionary<Regex, string[]>();
            // Example: "System ID: 0123 (filer1); partner ID: 0456 (filer2)" gives system_id=0123,
            // hostname=filer1, p0_system_id=0456 and p0_hostname=filer2.
            expressions.Add(new Regex(@"^\s*System ID:\s*(\S+?)\s*\((.+?)\);\s*partner ID:\s*(\S+?)\s*\((.+?)\)"), new string[] { "system_id", "hostname", "p0_system_id", "p0_hostname" });
            expressions.Add(new Regex(@"^\s*System ID:\s*(\S+?)\s*\((.+?)\)\s*$"), new string[] { "system_id", "hostname" });
            expressions.Add(new Regex(@"^\s*Model Name:\s*(.+)\s*"), new string[] { "sys_model" });
            // The serial is captured lazily, up to the first whitespace that follows it.
            expressions.Add(new Regex(@"^\s*System Serial Number:\s*(\S.+?)\s+"), new string[] { "sys_serialno" });
            // The mode tag is optional. For "GaldaLor Release 8.1:" the version is "8.1" and
            // sys_version_type is stored as an empty string.
            expressions.Add(new Regex(@"^\s*GaldaLor Release (.+?)\s*(7-Mode|C-Mode|Cluster-Mode)?:"), new string[] { "sys_version", "sys_version_type" });
        }
    }
}
