/*
 * Holds one zombie wave entry of a level's XML: the constructor parses its attributes into the
 * public fields, decimals in the invariant culture.
 */
using System.Xml;
using System.Globalization;

// A zombie wave of a level's data: read from a <zombie> node, handed by GameLevelManager to EnemyManager.AddPattern.
public class Zombie
{
	public int Type;
	public int PatternType;
	public string Extra;
	public int Movement;
	public int Number;
	public float Distance;
	public int Life;
	public float Speed;
	public float Angle;
	public int Money;
	public float Timeout;
	
	public Zombie(XmlNode dataXML)
	{
		Type = int.Parse(dataXML.Attributes["type"].Value);
		PatternType = int.Parse(dataXML.Attributes["pattern"].Value);
		// An absent extra becomes an empty string and an absent life, speed or angle becomes -1;
		// type, pattern, movement, number, distance, money and timeout are required, and reading
		// Value on a missing one throws NullReferenceException.
		Extra = (dataXML.Attributes["extra"] != null) ? dataXML.Attributes["extra"].Value : string.Empty;
		Movement = int.Parse(dataXML.Attributes["movement"].Value);
		Number = int.Parse(dataXML.Attributes["number"].Value);
		Distance = float.Parse(dataXML.Attributes["distance"].Value, CultureInfo.InvariantCulture);
		Life = (dataXML.Attributes["life"] != null) ? int.Parse(dataXML.Attributes["life"].Value) : -1;
		Speed = (dataXML.Attributes["speed"] != null) ? float.Parse(dataXML.Attributes["speed"].Value, CultureInfo.InvariantCulture) : -1.0f;
		Angle = (dataXML.Attributes["angle"] != null) ? float.Parse(dataXML.Attributes["angle"].Value, CultureInfo.InvariantCulture) : -1.0f;
		Money = int.Parse(dataXML.Attributes["money"].Value);
		Timeout = float.Parse(dataXML.Attributes["timeout"].Value, CultureInfo.InvariantCulture);
	}
}
