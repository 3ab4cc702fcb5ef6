// Stands in for LeanTween, the tweening library: src only names the type through
// `using LeanTween = LTween.LTween;` and calls nothing on it.
namespace LTween {
    public static class LTween {
    }
}
