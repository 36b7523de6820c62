// Stand-in for DOTween (DG.Tweening): the project imports the namespace and uses none of its types.
namespace DG.Tweening
{
	internal static class DOTweenNamespace
	{
	}
}
