// Stand-in for ArabicSupport (right-to-left text shaping): the game only names the namespace in a `using`.
namespace ArabicSupport
{
	public static class UsingOnly { }
}
