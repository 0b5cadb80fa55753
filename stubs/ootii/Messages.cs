// Stand-in for ootii Message Dispatcher (com.ootii.Messages): src/DividerController.cs only names the
// namespace in a using line and calls nothing from it.
namespace com.ootii.Messages
{
    internal static class NamespaceAnchor { }
}
