// Stand-in for the glTF importer's settings (Siccity.GLTFUtility): no options; the importer's defaults are used.
namespace Siccity.GLTFUtility
{
    public class ImportSettings
    {
    }
}
