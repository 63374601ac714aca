namespace MbxMigConf
{
    /// <summary>
    /// Hidden-string lookup that Source.Connectivity calls as StringTable.Get(n). It hands on to the
    /// obfuscator runtime (a stand-in that answers a marker for the id); it decodes nothing.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);
        }
    }
}
