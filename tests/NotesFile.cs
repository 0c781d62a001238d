// Test helper: writes a mailbox in the Lotus Notes stand-in's DXL form (stubs/Domino/DxlDatabase.cs) into a fresh
// temporary folder, from documents made of items.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

static class NotesFile
{
    public const string MailViews =
        "<view name='($All)' selection='*'/><view name='($Meetings)' selection='Appointment;Notice'/>" +
        "<view name='($People)' selection='Person'/><view name='Groups' selection='Group'/>" +
        "<view name='($ToDo)' selection='Task;TaskNotice'/><view name='($Journal)' selection='Journal'/>" +
        "<folder name='($Inbox)'/><folder name='($Sent)'/><folder name='($Trash)'/><folder name='($Drafts)'/>";

    public static string NewFolder()
    {
        string strFolder = Path.Combine(Path.GetTempPath(), "nsfreader-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(strFolder);
        return strFolder;
    }

    /// <summary>Writes the database and returns its path.</summary>
    public static string Write(string p_strDesign, IEnumerable<string> p_objDocuments, string p_strTemplate = "StdR85Mail", string p_strFolder = null, string p_strName = "mail.nsf")
    {
        string strPath = Path.Combine(p_strFolder ?? NewFolder(), p_strName);
        File.WriteAllText(strPath, "<?xml version='1.0' encoding='utf-8'?>\n<database xmlns='http://www.lotus.com/dxl' title='Test' replicaid='85257A0B0051C2E4' fromtemplate='"
            + p_strTemplate + "'>\n" + p_strDesign + "\n" + string.Join("\n", p_objDocuments) + "\n</database>\n", new UTF8Encoding(false));
        return strPath;
    }

    public static string Doc(string p_strForm, string p_strFolders, params string[] p_arrItems)
    {
        return "<document form='" + p_strForm + "'" + (p_strFolders == null ? "" : " folders='" + Esc(p_strFolders) + "'") + ">" + string.Concat(p_arrItems) + "</document>";
    }

    public static string Text(string p_strName, params string[] p_arrValues)
    {
        string strValues = string.Concat(p_arrValues.Select(v => "<text>" + Esc(v) + "</text>"));
        return Item(p_strName, p_arrValues.Length == 1 ? strValues : "<textlist>" + strValues + "</textlist>");
    }

    public static string Number(string p_strName, double p_dValue) { return Item(p_strName, "<number>" + p_dValue.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</number>"); }

    /// <summary>Date-times given in UTC.</summary>
    public static string Date(string p_strName, params DateTime[] p_arrUtc)
    {
        string strValues = string.Concat(p_arrUtc.Select(d => "<datetime>" + d.ToString("yyyyMMdd'T'HHmmss',00+00'") + "</datetime>"));
        return Item(p_strName, p_arrUtc.Length == 1 ? strValues : "<datetimelist>" + strValues + "</datetimelist>");
    }

    public static string RichText(string p_strName, string p_strText) { return Item(p_strName, "<richtext><par>" + Esc(p_strText) + "</par></richtext>"); }

    public static string Mime(string p_strText) { return Item("Body", "<mime><![CDATA[" + p_strText + "]]></mime>"); }

    public static string Attached(string p_strFileName, string p_strContent)
    {
        return Item("$FILE", "<object><file name='" + Esc(p_strFileName) + "'><filedata>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(p_strContent)) + "</filedata></file></object>");
    }

    /// <summary>A mail (Form Memo) with a MIME body built from the given parts; Notes items for subject, addresses and dates.</summary>
    public static string Mail(string p_strFolders, string p_strSubject, string p_strFrom, string p_strSendTo, DateTime p_dtDeliveredUtc, string p_strMimeBody, params string[] p_arrMoreItems)
    {
        return Doc("Memo", p_strFolders, new[] { Text("Subject", p_strSubject), Text("From", p_strFrom), Text("SendTo", p_strSendTo),
            Date("PostedDate", p_dtDeliveredUtc.AddMinutes(-1)), Date("DeliveredDate", p_dtDeliveredUtc),
            Mime("MIME-Version: 1.0\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@acme.example>\nSubject: " + p_strSubject + "\nDate: " + p_dtDeliveredUtc.ToString("r") + "\n" + p_strMimeBody) }.Concat(p_arrMoreItems).ToArray());
    }

    static string Item(string p_strName, string p_strValue) { return "<item name='" + Esc(p_strName) + "'>" + p_strValue + "</item>"; }

    static string Esc(string p_strValue) { return SecurityElement.Escape(p_strValue); }
}
