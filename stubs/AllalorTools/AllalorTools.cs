// Stand-in for the maker's AllalorTools library: the namespace (nothing of it is used).
namespace AllalorTools { }
