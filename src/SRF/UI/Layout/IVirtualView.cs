/*
 * Interface for a view that is handed an arbitrary data object.
 */
namespace SRF.UI.Layout
{
	public interface IVirtualView
	{
		void SetDataContext(object data);
	}
}
