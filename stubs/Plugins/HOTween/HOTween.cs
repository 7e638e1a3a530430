// Stand-in for HOTween (a tweening library, namespace Holoville.HOTween): the game only names the namespace in a `using`.
namespace Holoville.HOTween
{
	public static class UsingOnly { }
}
