/*
 * Declares an empty public class with no members or behavior.
 */
namespace Brabenex.Model.Search
{
	public class WordStemmer
	{
	}
}
