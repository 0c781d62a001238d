// Stand-in for Lotus Notes / Domino COM objects (Interop.Domino.dll): the Notes* interfaces, as the real
// interop library declares them ([ComImport] interfaces, NotesX : IX where src/Domino/Domino.cs has IX,
// NotesSession with a [CoClass]). A plain stand-in that lets the project's code run; the managed classes that
// implement these are in DxlDatabase.cs, NotesObjects.cs and NotesMimeEntity.cs. Only the members src/ uses.
using System;
using System.Runtime.InteropServices;

namespace Domino
{
    public enum EOL_TYPE
    {
        EOL_CRLF = 0,
        EOL_LF = 1,
        EOL_CR = 2,
        EOL_PLATFORM = 3,
        EOL_ANY = 4,
        EOL_NONE = 5
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70001"), CoClass(typeof(NotesSessionClass))]
    public interface NotesSession : ISession
    {
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70002")]
    public interface NotesDocument : IDocument
    {
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70003")]
    public interface NotesMIMEEntity : IMIMEEntity
    {
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70004")]
    public interface NotesStream : INotesStream
    {
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70005")]
    public interface NotesDatabase
    {
        bool IsOpen { get; }
        bool Open();
        string Title { get; set; }
        string FilePath { get; }
        string FileName { get; }
        string ReplicaID { get; }
        string DesignTemplateName { get; }
        object Views { get; }
        NotesView GetView(string pName);
        NotesDocument GetDocumentByID(string pNoteid);
        NotesDocument GetDocumentByUNID(string pUnid);
        NotesDocumentCollection Search(string pFormula, NotesDateTime pDatetime, int lMaxdocs);
        void Remove();
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70006")]
    public interface NotesView
    {
        string Name { get; }
        bool IsFolder { get; }
        NotesViewEntryCollection AllEntries { get; }
        NotesDocument GetFirstDocument();
        NotesDocument GetNextDocument(NotesDocument pIDoc);
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70007")]
    public interface NotesViewEntryCollection
    {
        int Count { get; }
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70008")]
    public interface NotesDocumentCollection
    {
        int Count { get; }
        NotesDocument GetNthDocument(int lIndex);
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70009")]
    public interface NotesItem
    {
        string Name { get; }
        IT_TYPE type { get; }
        object Values { get; }
        string Text { get; }
        NotesMIMEEntity GetMIMEEntity();
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A7000E")]
    public interface NotesRichTextItem : NotesItem
    {
        NotesRichTextNavigator CreateNavigator();
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A7000F")]
    public interface NotesRichTextNavigator : IRichTextNavigator
    {
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A70010")]
    public interface NotesRichTextDocLink
    {
        string DocUnID { get; }
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A7000A")]
    public interface NotesEmbeddedObject
    {
        string Name { get; }
        void ExtractFile(string pPath);
    }

    /// <summary>
    /// This stub declares no members on NotesDateTime, unlike the Domino class, which exposes the
    /// date, time and time zone of a value (such as LocalTime, GMTTime and TimeZone) and methods
    /// that shift it.
    /// </summary>
    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A7000B")]
    public interface NotesDateTime
    {
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A7000C")]
    public interface NotesDbDirectory
    {
        NotesDatabase CreateDatabase(string pDbfile, bool bOpen);
    }

    [ComImport, Guid("6E2A1C01-5D0B-4F5E-9C1A-00D0B1A7000D")]
    public interface NotesDXLExporter
    {
        bool ConvertNotesbitmapsToGIF { get; set; }
        bool OutputDOCTYPE { get; set; }
        string Export(object pInput);
    }
}
