/*
 * Holds services in a dictionary keyed by Type and returns one by generic type.
 */
using System;
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IServiceManager
    {
        Dictionary<Type, IService> services { get; }

        void Init();

        T GetService<T>() where T : IService;
    }


}
