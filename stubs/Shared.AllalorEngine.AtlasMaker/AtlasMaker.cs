// Stand-in for the maker's atlas maker (Shared.AllalorEngine.AtlasMaker): the namespace (nothing of it is used).
namespace Shared.AllalorEngine.AtlasMaker { }
