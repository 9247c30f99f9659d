// Stand-in for DOTween: only a using names the DG.Tweening namespace; empty.
namespace DG.Tweening
{
	internal static class DOTween
	{
	}
}
