/*
 * Serializable wrapper around a single list of ExtractEquipDataModel entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListExtractEquipDataModel
{
   public List<ExtractEquipDataModel> data;
}
