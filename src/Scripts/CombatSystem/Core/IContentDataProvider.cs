/*
 * Exposes a content storage, an awaitable Initialize, and an Initialized flag.
 */
using System.Threading.Tasks;
namespace CombatSystem.Core
{
	public interface IContentDataProvider
	{
		IContentDataStorage Storage { get; }

		bool Initialized { get; }

		Task Initialize();

	}
}
