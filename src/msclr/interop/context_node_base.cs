/*
 * Empty common base type for the disposable marshaling node classes.
 */
namespace msclr.interop
{
    internal class context_node_base
    {
    }
}
