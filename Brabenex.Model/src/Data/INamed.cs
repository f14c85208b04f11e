namespace Brabenex.Model.Data
{
	/// <summary>
	/// Anything shown by its name.
	/// </summary>
	public interface INamed
	{
		string Name { get; }
	}
}
