/*
 * Serializable data models for referral data: a referral record with profit, the player's own
 * referral code with commission, and a referred child with nested ChildReferralData.
 */
using System;
using Mirai;

[Serializable]
public class ReferralDataModel
{
    public string address;
    public string miraiID;
    public double userProfit;
    public string country;
}

[Serializable]
public class CodeReferralDataModel
{
    public bool status;
    public string referralCode;
    public string miraiId;
    public int commission;
}

[Serializable]
public class ReferralChildrenData
{
    public string miraiId;
    public string name;
    public object address;
    public string country;
    public ChildReferralData data;
}
