/*
 * Runs a turn-based fight between one player entity and a group of enemies. Initialize stores the
 * participants and clears both end flags. Each runCombat call plays one round through attackRound:
 * the player acts first, then every live enemy attacks the player, and clean runs after each
 * attack. clean moves dead enemies out of the front of the shared array, so numEnemies counts only
 * the live ones, and it recomputes the victory and failure flags. Once either flag is set, further
 * runCombat calls do no fighting and only report the result.
 */
using System.Linq;
using LANREVO.Data;

namespace LANREVO.Combat
{
    public class CombatManager
    {
        private Entity player;
        private Entity[] enemies;
        int numEnemies;
        /// <summary>
        /// Both flags are cleared only in Initialize; clean sets failure once the player dies and
        /// recomputes victory after every attack.
        /// </summary>
        bool failure, victory;

        public bool EndOfBattle { get { return victory || failure; } }
        public bool Victory { get { return victory; } }
        public bool Failure { get { return failure; } }
        public Entity Player { get { return player; } }
        public int NumEnemies { get { return numEnemies; } }
        /// <summary>
        /// Only the first NumEnemies slots hold live enemies; slots past that keep stale references
        /// left by compaction.
        /// </summary>
        public Entity[] Enemies { get { return enemies; } }

        public CombatManager()
        {

        }

        /// <summary>
        /// The caller's array is kept by reference, not copied, so clean's compaction reorders the
        /// caller's own array. enemyEntities must be non-null because its Length is read. The
        /// method returns true on every path.
        /// </summary>
        public bool Initialize(Entity playerEntity, Entity[] enemyEntities)
        {
            failure = false;
            victory = false;

            player = playerEntity;
            numEnemies = enemyEntities.Length;
            enemies = enemyEntities;

            return true;
        }

        /// <summary>
        /// An orb of 1 makes the player heal itself; any other value attacks. Returns true only on
        /// victory, so a caller must read Failure or EndOfBattle to tell a lost fight from one
        /// still running.
        /// </summary>
        public bool runCombat(int orb)
        {
            if (!failure && !victory)
            {
                attackRound(orb);
            }
            if (victory)
            {
                return true;
            }
            return false;
        }

        private void attackRound( int orb )
        {
            int apple = 0;
            // After compaction, slot 0 is the earliest surviving enemy, so the player always
            // strikes that one.
            Entity enemyTarget = enemies[0];
            if (orb == 1)   // heal oneself
            {
                enemyTarget = player;
            }

            // Next(1, 7) yields a roll from 1 to 6, which is used only as the heal amount on the
            // orb 1 path.
            int playerDiceRoll = new System.Random().Next(1, 7);
            player.attackEntity(apple, orb, playerDiceRoll, enemyTarget);
            clean();

            for (int i = 0; i < numEnemies; i++)
            {
                // Orb 0 sends each enemy down the damage path, which deals damage equal to that
                // enemy's level.
                enemies[i].attackEntity(0, 0, 0, player);
                clean();
            }
        }

        private void clean()
        {
            // Removes all dead enemies from the active part of the array
            victory = true;

            // Victory starts true and any live enemy found below clears it; with no enemies left
            // it stays true.
            if (player.IsDead)
            {
                failure = true;
            }

            for (int i = 0; i < numEnemies; i++)
            {
                if (enemies[i].IsDead)
                {
                    // Example: live part [A dead, B, C dead] with numEnemies 3. At i=0, A is dead,
                    // B and C shift left and numEnemies becomes 2. Slot 0 is checked again, and B
                    // alive clears victory. At i=1, C is dead, nothing shifts, numEnemies becomes
                    // 1, and the loop ends with [B].
                    for (int j = i; j < numEnemies - 1; j++)
                    {
                        enemies[j] = enemies[j + 1];
                    }
                    numEnemies--;
                    // Step back so the element just shifted into slot i is checked too.
                    i--;
                }
                else
                {
                    victory = false;
                }
            }
        }
    }
}
