/*
 * Interface for a service that reports whether it has finished loading.
 */
namespace SRF.Service
{
	public interface IAsyncService
	{
		bool IsLoaded { get; }
	}
}
