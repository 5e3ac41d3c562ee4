/*
 * Exercises the game's rules and support code with xUnit facts: combat rounds, entity damage and
 * levels, orb limits and effects, character XML round trips, the MD5 helpers, camera moves,
 * billboard raycasts, level loading and music playback. The Make helpers build a two-orb entity
 * whose life starts at hp, and a scene bound to a real Direct3D device, so the scene and game
 * tests need a graphics adapter. Tests that load textures, levels or music use relative paths,
 * which resolve against the process-wide current directory, so they call Game.InBin first.
 */
using System;
using System.IO;
using System.Linq;
using LANREVO.Combat;
using LANREVO.Data;
using LANREVO.Scene;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace LANREVO.Tests
{
    static class Make
    {
        /// <summary>
        /// The result's life starts at hp, and the entity tests show healing capped at that value
        /// (70 healed by 50 gives 100). The orb at index 0 deals damage and the one at index 1
        /// heals, as the combat tests use them.
        /// </summary>
        public static Entity Entity(int hp, int level)
        {
            Orb[] orbs = { new Orb(1, 0, Elements.Fart, 0), new Orb(1, 0, Elements.Fart, 1) };
            return new Entity(hp, hp, new[] { 100, 200 }, orbs, level, 0);
        }

        public static SceneManager Scene()
        {
            // Creates the device on adapter 0 with a null window handle and software vertex
            // processing, so it fails on a machine with no Direct3D adapter.
            return new SceneManager(new Device(0, DeviceType.Hardware, null, CreateFlags.SoftwareVertexProcessing));
        }
    }

    public class CombatManagerTests
    {
        [Fact]
        public void ARoundTradesBlows()
        {
            // Each side strikes for its own level: the level 1 player takes 1 from the enemy, and
            // the level 3 enemy takes 3 from the player.
            Entity player = Make.Entity(100, 1), enemy = Make.Entity(100, 3);
            CombatManager combat = new CombatManager();
            combat.Initialize(player, new[] { enemy });

            Assert.False(combat.runCombat(0));
            Assert.Equal(99, enemy.Life);
            Assert.Equal(97, player.Life);
            Assert.False(combat.EndOfBattle);

            // Round 1 uses the healing orb, then the enemy hits for 3, so starting from 50 the
            // test accepts a heal of 1 to 6, giving a life from 48 to 53.
            player.Life = 50;
            combat.runCombat(1);
            Assert.InRange(player.Life, 50 + 1 - 3, 50 + 6 - 3);
        }

        [Fact]
        public void VictoryWhenEveryEnemyIsDeadAndTheDeadLeaveTheActiveList()
        {
            // With 1 hp each, the level 1 player kills one enemy per round, so victory needs
            // exactly two rounds.
            Entity first = Make.Entity(1, 1), second = Make.Entity(1, 1);
            CombatManager combat = new CombatManager();
            combat.Initialize(Make.Entity(100, 1), new[] { first, second });

            // The dead first enemy is removed from the active list and the survivor moves to index
            // 0.
            Assert.False(combat.runCombat(0));
            Assert.Equal(1, combat.NumEnemies);
            Assert.Same(second, combat.Enemies[0]);

            // runCombat returns true here only because every enemy is now dead.
            Assert.True(combat.runCombat(0));
            Assert.True(combat.Victory);
            Assert.Equal(0, combat.NumEnemies);
        }

        [Fact]
        public void FailureWhenThePlayerDies()
        {
            CombatManager combat = new CombatManager();
            combat.Initialize(Make.Entity(1, 1), new[] { Make.Entity(100, 1) });

            // The level 1 enemy's hit of 1 kills the 1 hp player, yet runCombat still returns
            // false, so its result is not the same as EndOfBattle.
            Assert.False(combat.runCombat(0));
            Assert.True(combat.Failure);
            Assert.True(combat.EndOfBattle);
        }
    }

    public class EntityTests
    {
        [Fact]
        public void DamageHealingDeathAndRevival()
        {
            Entity entity = Make.Entity(100, 1);
            entity.takeDamage(30);
            Assert.Equal(70, entity.Life);
            // A negative amount heals, and the heal stops at the maximum of 100 rather than
            // reaching 120.
            entity.takeDamage(-50);
            Assert.Equal(100, entity.Life);
            entity.takeDamage(100);
            Assert.True(entity.IsDead);
            // Healing a dead entity revives it with exactly the healed amount.
            entity.takeDamage(-10);
            Assert.False(entity.IsDead);
            Assert.Equal(10, entity.Life);
        }

        [Fact]
        public void AStrikeHitsForTheLevelAndXpRaisesIt()
        {
            Entity striker = Make.Entity(100, 3), target = Make.Entity(100, 1);
            striker.attackEntity(0, 0, 0, target);
            Assert.Equal(97, target.Life);

            // From level 3, 7 xp is enough for one level; from level 4 the test needs 16 more xp
            // to reach level 5.
            striker.gainXp(7);
            Assert.Equal(4, striker.Level);
            striker.gainXp(16);
            Assert.Equal(5, striker.Level);
        }
    }

    public class OrbTests
    {
        [Fact]
        public void LevelAndXpOutOfBoundsThrow()
        {
            // Assert.Throws matches the exact type, so these constructors must throw a plain
            // Exception. The cases reject levels 0 and 11, xp 5 at level 2, and negative xp.
            Assert.Throws<Exception>(() => new Orb(0, 0, Elements.Fart, 0));
            Assert.Throws<Exception>(() => new Orb(11, 0, Elements.Fart, 0));
            Assert.Throws<Exception>(() => new Orb(2, 5, Elements.Fart, 0));
            Assert.Throws<Exception>(() => new Orb(2, -1, Elements.Fart, 0));
        }

        [Fact]
        public void AnOrbGainsNoLevelPastTheMaximum()
        {
            // A level 10 orb given 100 xp must stay at level 10, so its damage matches 5 × (10 +
            // 1) = 55 against a level 1 parent, leaving 45.
            Orb orb = new Orb(10, 0, Elements.Fart, 0);
            orb.gainXp(100);
            Entity target = Make.Entity(100, 1);
            orb.attackEntity(0, target, 0, Make.Entity(100, 1));
            Assert.Equal(100 - 5 * (10 + 1), target.Life);
        }

        [Fact]
        public void DamageAndHealGrowWithOrbAndParentLevels()
        {
            // The expected values match 5 × (orb level + parent level): the level 3 orb with a
            // level 2 parent deals 25, leaving 75.
            Entity parent = Make.Entity(100, 2), target = Make.Entity(100, 1);
            new Orb(3, 0, Elements.Cheese, 0).attackEntity(0, target, 0, parent);
            Assert.Equal(75, target.Life);

            // The healing orb with the level 2 parent brings 75 back to the 100 cap. With a level
            // 1 parent it heals 10 to 30, a heal of 20.
            new Orb(1, 0, Elements.Emo, 1).attackEntity(0, target, 0, parent);
            Assert.Equal(100, target.Life);
            target.Life = 10;
            new Orb(1, 0, Elements.Emo, 1).attackEntity(0, target, 0, Make.Entity(100, 1));
            Assert.Equal(30, target.Life);
        }
    }

    public class CharacterTests
    {
        [Fact]
        public void SerializeThenDeserializeKeepsTheFields()
        {
            string file = Path.GetTempFileName();
            // Every field is set to a non-default value so that the round trip can't pass by
            // falling back on defaults.
            Character saved = new Character { Name = "Apple Knight", Level = 4, HP = 44, Speed = 7, Accuracy = 50, AIType = CharacterAI.Defensive, ImageFileName = "knight.png", Attack1 = "Slash", Attack2 = "Parry" };
            Assert.True(Character.Serialize(saved, file));

            Character loaded = Character.Deserialize(file);
            Assert.Equal(new object[] { "Apple Knight", 4, 44, 7, 50, CharacterAI.Defensive, "knight.png", "Slash", "Parry" },
                new object[] { loaded.Name, loaded.Level, loaded.HP, loaded.Speed, loaded.Accuracy, loaded.AIType, loaded.ImageFileName, loaded.Attack1, loaded.Attack2 });
        }

        [Fact]
        public void AMissingOrMalformedFileGivesNull()
        {
            string file = Path.GetTempFileName();
            // The file holds an unterminated XML attribute, and the second call uses a path that
            // doesn't exist. Both must give null rather than throw.
            File.WriteAllText(file, "<Character Name=");
            Assert.Null(Character.Deserialize(file));
            Assert.Null(Character.Deserialize(file + ".missing"));
        }

        [Fact]
        public void AbsentFieldsKeepTheirDefaults()
        {
            string file = Path.GetTempFileName();
            // Only Name and HP are present, so the other fields keep their defaults: Level 1,
            // Speed 5, Accuracy 95, and the attacks Punch and Kick.
            File.WriteAllText(file, "<Character Name=\"Spork\" HP=\"3\" />");
            Character loaded = Character.Deserialize(file);
            Assert.Equal(3, loaded.HP);
            Assert.Equal(new object[] { 1, 5, 95, "Punch", "Kick" }, new object[] { loaded.Level, loaded.Speed, loaded.Accuracy, loaded.Attack1, loaded.Attack2 });
        }
    }

    public class HashTests
    {
        [Fact]
        public void HashFileGivesTheDashedDigest()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            // hashFile gives the MD5 of the file's bytes as uppercase hex pairs joined by dashes.
            Assert.Equal("90-01-50-98-3C-D2-4F-B0-D6-96-3F-7D-28-E1-7F-72", Hash.hashFile(file));
        }

        [Fact]
        public void Md5HashVerifiesItsInputOnly()
        {
            // getMd5Hash gives the same digest as lowercase hex with no dashes. verifyMd5Hash
            // accepts the uppercase form, so its comparison ignores case.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hash.getMd5Hash("abc"));
            Assert.True(Hash.verifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(Hash.verifyMd5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
        }
    }

    public class CameraTests
    {
        static void Near(Vector3 expected, Vector3 actual)
        {
            // Vectors count as equal when the length of their difference is under 1e-4. The
            // failure message shows the actual components.
            Assert.True((expected - actual).Length() < 1e-4f, actual.X + "," + actual.Y + "," + actual.Z);
        }

        [Fact]
        public void RadiusMovesThePositionAndKeepsTheTarget()
        {
            Camera camera = new Camera();
            // A default camera targets (0, 0, 1). Setting the radius to 20 moves the position back
            // along the view line to (0, 0, -19) and leaves the target in place.
            camera.Radius = 20;
            Near(new Vector3(0, 0, 1), camera.Target);
            Near(new Vector3(0, 0, -19), camera.Position);
        }

        [Fact]
        public void PushPullAndStrafeMoveBoth()
        {
            Camera camera = new Camera();
            // Push and Pull move position and target together along the view direction. Strafing
            // moves both along +X for right and back again for left.
            camera.Push(1);
            Near(new Vector3(0, 0, 1), camera.Position);
            Near(new Vector3(0, 0, 2), camera.Target);
            camera.Pull(1);
            camera.StrafeRight(1);
            Near(new Vector3(1, 0, 0), camera.Position);
            Near(new Vector3(1, 0, 1), camera.Target);
            camera.StrafeLeft(1);
            Near(new Vector3(0, 0, 0), camera.Position);
        }

        [Fact]
        public void UpdateChasesTheTarget()
        {
            Camera camera = new Camera();
            camera.ChaseTarget = new Vector3(10, 0, 1);
            // With an update factor of 0.5 the target covers half the way from (0, 0, 1) to (10,
            // 0, 1), reaching (5, 0, 1). The position shifts by the same offset to (5, 0, 0).
            camera.Update(0.5f);
            Near(new Vector3(5, 0, 1), camera.Target);
            Near(new Vector3(5, 0, 0), camera.Position);
        }

        [Fact]
        public void TurningKeepsTheRadius()
        {
            Camera camera = new Camera();
            camera.Radius = 20;
            // A focused turn of a quarter circle orbits the position around the fixed target, from
            // (0, 0, -19) to (-20, 0, 1). The plain horizontal turn then rotates in place, so the
            // position stays put and the radius stays 20.
            camera.TurnFocusedHorizontal((float)Math.PI / 2);
            Near(new Vector3(0, 0, 1), camera.Target);
            Near(new Vector3(-20, 0, 1), camera.Position);
            camera.TurnHorizontal((float)Math.PI / 2);
            Near(new Vector3(-20, 0, 1), camera.Position);
            Assert.Equal(20, camera.Radius, 3);
        }

        [Fact]
        public void SettingTheTargetOfACameraBuiltFromThreeVectorsKeepsItsAxes()
        {
            // This camera is built from position, target and up. Retargeting along the same view
            // line must keep the right axis at +X and the up axis at +Y.
            Camera camera = new Camera(new Vector3(0, 0, -10), new Vector3(0, 0, 0), new Vector3(0, 1, 0));
            camera.Target = new Vector3(0, 0, 5);
            Near(new Vector3(1, 0, 0), camera.Right);
            Near(new Vector3(0, 1, 0), camera.Up);
        }
    }

    public class SceneManagerTests
    {
        [Fact]
        public void RaycastHitsOnlyAVisibleBillboardAhead()
        {
            SceneManager scene = Make.Scene();
            Vector3 ahead = new Vector3(0, 0, 1);
            // The test moves the billboard sideways to x = 3, behind to z = -5, and finally hides
            // it, and each case must miss. Raycast returns the billboard object itself, so
            // Assert.Same is used.
            int id = scene.AddBillboard(new Vector3(0, 0, 5), 1, 0);
            Assert.Same(scene.GetBillboard(id), scene.Raycast(ahead));

            scene.GetBillboard(id).Position = new Vector3(3, 0, 5);
            Assert.Null(scene.Raycast(ahead));
            scene.GetBillboard(id).Position = new Vector3(0, 0, -5);
            Assert.Null(scene.Raycast(ahead));
            scene.GetBillboard(id).Position = new Vector3(0, 0, 5);
            scene.GetBillboard(id).Hidden = true;
            Assert.Null(scene.Raycast(ahead));
        }

        [Fact]
        public void RaycastTakesTheClosestBillboard()
        {
            SceneManager scene = Make.Scene();
            scene.AddBillboard(new Vector3(0, 0, 9), 1, 0);
            // The nearer billboard at z = 4 is 0.3 off the axis but still inside its size of 1, so
            // it wins over the one straight ahead at z = 9.
            int near = scene.AddBillboard(new Vector3(0.3f, 0, 4), 1, 0);
            Assert.Same(scene.GetBillboard(near), scene.Raycast(new Vector3(0, 0, 1)));
        }

        [Fact]
        public void TexturesTakeTheirImagesSizes()
        {
            Game.InBin();
            SceneManager scene = Make.Scene();
            // Both slash styles are used in the paths. A missing image gives -1 instead of an id.
            int lifeBar = scene.AddTexture("..\\textures\\lifeBar.dds"), player = scene.AddTexture("../textures/gg1.png");
            Assert.Equal(new[] { 200, 20, 140, 200 }, new[] { scene.GetWidth(lifeBar), scene.GetHeight(lifeBar), scene.GetWidth(player), scene.GetHeight(player) });
            Assert.Equal(-1, scene.AddTexture("../textures/missing.png"));
        }
    }

    public class GameManagerTests
    {
        static GameManager Level(SceneManager scene)
        {
            Game.InBin();
            GameManager manager = new GameManager(scene);
            manager.LoadLevel("lawlcats");
            return manager;
        }

        [Fact]
        public void PushCreaturesPushesAndHitsAnOverlappingCreatureOnly()
        {
            GameManager manager = Level(Make.Scene());
            Entity[] enemies = Game.Enemies(manager);
            // Every enemy is parked far off at x = 100 except the first, which is set 0.8 to the
            // side of the push point, so only that one can overlap it.
            foreach (Entity enemy in enemies)
                enemy.billboard.Position = new Vector3(100, 0, 1);
            enemies[0].billboard.Position = new Vector3(0.8f, 0, 1);

            manager.PushCreatures(new Vector3(0, 0, 1), 1, 1);

            Assert.True(enemies[0].movement.X > 0);
            // Creature life starts at the character's HP, so a hit with the given arguments costs
            // exactly 1. Creatures outside the push keep full life and no X movement.
            Assert.Equal(enemies[0].character.HP - 1, enemies[0].Life);
            Assert.All(enemies.Skip(1), e => Assert.Equal(e.character.HP, e.Life));
            Assert.All(enemies.Skip(1), e => Assert.Equal(0, e.movement.X));
        }

        [Fact]
        public void AnUnreadableCreatureFileIsSkipped()
        {
            // This builds a fresh tree with one level folder holding a malformed creature file and
            // a valid one, then runs from its bin folder. The manager must find exactly that level
            // and keep only the readable creature.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            Directory.CreateDirectory(Path.Combine(root, "levels", "broken"));
            File.WriteAllText(Path.Combine(root, "levels", "broken", "bad.wtf"), "<Character Name=");
            File.WriteAllText(Path.Combine(root, "levels", "broken", "good.wtf"), "<Character Name=\"Spork\" />");
            Directory.SetCurrentDirectory(Path.Combine(root, "bin"));

            GameManager manager = new GameManager(Make.Scene());
            Assert.Equal(new[] { "Spork" }, manager.Levels.Single().Creatures.Select(c => c.Name));
            // The current directory is process-wide, so it is handed back to Game.InBin for the
            // other tests that use relative paths.
            Game.InBin();
        }

        [Fact]
        public void AStruckCreatureStrikesBackUntilGameOver()
        {
            SceneManager scene = Make.Scene();
            GameManager manager = Level(scene);
            Entity enemy = Game.Enemies(manager)[0];
            int level = enemy.Level;
            // Setting the player's life to the enemy's level makes one counterstrike fatal.
            manager.Player.Life = level;

            manager.HitCreature(enemy, new Vector3());

            Assert.True(manager.Player.IsDead);
            // The second scene line is the counterstrike, naming either of the creature's two
            // attacks and the level as damage. The last line must announce the end of the game.
            string strike = Game.Lines(scene)[1];
            Assert.True(strike == enemy.character.Name + " hits you with " + enemy.character.Attack1 + " for " + level + " damage!"
                || strike == enemy.character.Name + " hits you with " + enemy.character.Attack2 + " for " + level + " damage!", strike);
            Assert.Equal("Game Over...", Game.Lines(scene).Last());
        }
    }

    public class MusicTests
    {
        [Fact]
        public void PauseTogglesAndModOrderIsMinusOneUnlessPlaying()
        {
            Game.InBin();
            Music music = new Music("..\\music\\FiveAM.mp3", true);
            // ModOrder reads -1 before play and again while paused. Pause returns true when it
            // pauses and false when a second call resumes.
            Assert.Equal(-1, music.ModOrder);
            music.Play(1.0f);
            Assert.True(music.Pause());
            Assert.Equal(-1, music.ModOrder);
            Assert.False(music.Pause());
            Assert.False(music.Paused);
        }

        [Fact]
        public void JumpIsFalseOnAnMp3()
        {
            Game.InBin();
            Music music = new Music("../music/battle2.mp3", false);
            music.Play(0.5f);
            Assert.False(music.Jump(1));
        }

        [Fact]
        public void AMissingFileCannotBeLoaded()
        {
            // The exact Exception type and its message are checked for a file that doesn't exist.
            Exception e = Assert.Throws<Exception>(() => new Music("..\\music\\missing.mp3", true));
            Assert.Equal("Error loading music", e.Message);
        }
    }
}
