namespace valnoLio
{
    class UnusedPlaceholder
    {
    }
}
