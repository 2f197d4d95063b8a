/*
 * The payload posted for the AirBridgeEvent tracking ID. AirBridgeInstance casts to this type and
 * submits its name, value and attributes.
 */
using System.Collections.Generic;

public class BaseAirBridgeEventData
{
    public string eventName;
    public double value;
    public Dictionary<string, string> customAttributes;
    public BaseAirBridgeEventData(string eventName, double value = 0, Dictionary<string, string> customAttributes = null)
    {
        this.eventName = eventName;
        this.value = value;
        this.customAttributes = customAttributes;
    }
}
