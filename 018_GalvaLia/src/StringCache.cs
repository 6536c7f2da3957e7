/// <summary>
/// The keyboard controller's hidden-string table (labels it records changes under). The encoded
/// table is not in the tree and nothing is decoded: every id answers an empty string.
/// </summary>
static class StringCache
{
    public static string cn(int id)
    {
        return string.Empty;
    }
}
