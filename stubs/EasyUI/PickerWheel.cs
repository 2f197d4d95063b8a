// Stand-in for EasyUI Picker Wheel (EasyUI.PickerWheelUI) with the game's local additions (indexed Spin, WheelPieceRarity).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace EasyUI.PickerWheelUI
{
    [Serializable]
    public class WheelPiece
    {
        public Texture Icon;
        public string Label;
        public int Amount;
        public int Index;
    }

    [Serializable]
    public class WheelPieceRarity : WheelPiece
    {
        public Texture RarityIcon;
    }

    // Spinning lasts the given time on the engine loop, then lands on the requested piece.
    public class PickerWheel : MonoBehaviour
    {
        public WheelPiece[] wheelPieces = new WheelPiece[0];
        public UnityEvent onSpinStart = new UnityEvent();
        public UnityEvent<WheelPiece> onSpinEnd = new UnityEvent<WheelPiece>();

        public bool IsSpinning { get; private set; }

        public void Initialize()
        {
            if (wheelPieces == null) wheelPieces = new WheelPiece[0];
            for (int i = 0; i < wheelPieces.Length; i++)
                if (wheelPieces[i] != null) wheelPieces[i].Index = i;
            transform.localEulerAngles = Vector3.zero;
        }

        public void Spin(int index, float duration)
        {
            if (IsSpinning) return;
            if (wheelPieces == null || index < 0 || index >= wheelPieces.Length)
            {
                Debug.LogError($"[PickerWheel] No wheel piece at index {index}.");
                return;
            }
            var piece = wheelPieces[index];
            IsSpinning = true;
            onSpinStart.Invoke();
            float elapsed = 0f;
            EngineLoop.Register(() =>
            {
                elapsed += Time.deltaTime;
                if (elapsed < duration) return true;
                IsSpinning = false;
                transform.localEulerAngles = new Vector3(0f, 0f, 360f * index / wheelPieces.Length);
                onSpinEnd.Invoke(piece);
                return false;
            });
        }
    }
}

// The guild window imports this namespace (EasyUI's older one) and uses nothing from it.
namespace PickerWheelUI { }
