/*
 * Serializable page of EquipmentDataModel entries with offset, limit and total counts.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListEquipmentDataModel
{
    public int offset;
    public int limit;
    public int total;
    public List<EquipmentDataModel> data;
}
