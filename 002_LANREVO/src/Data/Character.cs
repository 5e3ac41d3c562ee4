/*
 * Holds a character's battle stats, file names, AI type and two attack names, and reads and writes
 * them as XML with XmlSerializer. The serializer builds the object through the parameterless
 * constructor. Its defaults (level 1, 20 HP, speed 5, damage 5, accuracy 95, Punch and Kick)
 * therefore stay in effect for any attribute or element missing from a loaded file. Name and the
 * numeric stats map to attributes of the Character root, and the file names and attacks map to
 * child elements.
 */
using System.Xml.Serialization;
using System.IO;

namespace LANREVO.Data
{
	/// <summary>
	/// A class storing information about a character
	/// for the battle systems
	/// </summary>
	[XmlRoot("Character")]
	public class Character
	{
		private string name;
		private string imageFile;
		private string dialogueFile;

		private int charLevel;
		private int hp;
		private int speed;
		private int damage;
		private int accuracy;
		/// <summary>
		/// The constructor does not set this field, so it keeps its type's default value unless a
		/// loaded file supplies the AIType attribute.
		/// </summary>
		private CharacterAI aiType;
		
		//the attacks are stored as the names of the attacks
		private string attack1;
		private string attack2;

		public Character()
		{
			name = "Nameless";
			imageFile = "";
			dialogueFile = "";

			charLevel = 1;
			hp = 20;
			speed = 5;
			damage = 5;
			accuracy = 95;
			
			attack1 = "Punch";
			attack2 = "Kick";
		}


		#region Properties

		[XmlAttribute("Name")]
		public string Name
		{ get { return name; } set { name = value; } }

		[XmlElement("ImageFile")]
		public string ImageFileName
		{ get { return imageFile; } set { imageFile = value; } }

		[XmlElement("DialogueFile")]
		public string DialogueFileName
		{ get { return dialogueFile; } set { dialogueFile = value; } }

		[XmlElement("Attack1")]
		public string Attack1
		{ get { return attack1; } set { attack1 = value; } }

		[XmlElement("Attack2")]
		public string Attack2
		{ get { return attack2; } set { attack2 = value; } }


		[XmlAttribute("Level")]
		public int Level
		{ get { return charLevel; } set { charLevel = value; } }

		[XmlAttribute("HP")]
		public int HP
		{ get { return hp; } set { hp = value; } }

		[XmlAttribute("Speed")]
		public int Speed
		{ get { return speed; } set { speed = value; } }

		[XmlAttribute("Damage")]
		public int Damage
		{ get { return damage; } set { damage = value; } }

		[XmlAttribute("Accuracy")]
		public int Accuracy
		{ get { return accuracy; } set { accuracy = value; } }

		[XmlAttribute("AIType")]
		public CharacterAI AIType
		{ get { return aiType; } set { aiType = value; } }
		#endregion

		/// <summary>
		/// Any failure returns false, including a bad path or a serializer error. The writer is
		/// closed even if Serialize throws.
		/// </summary>
		public static bool Serialize(Character character, string filename)
		{
			try
			{
				XmlSerializer xs = new XmlSerializer(typeof(Character));
				using (TextWriter tw = new StreamWriter(filename))
				{
					xs.Serialize(tw, character);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns null instead of throwing when the file can't be opened or its XML doesn't match
		/// this class, so callers must check for null.
		/// </summary>
		public static Character Deserialize(string filename)
		{
			try
			{
				XmlSerializer xs = new XmlSerializer(typeof(Character));
				using (TextReader tr = new StreamReader(filename))
				{
					return (Character)xs.Deserialize(tr);
				}
			}
			catch
			{
				return null;
			}
		}
	}
}
