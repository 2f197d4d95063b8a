/*
 * Requires only ToString, which every object already inherits and so satisfies.
 */
using Mirai;

public interface IHashable
{
    string ToString();
}
