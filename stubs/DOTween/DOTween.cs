// Stand-in for DOTween (DG.Tweening): the scripts only import the namespace and call none of it.
namespace DG.Tweening
{
    public enum Ease { Linear }
}
