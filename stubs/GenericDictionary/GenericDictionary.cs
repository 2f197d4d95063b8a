// Stand-in for the open-source serializable GenericDictionary<TKey,TValue> (a dictionary that serialized data fills).
using System;
using System.Collections.Generic;

[Serializable]
public class GenericDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
