using System;
using System.Xml.Serialization;

namespace LANREVO.Data
{
    // Enum for how the character will react to different commands and situations!
    public enum CharacterAI { Neutral, Aggressive, Defensive }
}
