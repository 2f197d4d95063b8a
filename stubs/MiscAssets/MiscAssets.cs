// Stand-ins for small asset-store pieces: the VFX pack's ShurikenBakedMeshEmitter, and the namespaces of assets the game
// imports but uses nothing from (Odin Inspector, VInspector, PoolManager, Master Audio, MEC, UniRx, Pooly, SWS,
// SocialPoint IAP, QuantumCore).
using UnityEngine;

// Emits particles from a skinned mesh baked each frame; here it only keeps the mesh it is given.
public class ShurikenBakedMeshEmitter : MonoBehaviour
{
    public SkinnedMeshRenderer skin;
}

namespace Sirenix.OdinInspector { }
namespace VInspector { }
namespace PathologicalGames { }
namespace DarkTonic.MasterAudio { }
namespace MEC { }
namespace UniRx { }
namespace Ez.Pooly { }
namespace SWS { }
namespace SocialPoint.IAP { }
namespace QuantumCore.API { }
