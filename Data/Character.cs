using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace LANREVO.Data
{
	/// <summary>
	/// A game character (friendly or foe)
	/// </summary>
	[XmlRoot("Character")]
	public class Character
	{
		#region Variables

		// the character's name
		private string name;
		// the identifier for the character's image file
		private string imageFile;
		// the identifier for the character's dialogue file
		private string dialogueFile;

		// the character's level (power and stats)
		private int charLevel;
		// the character's hit points
		private int hp;
		// the character's speed (initiative)
		private int speed;
		// the character's damage (attack strength)
		private int damage;
		// the character's accuracy (hit percentage)
		private int accuracy;

		// the character's artificial intelligence type
		private CharacterAI aiType;

		// the character's primary attack
		private string attack1;
		// the character's secondary attack
		private string attack2;

		#endregion

		#region Properties

		/// <summary>
		/// Character's name displayed in the game
		/// </summary>
		[XmlAttribute("Name")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		
		/// <summary>
		/// Image file for the character's sprite
		/// </summary>
		[XmlElement("ImageFile")]
		public string ImageFileName
		{
			get { return imageFile; }
			set { imageFile = value; }
		}
		
		/// <summary>
		/// Dialogue script file for the character
		/// </summary>
		[XmlElement("DialogueFile")]
		public string DialogueFileName
		{
			get { return dialogueFile; }
			set { dialogueFile = value; }
		}
		
		/// <summary>
		/// Character's primary attack type
		/// </summary>
		[XmlElement("Attack1")]
		public string Attack1
		{
			get { return attack1; }
			set { attack1 = value; }
		}
		
		/// <summary>
		/// Character's secondary attack type
		/// </summary>
		[XmlElement("Attack2")]
		public string Attack2
		{
			get { return attack2; }
			set { attack2 = value; }
		}

		/// <summary>
		/// Character's power and stat level
		/// </summary>
		[XmlAttribute("Level")]
		public int Level
		{
			get { return charLevel; }
			set { charLevel = value; }
		}
		
		/// <summary>
		/// Character's hit points
		/// </summary>
		[XmlAttribute("HP")]
		public int HP
		{
			get { return hp; }
			set { hp = value; }
		}
		
		/// <summary>
		/// Character's speed (initiative in battles)
		/// </summary>
		[XmlAttribute("Speed")]
		public int Speed
		{
			get { return speed; }
			set { speed = value; }
		}
		
		/// <summary>
		/// Character's damage (attack strength)
		/// </summary>
		[XmlAttribute("Damage")]
		public int Damage
		{
			get { return damage; }
			set { damage = value; }
		}
		
		/// <summary>
		/// Character's accuracy (hit percentage)
		/// </summary>
		[XmlAttribute("Accuracy")]
		public int Accuracy
		{
			get { return accuracy; }
			set { accuracy = value; }
		}

		/// <summary>
		/// Artificial intelligence type for this character
		/// </summary>
		[XmlAttribute("AIType")]
		public CharacterAI AIType
		{
			get { return aiType; }
			set { aiType = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Create a default character
		/// </summary>
		public Character()
		{
			// These defaults are also what a loaded file falls back to for any field it leaves
			// out.
			this.name = "Nameless";
			this.imageFile = "";
			this.dialogueFile = "";
			this.charLevel = 1;
			this.hp = 20;
			this.speed = 5;
			this.damage = 5;
			// Accuracy is a hit percentage, so 95 means a 95 in 100 chance to land an attack.
			this.accuracy = 95;
			this.attack1 = "Punch";
			this.attack2 = "Kick";
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Serialize character to Xml file
		/// </summary>
		/// <param name="character">character to save</param>
		/// <param name="filename">path to save to</param>
		/// <returns>true on success</returns>
		public static bool Serialize(Character character, string filename)
		{
			// Any failure, such as a bad path, a locked file or a serialization error, is
			// swallowed and reported only as false, so callers must check the result.
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Character));
				// The writer is closed even if Serialize throws.
				using (TextWriter writer = new StreamWriter(filename))
				{
					// Serializes to the StreamWriter's default encoding; name and level through AI
					// type become attributes on the Character root, and files and attacks become
					// child elements.
					serializer.Serialize(writer, character);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Deserialize character from Xml file
		/// </summary>
		/// <param name="filename">path to load from</param>
		/// <returns>deserialized character</returns>
		public static Character Deserialize(string filename)
		{
			// A missing file, unreadable XML or a mismatched root all return null instead of
			// throwing, so callers must null-check the result.
			try
			{
                XmlSerializer serializer = new XmlSerializer(typeof(Character));
                using (TextReader reader = new StreamReader(filename))
                {
					// The serializer runs the parameterless constructor first, so any attribute or
					// element absent from the file keeps its default from there.
					return (Character)serializer.Deserialize(reader);
                }
			}
			catch (Exception)
			{
				return null;
			}
		}

		#endregion
	}
}
