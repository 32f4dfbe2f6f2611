/*
 * Static converters that read a JSONObject as int, float, long, string or bool. Each accepts a
 * JSON number or a numeric string and returns zero or false for other node kinds. Strings go
 * through int.Parse, long.Parse or invariant-culture float.Parse, so text that is not numeric
 * throws.
 */
using UnityEngine;

public class JSONHelper
{
	static public int i(JSONObject json)
	{
		if (json.IsNumber)
		{
			return (int)json.i;
		}
		else if (json.IsString)
		{
			return int.Parse(json.str);
		}
		else
		{
			return 0;
		}
	}
	
	static public float f(JSONObject json)
	{
		if (json.IsNumber)
		{
			return json.f;
		}
		else if (json.IsString)
		{
			return float.Parse(json.str, System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			return 0;
		}
	}
	
	static public long l(JSONObject json)
	{
		if (json.IsNumber)
		{
			return json.i;
		}
		else if (json.IsString)
		{
			return long.Parse(json.str);
		}
		else
		{
			return 0;
		}
	}
	
	static public string s(JSONObject json)
	{
		if (json != null)
		{
			return json.str;
		}
		else
		{
			return null;
		}
	}
	
	static public bool b(JSONObject json)
	{
		if (json.IsBool)
		{
			return json.b;
		}
		else if (json.IsNumber)
		{
			return json.i != 0;
		}
		else if (json.IsString)
		{
			// A string bool must be integer text: "1" gives true and "0" gives false, while "true"
			// throws.
			return int.Parse(json.str) != 0;
		}
		else
		{
			return false;
		}
	}
	
	static public JSONObject fromString(JSONObject node)
	{
		// Turns each \" in the node's string into " and parses the result as new JSON, so
		// {\"a\":1} becomes the object {"a":1}.
		return new JSONObject(s(node).Replace(@"\""", @""""));
	}
}
