// Stand-in for the maker's EnumMapper library: the namespace only (the mapper type is FrimaEngine.EnumMapper<TKey, TValue>).
namespace EnumMapper { }
