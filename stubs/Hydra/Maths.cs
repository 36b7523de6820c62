// Stand-in for the maker's Hydra library: the Hydra.Maths namespace (nothing of it is used).
namespace Hydra.Maths { }
