// Stand-in for PathologicalGames (PoolManager): src/PromotionPageController.cs only names the namespace
// in a using line and calls nothing from it.
namespace PathologicalGames
{
    internal static class NamespaceAnchor { }
}
