/*
 * Declares an internal class with no members in the reader namespace.
 */
namespace TORTEZA.NSFReader
{
    class Utils
    {
    }
}
