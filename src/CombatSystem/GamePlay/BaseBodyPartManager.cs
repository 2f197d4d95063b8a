using CombatSystem.Core;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Base class for body part manager. 
    /// Developers should write another class for implementing process logic to initiate defined body parts.
    /// </summary>
    public class BaseBodyPartManager : MonoBehaviour, IBodyPartManager
    {
        /// <summary>
        /// Starts empty and stays empty until a subclass's InitParts fills it.
        /// </summary>
        public Dictionary<string, IBodyPartData> Parts { get; protected set; } = new Dictionary<string, IBodyPartData>();

        public virtual GameObject GetBodyPart(string name)
        {
            // Unknown names return null. A null name throws from TryGetValue.
            if(Parts.TryGetValue(name, out IBodyPartData bodyPart))
            {
                return bodyPart.Part;
            }
            return null;
        }

        public virtual void InitParts()
        {
          
        }
    }
}
