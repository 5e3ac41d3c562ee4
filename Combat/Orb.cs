using System;

using LANREVO.Scene;

namespace LANREVO.Combat
{
    public delegate bool attackPtr(int apple, Entity target, Entity parent);

    public class Orb
    {        
        /* Level variables that control effects */
        private const int MAXLEVEL = 10;         //Max level an orb can be leveled to
        protected int level;                     //Current level of orb
        private int xp;                          //Current xp an orb has earned in the current level
        protected Elements type;                 //An enum type that defines the element the orb is
        protected attackPtr attack1;             //A delegate that is assigned either a damaging or healing effect

        public Orb(int level, int xp, Elements type, int firstattack)
        {
            // level must be 1 to MAXLEVEL, and xp must be 0 to level squared. Otherwise
            // construction throws.
            if (level <= 0 || level > MAXLEVEL) throw new Exception();
            if (xp < 0 || xp > (level * level)) throw new Exception();

            // 0 selects the damaging effect; any other value selects healing.
            if (firstattack == 0)
                attack1 = damageEntity;
            else
                attack1 = healEntity;
            
            this.type = type;
            this.level = level;
            this.xp = xp;
        }
        /* A public get accessor for the elemental type of the orb */
        public Elements Type
        {
            get { return type; }
        }

        /* Gains an x amount of xp and levels the orb up if xp performs a loop */
        public void gainXp(int gained)
        {
            xp += gained;
            // A level needs level squared xp; for example, level 3 needs 9. The leftover carries
            // over, at most one level is gained per call, and no level past MAXLEVEL.
            if (xp >= (level * level) && level < MAXLEVEL)
            {
                xp -= level * level;
                level++;
                Console.WriteLine("The orb gained a level");
            }
        }
        
        /* Methods usable for this class and classes that derive the base class of the orb */

        /* Attacks the entity based off assigned delegate and returns a true or false if successful */
        public bool attackEntity(int apple, Entity target, int attack, Entity parent)
        {
            // apple and attack are not used to choose the effect; only the assigned delegate
            // decides.
            return attack1(apple, target, parent);
        }
        /* Creates a damaging effect */
        public bool damageEntity(int apple, Entity target, Entity parent)
        {
            // Damage is 5 times (orb level plus parent level). With both at 1, that is 10.
            target.takeDamage(5 * (level + parent.Level));
            gainXp(2);
            parent.gainXp(2);
            return true;
        }
        /* Creates a healing effect */
        public bool healEntity(int apple, Entity target, Entity parent)
        {
            // Healing goes through takeDamage with a negative amount. With both levels at 1, that
            // is -20.
            target.takeDamage(-10 * (level + parent.Level));
            gainXp(2);
            parent.gainXp(2);
            return true;
        }

        /* Prints the name of the orb */
        public virtual void printName()
        {
            Console.Write(type);
        }
    }
}
