// Stand-in for the maker's address library (namespace CheckLDAP): SetSMTPFormat turns a Lotus Notes name
// into an SMTP address.
//
// Notes names it understands: canonical "CN=Alice Brown/OU=Sales/O=Acme", abbreviated "Alice Brown/Sales/Acme",
// flat "Alice Brown", each possibly followed by "@NotesDomain" (dropped). Its common name is the first part.
//
// With a format and a domain, the address is the format with these tokens replaced (case-insensitive),
// then "@" + domain; other characters of the format are kept, and separators left empty are dropped:
//   FirstName     first word of the common name          (Alice)
//   LastName      last word of the common name           (Brown)
//   FirstInitial  first letter of FirstName              (A)
//   LastInitial   first letter of LastName               (B)
//   FullName      the common name, spaces made "."       (Alice.Brown)   -- also the default format
// e.g. "FirstName.LastName" -> Alice.Brown@acme.com, "FirstInitialLastName" -> ABrown@acme.com,
// "LastName_FirstName" -> Brown_Alice@acme.com. The name's letter case is kept.
// With a map (Notes name -> address, as read from a CSV file), the address is the map's entry for the name,
// matched without regard to case, "CN="/"OU="/"O=" labels or the Notes domain, else for its common name.
//
// Left alone: an internet address ("alice@acme.com", "Alice <alice@acme.com>"), a name the map lacks, and
// everything when no format/domain or map was given (or the flag is false). A foreign address routed
// through a Notes domain, "alice%acme.com@NotesDomain", becomes "alice@acme.com".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CheckLDAP
{
    public class SetSMTPFormat
    {
        private static readonly Regex s_objTokens =
            new Regex("FirstInitial|LastInitial|FirstName|LastName|FullName", RegexOptions.IgnoreCase);
        private static readonly char[] s_arrSeparators = { '.', '_', '-' };

        private readonly bool m_bIsEnabled;
        private readonly string m_strFormat;
        private readonly string m_strDomain;
        private readonly Dictionary<string, string> m_dictByName;
        private readonly Dictionary<string, string> m_dictByCommonName;

        public SetSMTPFormat()
        {
        }

        public SetSMTPFormat(string p_strSMTPFormat, string p_strDomainName, bool p_bIsEnabled)
        {
            m_bIsEnabled = p_bIsEnabled && !string.IsNullOrWhiteSpace(p_strDomainName);
            m_strFormat = string.IsNullOrWhiteSpace(p_strSMTPFormat) ? "FullName" : p_strSMTPFormat.Trim();
            m_strDomain = m_bIsEnabled ? p_strDomainName.Trim().TrimStart('@') : null;
        }

        public SetSMTPFormat(Dictionary<string, string> p_dictCSV, bool p_bIsEnabled)
        {
            m_bIsEnabled = p_bIsEnabled && p_dictCSV != null;
            m_dictByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            m_dictByCommonName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (p_dictCSV == null)
                return;
            foreach (KeyValuePair<string, string> objEntry in p_dictCSV)
            {
                if (string.IsNullOrWhiteSpace(objEntry.Key) || string.IsNullOrWhiteSpace(objEntry.Value))
                    continue;
                string strName = Abbreviate(DropNotesDomain(objEntry.Key.Trim()));
                if (!m_dictByName.ContainsKey(strName))
                    m_dictByName.Add(strName, objEntry.Value.Trim());
                string strCommonName = CommonName(strName);
                if (!m_dictByCommonName.ContainsKey(strCommonName))
                    m_dictByCommonName.Add(strCommonName, objEntry.Value.Trim());
            }
        }

        /// <summary>The SMTP address for a Notes name; anything else comes back unchanged.</summary>
        public string checkLDAPAddress(string p_strAddress)
        {
            if (!m_bIsEnabled || string.IsNullOrWhiteSpace(p_strAddress))
                return p_strAddress;

            string strAddress = p_strAddress.Trim();
            if (!IsNotesName(strAddress))
                return RouteForeignAddress(strAddress) ?? p_strAddress;

            string strName = DropNotesDomain(strAddress);
            string strCommonName = CommonName(strName);
            if (strCommonName.Length == 0)
                return p_strAddress;

            if (m_dictByName != null)
            {
                string strMapped;
                if (m_dictByName.TryGetValue(Abbreviate(strName), out strMapped)
                    || m_dictByCommonName.TryGetValue(strCommonName, out strMapped))
                    return strMapped;
                return p_strAddress;
            }
            return FormatAddress(strCommonName);
        }

        private string FormatAddress(string p_strCommonName)
        {
            string[] arrWords = p_strCommonName.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string strFirst = arrWords[0];
            string strLast = arrWords.Length > 1 ? arrWords[arrWords.Length - 1] : string.Empty;

            string strLocal = s_objTokens.Replace(m_strFormat, objMatch =>
            {
                switch (objMatch.Value.ToLowerInvariant())
                {
                    case "firstname": return strFirst;
                    case "lastname": return strLast;
                    case "firstinitial": return strFirst.Substring(0, 1);
                    case "lastinitial": return strLast.Length > 0 ? strLast.Substring(0, 1) : string.Empty;
                    default: return string.Join(".", arrWords);
                }
            });
            // Drop the separators a missing part left behind ("FirstName.LastName" for "Alice" gives "Alice").
            strLocal = Regex.Replace(strLocal, "([._-])[._-]+", "$1").Trim(s_arrSeparators);
            return strLocal.Length == 0 ? p_strCommonName : strLocal + "@" + m_strDomain;
        }

        // A Notes name has "CN=", a "/" between its parts, a space before its "@NotesDomain", or no "@" at all.
        private static bool IsNotesName(string p_strAddress)
        {
            if (p_strAddress.IndexOf('<') >= 0)
                return false;
            if (p_strAddress.IndexOf("CN=", StringComparison.OrdinalIgnoreCase) >= 0 || p_strAddress.IndexOf('/') >= 0)
                return true;
            int iAt = p_strAddress.IndexOf('@');
            return iAt < 0 || p_strAddress.Substring(0, iAt).Trim().IndexOf(' ') >= 0;
        }

        // "alice%acme.com@NotesDomain" -> "alice@acme.com" (a trailing ">" is kept); null when not such an address.
        private static string RouteForeignAddress(string p_strAddress)
        {
            int iPercent = p_strAddress.LastIndexOf('%');
            int iAt = p_strAddress.IndexOf('@', iPercent + 1);
            if (iPercent <= 0 || iAt < 0 || p_strAddress.IndexOf('<') >= 0)
                return null;
            string strTail = p_strAddress.EndsWith(">") ? ">" : string.Empty;
            return p_strAddress.Substring(0, iPercent) + "@" + p_strAddress.Substring(iPercent + 1, iAt - iPercent - 1) + strTail;
        }

        private static string DropNotesDomain(string p_strName)
        {
            int iSlash = p_strName.LastIndexOf('/');
            int iAt = p_strName.IndexOf('@', iSlash + 1);
            return iAt < 0 ? p_strName : p_strName.Substring(0, iAt).Trim();
        }

        // "CN=Alice Brown/OU=Sales/O=Acme" -> "Alice Brown/Sales/Acme"
        private static string Abbreviate(string p_strName)
        {
            return string.Join("/", p_strName.Split('/').Select(strPart =>
            {
                int iEquals = strPart.IndexOf('=');
                return (iEquals >= 0 && iEquals <= 2 ? strPart.Substring(iEquals + 1) : strPart).Trim();
            }));
        }

        private static string CommonName(string p_strName)
        {
            return Abbreviate(p_strName).Split('/')[0].Trim();
        }
    }
}
