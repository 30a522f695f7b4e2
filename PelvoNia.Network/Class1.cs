/*
 * Declares an empty public class in the network namespace.
 */
namespace PelvoNia.Network
{
    public class Class1
    {
    }
}
