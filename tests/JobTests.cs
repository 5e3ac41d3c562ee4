/*
 * Drives the game through the Game helpers: each test starts a new window in bin/, then sends it
 * menu clicks and mouse and key events by reflection. It runs the render timer's tick by hand and
 * checks private fields and the scene's text lines. Isolate places one creature and moves the rest
 * away, so that a click at the screen centre lands on that creature or on open ground. Answering
 * accepts the modal boxes that menu items open, filling in a file name where one is asked.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANREVO.Combat;
using Microsoft.DirectX;
using Xunit;
using Window = LANREVO.LANREVO;

namespace LANREVO.Tests
{
    /// <summary>
    /// One test a job, through the window as Program.Main makes it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Moves every creature but the one given far off, and that one to (x, y, 1).
        /// </summary>
        static Entity Isolate(Window game, int keep, float x, float y)
        {
            // All creatures are first sent to (1000, 1000, 1), the kept one included, and only
            // then is the kept one placed. An index out of range therefore throws only after the
            // others have moved.
            Entity[] enemies = Game.Enemies(game);
            foreach (Entity enemy in enemies)
                enemy.billboard.Position = new Vector3(1000, 1000, 1);
            enemies[keep].billboard.Position = new Vector3(x, y, 1);
            return enemies[keep];
        }

        [Fact]
        public void StartOpensTheWindowWithTheFirstLevelsCreatures()
        {
            Window game = Game.Start();
            Assert.Equal("Where To Find Magical Apple Tree Essences?", game.Text);
            Assert.Equal(new System.Drawing.Size(640, 480), game.ClientSize);
            Assert.Equal(new[] { "File", "Levels", "Magic", "Help" }, Game.Get<MenuStrip>(game, "menuStrip").Items.Cast<ToolStripItem>().Select(i => i.Text));

            Entity[] enemies = Game.Enemies(game);
            Assert.Equal(20, enemies.Length);
            Assert.Equal(10, enemies.Count(e => e.character.Name == "Lawlcat"));
            Assert.Equal(10, enemies.Count(e => e.character.Name == "Ceiling Cat"));
            Assert.All(enemies, e => Assert.Same(e, Game.Scene(game).GetBillboard(e.billboardIndex).LinkedObject));

            // Vector3 is a struct, so this array keeps copies of the positions from before the
            // ticks. The check passes if any one creature's X has changed, which shows movement
            // without fixing a path.
            Vector3[] before = enemies.Select(e => e.billboard.Position).ToArray();
            Game.Tick(game, 5);
            Assert.Contains(enemies, e => e.billboard.Position.X != before[Array.IndexOf(enemies, e)].X);
        }

        [Fact]
        public void LevelsMenuReplacesTheCreatures()
        {
            Window game = Game.Start();
            Entity[] lawlcats = Game.Enemies(game);
            // The old entities are kept so that their billboards can be looked up after the
            // switch.
            Game.Item(game, "natureToolStripMenuItem").PerformClick();

            Entity[] nature = Game.Enemies(game);
            Assert.Equal(10, nature.Length);
            Assert.All(nature, e => Assert.Equal("Angry Shrub", e.character.Name));
            // Each old creature's billboard index must now give null from the scene.
            Assert.All(lawlcats, e => Assert.Null(Game.Scene(game).GetBillboard(e.billboardIndex)));
        }

        [Fact]
        public void LeftClickOnOpenGroundWalksThePlayerThere()
        {
            Window game = Game.Start();
            // The kept creature goes to (1000, 1000) along with the rest, so no creature is near
            // the click.
            Isolate(game, 0, 1000, 1000);
            Vector3 cameraTarget = Game.Scene(game).SceneCamera.Target;

            // A click 100 pixels right of centre sets the goal. The test relies on that goal
            // having a larger X, since the camera target must move towards +X after walking.
            Game.LeftClick(game, 100, 0);
            // The goal is read straight after the click, before any tick, and the player must end
            // within 0.7 of it after 20 ticks.
            Vector3 goal = Game.Get<Vector3>(game, "projectedMousePos");
            Game.Tick(game, 20);

            Vector3 player = Game.Get<Vector3>(game, "playerPosition");
            Assert.True((goal - player).Length() < 0.7f);
            Assert.Equal(player.X, Game.Get<Scene.Billboard>(game, "pBillboardStand").Position.X);
            Assert.True(Game.Scene(game).SceneCamera.Target.X > cameraTarget.X);
        }

        [Fact]
        public void LeftClickOnTheLastCreatureWalksToItStrikesAndWins()
        {
            Window game = Game.Start();
            // The target stays at (0, 0, 1), which LeftClick's centre ray is taken to meet. Every
            // other creature takes 1000 damage, and a Life of 1 means one hit of 1 damage kills
            // the last one.
            Entity target = Isolate(game, 0, 0, 0);
            foreach (Entity enemy in Game.Enemies(game).Where(e => e != target))
                enemy.takeDamage(1000);
            target.Life = 1;

            Game.LeftClick(game);
            // The creature under the click is chosen by the click itself, with no tick run yet.
            Assert.Same(target.billboard, Game.Get<Scene.Billboard>(game, "enemyBillboard"));
            Game.Tick(game, 10);

            // The hit line must be the first text line and the win line the last.
            Assert.Equal("You hit " + target.character.Name + " for 1 damage!", Game.Lines(Game.Scene(game))[0]);
            Assert.Equal(0, target.Life);
            Assert.Null(Game.Scene(game).GetBillboard(target.billboardIndex));
            Assert.Equal("You win the battle!", Game.Lines(Game.Scene(game)).Last());
        }

        [Fact]
        public void OnlyALeftClickOnACreatureStrikesIt()
        {
            Window game = Game.Start();
            Isolate(game, 0, 0, 0);
            Func<int> hits = () => Game.Lines(Game.Scene(game)).Count(l => l.StartsWith("You hit"));

            // The first click lands on the creature, but after a single tick a click 150 pixels
            // left replaces it. Twenty more ticks must then bring no hit line.
            Game.LeftClick(game);
            Game.Tick(game, 1);
            Game.LeftClick(game, -150, 0);
            Game.Tick(game, 20);
            Assert.Equal(0, hits());

            // The player has walked, so the creature is set at the camera's current target to put
            // it under the centre ray again.
            Vector3 ahead = Game.Scene(game).SceneCamera.Target;
            Isolate(game, 0, ahead.X, ahead.Y);
            Game.LeftClick(game);
            Game.Tick(game, 20);
            int struck = hits();
            Assert.NotEqual(0, struck);
            // The hit count taken after the strike must not grow across a middle click and twenty
            // more ticks.
            Game.Mouse(game, "OnMouseDown", MouseButtons.Middle, 100, 100);
            Game.Mouse(game, "OnMouseUp", MouseButtons.Middle, 100, 100);
            Game.Tick(game, 20);
            Assert.Equal(struck, hits());
        }

        [Fact]
        public void RightClickHealsAndTheLifeBarFollows()
        {
            Window game = Game.Start();
            Game.Manager(game).Player.Life = 50;

            // Only the button-down is sent, followed by one tick, and the heal must already show.
            // From 50 life a heal of 5 gives 55, with a life bar width of 1.1.
            Game.Mouse(game, "OnMouseDown", MouseButtons.Right, 10, 10);
            Game.Tick(game, 1);

            Assert.Equal(55, Game.Manager(game).Player.Life);
            Assert.Equal("You heal for 5", Game.Lines(Game.Scene(game)).Last());
            Assert.Equal(1.1f, Game.Get<Scene.Billboard>(game, "pBillboardLifebar").Width, 3);
        }

        [Fact]
        public void CameraFollowsDragWheelAndKeys()
        {
            Window game = Game.Start();
            Scene.Camera camera = Game.Scene(game).SceneCamera;

            Vector3 position = camera.Position, target = camera.Target;
            // A right drag of 50 pixels must move the camera's position and leave its target as it
            // was. The middle drag that follows must do the reverse.
            Game.Mouse(game, "OnMouseDown", MouseButtons.Right, 100, 100);
            Game.Mouse(game, "OnMouseMove", MouseButtons.Right, 150, 100);
            Game.Mouse(game, "OnMouseUp", MouseButtons.Right, 150, 100);
            Assert.NotEqual(position.X, camera.Position.X);
            Assert.Equal(target.X, camera.Target.X);

            position = camera.Position;
            Game.Mouse(game, "OnMouseDown", MouseButtons.Middle, 100, 100);
            Game.Mouse(game, "OnMouseMove", MouseButtons.Middle, 150, 100);
            Game.Mouse(game, "OnMouseUp", MouseButtons.Middle, 150, 100);
            Assert.Equal(position.X, camera.Position.X);
            Assert.NotEqual(target.X, camera.Target.X);

            float radius = camera.Radius;
            // One wheel notch, a delta of 120, must shorten the radius by 2.4, compared to three
            // decimals.
            Game.Mouse(game, "OnMouseWheel", MouseButtons.None, 100, 100, 120);
            Assert.Equal(radius - 2.4f, camera.Radius, 3);

            position = camera.Position;
            // W is held for one tick and released before a second tick. Over both ticks the camera
            // must move exactly 1.
            Game.Call(game, "OnKeyDown", new KeyEventArgs(Keys.W));
            Game.Tick(game, 1);
            Game.Call(game, "OnKeyUp", new KeyEventArgs(Keys.W));
            Game.Tick(game, 1);
            Assert.Equal(1f, (camera.Position - position).Length(), 3);

            // Key sends down and up with no tick in between, so these three effects must happen in
            // the key handlers themselves.
            Game.Key(game, Keys.F5);
            Assert.True(game.Fullscreen);
            Game.Key(game, Keys.F1);
            Assert.Empty(Game.Lines(Game.Scene(game)));
            Game.Key(game, Keys.Escape);
            Assert.True(game.IsDisposed);
        }

        [Fact]
        public void FullScreenAndBackKeepsAResizedWindowsSize()
        {
            Window game = Game.Start();
            int changes = 0;
            game.SizeChanged += (s, e) => changes++;
            ((Form)game).ClientSize = new System.Drawing.Size(800, 600);
            Assert.NotEqual(0, changes);
            Assert.Equal(new System.Drawing.Size(800, 600), game.ClientSize);

            Game.Key(game, Keys.F5);
            Game.Key(game, Keys.F5);
            // The size was set through Form, so after two F5 presses both the window's ClientSize
            // and Form's must read 800 by 600 again.
            Assert.Equal(new System.Drawing.Size(800, 600), game.ClientSize);
            Assert.Equal(new System.Drawing.Size(800, 600), ((Form)game).ClientSize);
        }

        [Fact]
        public void CreatePotionMakesATeammateFromTheFilesHash()
        {
            Window game = Game.Start();
            // GetTempFileName creates empty files. Their different contents must yield two
            // teammates with different names.
            string apple = Path.GetTempFileName(), tree = Path.GetTempFileName();
            File.WriteAllText(apple, "apple");
            File.WriteAllText(tree, "tree");

            // The first creation must open a box captioned Hash!, which Answering accepts.
            Assert.Contains("Hash!", Game.Answering(apple, () => Game.Item(game, "createPotionFromFileToolStripMenuItem").PerformClick()));
            Game.Answering(tree, () => Game.Item(game, "createPotionFromFileToolStripMenuItem").PerformClick());

            Assert.Equal(2, Game.Manager(game).Team.Count);
            string first = Game.Manager(game).Team[0].character.Name, second = Game.Manager(game).Team[1].character.Name;
            Assert.NotEqual(first, second);
            Assert.Equal(second + " joins your team!", Game.Lines(Game.Scene(game)).Last());
        }

        [Fact]
        public void LoadGameSetsTheSceneUpAgainAndPlaySongPlays()
        {
            Window game = Game.Start();
            Assert.Equal(new[] { "Load Game", "Play Song", "Exit" }, Game.Item(game, "fileToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            // Switching to the nature level first means a reload must bring back the first level's
            // creatures.
            Game.Item(game, "natureToolStripMenuItem").PerformClick();
            string save = Path.GetTempFileName();
            Scene.Billboard stand = Game.Get<Scene.Billboard>(game, "pBillboardStand"), lifeBar = Game.Get<Scene.Billboard>(game, "pBillboardLifebar");

            // The save file is an empty temporary file. Afterwards the player's stand and life bar
            // billboards must be gone from the scene by their IDs.
            Game.Answering(save, () => Game.Item(game, "loadGameToolStripMenuItem").PerformClick());
            Assert.All(Game.Enemies(game), e => Assert.Contains(e.character.Name, new[] { "Lawlcat", "Ceiling Cat" }));
            Assert.Null(Game.Scene(game).GetBillboard(stand.ID));
            Assert.Null(Game.Scene(game).GetBillboard(lifeBar.ID));

            // Only that this click does not throw is checked.
            Game.Item(game, "playSongToolStripMenuItem").PerformClick();
        }

        [Fact]
        public void HelpAboutShowsTheCreditsAndExitCloses()
        {
            Window game = Game.Start();
            // An empty name is given, and Credits must be the only modal box that opens.
            Assert.Equal(new[] { "Credits" }, Game.Answering("", () => Game.Item(game, "aboutToolStripMenuItem").PerformClick()));

            Game.Item(game, "exitToolStripMenuItem").PerformClick();
            Assert.True(game.IsDisposed);
        }
    }
}
