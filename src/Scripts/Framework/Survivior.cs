/*
 * Holds one survivor entry of a level's XML; the constructor parses its attributes, decimals in
 * the invariant culture so a dot always separates them.
 */
using System.Xml;
using System.Globalization;

// A survivor of a level's data: read from a <survivor> node, handed by GameLevelManager to EnemyManager.AddSurvivor.
public class Survivior
{
	public int Type;
	public int ScareTime;
	public float Speed;
	public float Angle;
	public int Money;
	public float Timeout;
	public int Wave;
	
	public Survivior(XmlNode dataXML)
	{
		Type = int.Parse(dataXML.Attributes["type"].Value);
		ScareTime = int.Parse(dataXML.Attributes["scare"].Value);
		// An absent speed, angle or wave becomes -1; type, scare, money and timeout must be
		// present, or reading Value on the null attribute throws.
		Speed = (dataXML.Attributes["speed"] != null) ? float.Parse(dataXML.Attributes["speed"].Value, CultureInfo.InvariantCulture) : -1.0f;
		Angle = (dataXML.Attributes["angle"] != null) ? float.Parse(dataXML.Attributes["angle"].Value, CultureInfo.InvariantCulture) : -1.0f;
		Money = int.Parse(dataXML.Attributes["money"].Value);
		Timeout = float.Parse(dataXML.Attributes["timeout"].Value, CultureInfo.InvariantCulture);
		Wave = (dataXML.Attributes["wave"] != null) ? int.Parse(dataXML.Attributes["wave"].Value) : -1;
	}
}
