/*
 * Serializable page of HeroDataModel entries with offset, limit and total counts.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListHeroDataModel
{
    public int offset;
    public int limit;
    public int total;
    public List<HeroDataModel> data;
}
