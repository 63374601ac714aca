// Stand-in for the obfuscator's hidden-string runtime. The real runtime decodes the program's
// strings from an embedded table; this one decodes nothing and holds no text: every lookup answers
// a marker made from the id, e.g. "[#170]".
namespace StringTable
{
    public static class StringResources
    {
        public static object mZxMDLZMSF(int id) => Marker.Of(id);
    }

    public static class xByP82FihtSnLhmOPU
    {
        public static object ew62byqNY(int id) => Marker.Of(id);
    }

    public static class Marker
    {
        public static string Of(int id) => "[#" + id + "]";
    }
}

namespace LlPTYryf8B2DhuRPoZ
{
    public static class RPYgfl2FdYcpd0paqQ
    {
        public static string xSr0Y51Lom(int id) => StringTable.Marker.Of(id);
    }
}

namespace RjLZDnUApRo8lJuD7GM
{
    public static class I918M4UUEctlvDXeBhM
    {
        // The real runtime sets up its tables here; the stand-in has none.
        public static void U0URySez19R6a()
        {
        }
    }
}

namespace EffluxMigratorLib.LanguageHandling
{
    public static class LanguageManager
    {
        public static object GetString(int id) => StringTable.Marker.Of(id);
    }
}
