/*
 * Holds a combatant's hit points, level and experience, and applies attacks between entities. The
 * constructor counts the entity's orbs by type into status. attackEntity either heals the target,
 * when the orb is 1, by passing negative damage to takeDamage, or deals damage equal to the
 * attacker's level and then grants 2 experience through gainXp. takeDamage clamps hit points to
 * the maximum and recomputes isDead on every call. The class also holds display fields: a
 * Billboard, its index and half extents.
 */
using System;
using LANREVO.Scene;
using Microsoft.DirectX;

namespace LANREVO.Combat
{
    public class Entity
    {
        public Vector3 movement = new Microsoft.DirectX.Vector3();

        protected int currentHp, maxHp;
        protected bool isDead;
        
        private int[] apples;
        private Orb[] orbs;
        /// <summary>
        /// Three counters indexed by (int)orb.Type, so every orb type must cast to 0, 1 or 2, or
        /// the constructor throws.
        /// </summary>
        private int[] status;
        private int level, xp;

        public int billboardIndex;
        public Data.Character character;
        public float halfWidth, halfHeight;
        public Billboard billboard;

        /// <summary>
        /// The apple and orb arrays are stored as given; obs must be non-null because its Length is
        /// read.
        /// </summary>
        public Entity(int hp, int maxhp, int[] apls, Orb[] obs, int lvl, int exp)
        {
            isDead = false;
            currentHp = hp;
            maxHp = maxhp;
            apples = apls;
            orbs = obs;
            
            level = lvl;
            xp = exp;

            status = new int[3];
            for (int i = 0; i < orbs.Length; i++)
            {
                status[(int)orbs[i].Type]++;
            }
        }

        public int Life { get { return currentHp; } set { currentHp  = value; } }
        public int MaxLife { get { return maxHp; } set { maxHp = value; } }
        public int Level { get { return level; } set { level = value; } }
        public bool IsDead { get { return isDead; } }

        /// <summary>
        /// Negative damage heals. Example: hp 8, max 10, takeDamage(-5) gives 13, which is clamped
        /// to 10. Because isDead is recomputed each time, healing a dead entity above 0 revives it.
        /// </summary>
        public void takeDamage(int damage)
        {
            currentHp -= damage;
            if (currentHp > maxHp)
            {
                currentHp = maxHp;
            }
            if (currentHp <= 0)
            {
                isDead = true;
            }
            else
            {
                isDead = false;
            }
        }

        /// <summary>
        /// Returns false on every path. On the heal path the attack value is the amount restored,
        /// and it runs before the null check, so target must be non-null when orb is 1.
        /// </summary>
        public bool attackEntity( int apple, int orb, int attack, Entity target )
        {
            if (orb == 1)
            {
                target.takeDamage(-attack);
                return false;
            }
            if (target != null)
            {
                // The damage dealt is the attacker's level, so a level 3 attacker removes 3 hit
                // points.
                target.takeDamage(level);
                gainXp(2);
            }
            else
            {
                Console.WriteLine("Invalid target");
            }
            return false;
        }

        public void gainXp(int gained)
        {
            xp += gained;
            // The threshold is level squared, and each call gains at most one level. Example:
            // level 2, xp 3, gain 2 gives 5, which is at least 4, so xp becomes 1 and level
            // becomes 3. At level 0 the threshold is 0, so any call levels up.
            if (xp >= (level * level))
            {
                xp -= (level * level);
                level++;
                Console.WriteLine("The character gained a level");
            }
        }
    }
}
