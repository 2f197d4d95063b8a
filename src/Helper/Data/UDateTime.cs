using System;
using UnityEngine;

/// <summary>
/// Use UDateTime instead of DateTime to be able to serialize in inspector
/// UDateTime will implicitly convert to a DateTime.
/// It will not implicitly convert to a UDateTime.
/// </summary>

[Serializable]
public class UDateTime : ISerializationCallbackReceiver
{
    [HideInInspector]
    [SerializeField]
    private string _dateTime;

    [HideInInspector]
    public DateTime dateTime = DateTime.Now;

    public UDateTime(DateTime dateTime)
    {
        this.dateTime = dateTime;
        this._dateTime = dateTime.ToString();
    }
    
    public static implicit operator DateTime(UDateTime udt) { return udt.dateTime; }
    public static implicit operator UDateTime(DateTime dt) {  return new UDateTime(dt); }
    
    public void OnAfterDeserialize()
    {
        DateTime.TryParse(_dateTime, out dateTime);
    }

    public void OnBeforeSerialize()
    {   
        _dateTime = dateTime.ToString();
    }
}
