/*
 * Runs the game world on top of the scene manager. Levels are read from disk once, at
 * construction. LoadLevel then turns a named level into enemy entities with billboards, and
 * per-frame calls drift, push and fight those enemies. One random generator serves spawning, enemy
 * replies and drifting. PushCreatures walks the enemy array without a null check, so a level must
 * load before it runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;
using LANREVO.Scene;
using LANREVO.Combat;
using LANREVO.Data;
using System.IO;

namespace LANREVO {
    public class GameManager {
        /// <summary>
        /// One level read from a folder. Creatures and TextureIndices are parallel lists, and
        /// Initialize always adds to both together, so texture i belongs to creature i.
        /// </summary>
        public class WTFLevel {
            public string Name;
            public List<Character> Creatures;
            public List<int> TextureIndices;
            public WTFLevel() {
                Name = "default";
                Creatures = new List<Character>();
                TextureIndices = new List<int>();
            }
        }
        private List<WTFLevel> m_Levels;
        private Entity player;
        private List<Entity> teamParty;
        /// <summary>
        /// Null until LoadLevel first succeeds; after that it holds ten entities for each creature
        /// in the loaded level.
        /// </summary>
        private Entity[] enemyArray;
        private CombatManager combatMgr;
        private SceneManager scene;
        private Random randomizer;

        public GameManager(SceneManager scn) {
            m_Levels = new List<WTFLevel>();
            this.scene = scn;
            combatMgr = new CombatManager();
            teamParty = new List<Entity>();

            // Per the Orb constructor, a last argument of 0 gives a damaging orb and any other
            // value a healing one. The player holds one of each, while enemies and teammates get
            // two damaging orbs.
            Orb[] orbs = { new Orb(1, 0, Elements.Fart, 0), new Orb(1, 0, Elements.Fart, 1) };
            int[] apples = { 100, 200 };
            player = new Entity(100, 100, apples, orbs, 1, 0);
            enemyArray = null;
            randomizer = new Random();
            // Initialize runs last because it adds textures through scene, which must already be
            // set.
            Initialize();
        }
        /*---------------No Mames PROPERTIES-----------------*/
        public Entity Player
        {
            get { return player; }
        }
        public List<Entity> Team
        {
            get { return teamParty; }
        }
        public CombatManager Combat
        {
            get { return combatMgr; }
        }
        public List<WTFLevel> Levels
        {
            get { return m_Levels; }
        }

        /*-------------/No Mames PROPERTIES-----------------*/
        private void Initialize() {
            // Load Levels
            DirectoryInfo di = new DirectoryInfo("../levels");
            // Each subfolder becomes a level named after it; the relative path resolves against
            // the working directory.
            DirectoryInfo[] dirs = di.GetDirectories();
            foreach (DirectoryInfo d in dirs) {
                WTFLevel lvl = new WTFLevel();
                lvl.Name = d.Name;
                FileInfo[] files = d.GetFiles("*.wtf");
                foreach (FileInfo f in files) {
                    Character c = Character.Deserialize(f.FullName);
                    // A file that cannot be read as a Character is skipped.
                    if (c == null)
                        continue;
                    lvl.Creatures.Add(c);
                    // AddTexture gives -1 when the image file doesn't exist, and that value is
                    // stored as is.
                    lvl.TextureIndices.Add(scene.AddTexture("../textures/" + c.ImageFileName));
                }
                m_Levels.Add(lvl);
            }
        }

        public bool LoadLevel(string name)
        {
            // The previous enemies' billboards are removed before the name is searched, so they
            // leave the scene even when no level matches.
            if (enemyArray != null)
            {
                foreach (Entity enemy in enemyArray)
                {
                    scene.RemoveBillboard(enemy.billboardIndex);
                     
                }
            }
            foreach (WTFLevel lvl in m_Levels) {
                if (lvl.Name == name) {
                    // Creature i's ten copies fill slots i*10 through i*10+9.
                    enemyArray = new Entity[lvl.Creatures.Count * 10];
                    for (int i = 0; i < lvl.Creatures.Count; i++) {
                        Character c = lvl.Creatures[i];
                        int t = lvl.TextureIndices[i];
                        for (int j = 0; j < 10; j++)
                        {
                            Orb[] orbs = { new Orb(1, 0, Elements.Fart, 0), new Orb(1, 0, Elements.Fart, 0) };
                            int[] apples = { 100, 200 };
                            // The spread grows with the creature count. With 2 creatures, x is
                            // Next(-200, 200)/10, so -20.0 to 19.9, and y runs from -2.0 to 1.9; z
                            // is fixed at 1.
                            float xc = randomizer.Next(-lvl.Creatures.Count * 100, lvl.Creatures.Count * 100) / 10f;
                            float yc = randomizer.Next(-lvl.Creatures.Count * 10, lvl.Creatures.Count * 10) / 10f;
                            Vector3 spawnPosition = new Vector3(xc, yc, 1);
                            enemyArray[i * 10 + j] = new Entity(c.HP, c.HP, apples, orbs, c.Level, 0);
                            // Pixels are divided by 100 to give world units, so a 64 by 32 image
                            // makes a 0.64 by 0.32 billboard, linked back to this entity.
                            int billboard = scene.AddBillboard(spawnPosition, scene.GetWidth(t) / 100f, scene.GetHeight(t) / 100f, t, Color.White, enemyArray[i * 10 + j]);
                            enemyArray[i * 10 + j].billboardIndex = billboard;
                            enemyArray[i*10 + j].billboard = scene.GetBillboard(billboard);
                            enemyArray[i * 10 + j].character = c;
                            enemyArray[i * 10 + j].halfWidth = scene.GetWidth(t) / 2f / 100f;
                            enemyArray[i * 10 + j].halfHeight = scene.GetHeight(t) / 2f / 100f;
                        }
                    }
                    return true;
                }
            }
            // Reached only when no level has this exact, case-sensitive name; enemyArray then
            // keeps its old entities.
            return false;
        }

        public void HealPlayer() {
            int healing = 5;
            // The printed 5 is only the local value; the call's real effect on the player is
            // decided inside Entity.
            player.attackEntity(0, 1, healing, player);
            scene.Text.WriteLine("You heal for {0}", Color.Coral, healing);
        }

        /// <summary>
        /// Runs one exchange with an enemy. The player strikes a living enemy. After that, a dead
        /// enemy is removed and the win is checked, while a living one strikes back. A null enemy
        /// does nothing, and the result is always true.
        /// </summary>
        public bool HitCreature(Entity enemy, Vector3 hitDirection) {
            if (enemy != null) {
                if (!enemy.IsDead) {
                    // The damage is written before the strike, since a strike can raise the
                    // striker's level.
                    scene.Text.WriteLine("You hit {0} for {1} damage!", Color.CornflowerBlue, enemy.character.Name, player.Level);
                    player.attackEntity(0, 0, 0, enemy);
                }
                if (enemy.IsDead) {
                    scene.RemoveBillboard(enemy.billboardIndex);

                    // Counts the living enemies across the whole array, so the win message needs
                    // every spawned enemy dead.
                    int count = 0;
                    foreach (Entity ene in enemyArray)
                    {
                        if (!ene.IsDead)
                            count++;
                    }
                    if (count == 0)
                        scene.Text.WriteLine("You win the battle!", Color.Chocolate);
                }
                else {
                    // Next(2) returns 0 or 1, so each of the creature's two attack names is picked
                    // evenly. Only the printed name differs; the strike that follows is the same
                    // call.
                    if (randomizer.Next(2) == 0)
                        scene.Text.WriteLine("{0} hits you with {1} for {2} damage!", Color.Indigo, enemy.character.Name, enemy.character.Attack1, enemy.Level);
                    else
                        scene.Text.WriteLine("{0} hits you with {1} for {2} damage!", Color.Indigo, enemy.character.Name, enemy.character.Attack2, enemy.Level);

                    enemy.attackEntity(0, 0, 0, player);

                    if (player.IsDead)
                        scene.Text.WriteLine("Game Over...", Color.Red);
                }
            }
            return true;
        }

        /// <summary>
        /// Treats the player and each living enemy as axis-aligned boxes in the XY plane. A
        /// collision is a corner of one box strictly inside the other, so boxes that only touch at
        /// an edge don't collide. A colliding enemy is pushed away and HitCreature runs, so contact
        /// alone starts an exchange.
        /// </summary>
        public void PushCreatures(Vector3 playerPos, float halfWidth, float halfHeight) {
            float playerRight = playerPos.X + halfWidth;
            float playerTop = playerPos.Y + halfHeight;
            float playerLeft = playerPos.X - halfWidth;
            float playerBottom = playerPos.Y - halfHeight;

            Vector2[] corners = new Vector2[4];
            corners[0].X = playerLeft;
            corners[0].Y = playerBottom;                // bl
            corners[1].X = playerRight;
            corners[1].Y = playerBottom;                // br
            corners[2].X = playerLeft;
            corners[2].Y = playerTop;                   // tl
            corners[3].X = playerRight;
            corners[3].Y = playerTop;                   // tr

            foreach (Entity enemy in enemyArray) {
                if (!enemy.IsDead) {
                    Vector3 creaturePosition = enemy.billboard.Position;
                    Vector2[] coordinates = new Vector2[4];
                    float creatureRight = creaturePosition.X + enemy.halfWidth;
                    float creatureTop = creaturePosition.Y + enemy.halfHeight;
                    float creatureLeft = creaturePosition.X - enemy.halfWidth;
                    float creatureBottom = creaturePosition.Y - enemy.halfHeight;
                    coordinates[0].X = creatureLeft;
                    coordinates[0].Y = creatureBottom;                // bl
                    coordinates[1].X = creatureRight;
                    coordinates[1].Y = creatureBottom;                // br
                    coordinates[2].X = creatureLeft;
                    coordinates[2].Y = creatureTop;                   // tl
                    coordinates[3].X = creatureRight;
                    coordinates[3].Y = creatureTop;                   // tr

                    bool collide = false;
                    for (int i = 0; i < 4; i++) {
                        if ((playerLeft < coordinates[i].X) && (coordinates[i].X < playerRight) && (playerBottom < coordinates[i].Y) && (coordinates[i].Y < playerTop)) {
                            Vector3 direction = (creaturePosition - playerPos);
                            // Z is cleared so the push stays in the XY plane.
                            direction.Z = 0;
                            // The push isn't normalised and scales with the distance between
                            // centres. A creature at (1, 0) from a player at the origin gains (10,
                            // 0, 0).
                            enemy.movement += direction * 10;
                            HitCreature(enemy, direction);
                            collide = true;
                            break;
                        }
                    }
                    // Checked only when no creature corner lies inside the player; this case
                    // pushes five times harder.
                    if (!collide) {
                        for (int i = 0; i < 4; i++) {
                            if ((creatureLeft < corners[i].X) && (corners[i].X < creatureRight) && (creatureBottom < corners[i].Y) && (corners[i].Y < creatureTop)) {
                                Vector3 direction = (creaturePosition - playerPos);
                                direction.Z = 0;
                                enemy.movement += direction * 50;
                                HitCreature(enemy, direction);
                                collide = true;
                                break;
                            }
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Needs at least two hex characters in hashCode and at least one file; with an empty
        /// folder the modulo by zero throws.
        /// </summary>
        public bool GenerateTeammate(string hashCode)
        {
            DirectoryInfo di = new DirectoryInfo("../characters");
            FileInfo[] files = di.GetFiles("*.wtf");
            // The hash's first byte picks the character file, so the same file always gives the
            // same teammate. The teammate is made the way LoadLevel makes a creature.
            Character c = Character.Deserialize(files[Convert.ToByte(hashCode.Substring(0, 2), 16) % files.Length].FullName);
            if (c == null)
                return false;
            Orb[] orbs = { new Orb(1, 0, Elements.Fart, 0), new Orb(1, 0, Elements.Fart, 0) };
            int[] apples = { 100, 200 };
            // Unlike an enemy, the teammate gets no billboard, so it is neither drawn nor pushed.
            Entity teammate = new Entity(c.HP, c.HP, apples, orbs, c.Level, 0);
            teammate.character = c;
            teamParty.Add(teammate);
            scene.Text.WriteLine("{0} joins your team!", Color.SeaGreen, c.Name);
            return true;
        }

        public void Update(Vector3 playerPos, float timeDiff) {
            // Next(7) gives 0 to 6, so each step adds -3 to 3 to each axis.
            int range = 7;
            float offset = (range - 1) / 2f;
            if (enemyArray != null) {
                foreach (Entity enemy in enemyArray) {
                    if (!enemy.IsDead)
                    {
                        enemy.movement.X += (randomizer.Next(range) - offset);
                        enemy.movement.Y += (randomizer.Next(range) - offset);
                        // Movement under 0.1 in length leaves the enemy in place and keeps
                        // gathering jitter. Above that, the enemy steps by movement * timeDiff,
                        // then movement is scaled by 0.3 * timeDiff. With (10, 0) and timeDiff
                        // 0.02, the enemy moves 0.2 and movement drops to 0.06.
                        if (enemy.movement.Length() > .1f)
                        {
                            enemy.billboard.Position += enemy.movement * timeDiff;
                            enemy.movement *= .3f * timeDiff;
                        }
                    }
                }
            }
        }
    }
}
