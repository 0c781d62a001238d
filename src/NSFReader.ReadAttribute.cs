/*
 * Reads the first value of a named item on a Notes document as a string, or returns an empty
 * string when there is none.
 */
using System.Runtime.CompilerServices;
using Domino;
namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string ReadAttribute(NotesDocument NoteDocument, string key)
        {
            string result = string.Empty;
            if (NoteDocument.GetItemValue(key) != null 
                && (object[])NoteDocument.GetItemValue(key) != null
                && ((object[])NoteDocument.GetItemValue(key)).Length != 0
                && ((object[])NoteDocument.GetItemValue(key))[0] != null)
            {
                // If the first value is not a string, `as` gives null, so callers can get null as
                // well as an empty string.
                result = ((object[])NoteDocument.GetItemValue(key))[0] as string;
            }
            return result;
        }
    }
}
