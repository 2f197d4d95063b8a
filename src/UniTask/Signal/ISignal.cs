/*
 * Requires each signal to expose a read-only string hash.
 */
namespace deVoid.Utils
{
    public interface ISignal
    {
        string Hash { get; }
    }
}
