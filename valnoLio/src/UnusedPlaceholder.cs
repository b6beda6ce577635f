/*
 * Declares an empty internal class with no fields, methods or base type.
 */
namespace valnoLio
{
    class UnusedPlaceholder
    {
    }
}
