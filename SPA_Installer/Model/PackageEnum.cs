/*
 * Selects which manifest package PackageInfo resolves to a fixed name.
 */
namespace SPA_Installer.Model
{
    enum PackageEnum
    {
        Web,
        App,
        Non
    }
}
