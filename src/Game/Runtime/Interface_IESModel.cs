/*
 * Gives a model a settable type tag, restricted to enum types.
 */
using System;

namespace Game.UI
{
    public interface IESModel<TType> where TType : Enum
    {
        TType Type { get; set; }
    }
}
