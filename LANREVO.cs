/*
 * Runs a Direct3D game window that turns mouse, keyboard, menu and timer events into camera moves,
 * player walks, attacks, healing and level loads. The constructor builds the controls, a scene
 * manager on the window's device and a GameManager over that scene, loads textures, then places
 * the player's two billboards and a life bar and loads the first level. A mouse press sets a walk
 * direction, a remaining distance and optionally an enemy billboard. Every 30 ms timer tick then
 * advances the scene and the game manager, steps the player toward the target, strikes the enemy
 * on arrival, resizes the life bar and draws the frame. The handlers share state only through
 * fields: key events set flags that the tick polls, and OnMouseDown sets walk fields that the tick
 * uses up. One menu item hashes a chosen file and passes the hash to the game manager to generate
 * a teammate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using LANREVO.Combat;
using LANREVO.Scene;
using LANREVO.Utility;
using System.IO;

namespace LANREVO
{
    /// <summary>
    /// Outside SceneSetup, only the timer tick moves the player; the input handlers only set
    /// targets, flags and selections for it.
    /// </summary>
    public class LANREVO : Direct3DWindow
    {
        #region Private Variables Not Modified In Visual Studio

        private bool logoScreen = true;
        private int[] buttons = new int[8];
        private int[] buttonsBillboard = new int[8];
        private Scene.SceneManager scene;

        /// <summary>
        /// Set while a right or middle button is held, so OnMouseMove turns the camera instead of
        /// raycasting; any button release clears it.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Last mouse position seen at a press or during a drag; OnMouseMove subtracts it to get
        /// the drag delta in pixels.
        /// </summary>
        private int prevMouseX, prevMouseY;

        private Dictionary<string, int> billboardReference;

        /// <summary>
        /// Set in OnKeyDown, cleared in OnKeyUp and polled every tick, so a held key keeps moving
        /// the camera without depending on key repeat.
        /// </summary>
        private bool keyForward, keyBackward, keyStrafeLeft, keyStrafeRight;

        /// <summary>
        /// Point where the latest mouse ray meets the plane Z == 1; a left press on empty space
        /// walks the player here.
        /// </summary>
        private Vector3 projectedMousePos = new Vector3();
        /// <summary>
        /// Billboard under the cursor at the last left press, or null if the ray hit none.
        /// </summary>
        private Scene.Billboard selectedBillboard;
        private Scene.Billboard enemyBillboard; //target to hit when we reach our location

        private int titleScreen;
        private int titleBillboard;

        //Player textures, billboards and movement
        private int playerStandTexture;
        private int playerStandBillboard;
        private int playerAttackTexture;
        private int playerAttackBillboard;
        private Vector3 playerPosition;
        /// <summary>
        /// Unit direction of the current walk, set by OnMouseDown and applied by the tick in steps
        /// of 0.7 units.
        /// </summary>
        private Vector3 playerMoveVec;
        /// <summary>
        /// Half the attack billboard's width and height, passed with the position to PushCreatures
        /// on every walk step.
        /// </summary>
        private float playerHalfWidth;
        private float playerHalfHeight;
        /// <summary>
        /// Distance still to walk; the tick keeps stepping while it is above 0.1 and treats a drop
        /// to 0.1 or below as arrival.
        /// </summary>
        private float moveLength;

        /// <summary>
        /// Both sprites share one position; the attack sprite is shown only while a walk is in
        /// progress, and the stand sprite the rest of the time.
        /// </summary>
        private Scene.Billboard pBillboardStand;
        private Scene.Billboard pBillboardAttack;

        //lifeBar stuff
        private int lifeBarTexture;
        private int lifeBarBillboard;
        private Scene.Billboard pBillboardLifebar;
        /// <summary>
        /// Starting spot of the life bar, 1.5 units above the player's start; after that the bar
        /// moves by the same steps as the player.
        /// </summary>
        private Vector3 lifeBarPosition;
        private List<int> charTextures;
        /// <summary>
        /// Game state is reached through this object: level loading, healing, creature hits and
        /// pushes, teammate generation, and the player's Life and MaxLife.
        /// </summary>
        private GameManager gameMgr;

        private List<Music> soundEffects; //list of sound effects

        #endregion Private Variables Not Modified In Visual Studio

        private IContainer components;
        private Timer timerRender;
        private MenuStrip menuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem loadGameToolStripMenuItem;
        private ToolStripMenuItem playSongToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem magicToolStripMenuItem;
        private ToolStripMenuItem createPotionFromFileToolStripMenuItem;
        private ToolStripMenuItem levelsToolStripMenuItem;
        private ToolStripMenuItem lawlcatsToolStripMenuItem;
        private ToolStripMenuItem natureToolStripMenuItem;
        private ToolStripMenuItem sporksToolStripMenuItem;
        private ToolStripMenuItem pixelyToolStripMenuItem;
        private ToolStripMenuItem bitsToolStripMenuItem;
        private ToolStripMenuItem sketchToolStripMenuItem;
        private ToolStripMenuItem gogToolStripMenuItem;
        private ToolStripMenuItem porokuToolStripMenuItem;
        private ToolStripMenuItem brightcoloursToolStripMenuItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The render timer was created with components, so disposing components also stops and
            // frees the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerRender = new System.Windows.Forms.Timer(this.components);
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadGameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playSongToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.levelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lawlcatsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.natureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sporksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pixelyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bitsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sketchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.porokuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.brightcoloursToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.magicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createPotionFromFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerRender
            // 
            this.timerRender.Enabled = true;
            this.timerRender.Interval = 30;
            this.timerRender.Tick += new System.EventHandler(this.timerRender_Tick);
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.levelsToolStripMenuItem,
            this.magicToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(640, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadGameToolStripMenuItem,
            this.playSongToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // loadGameToolStripMenuItem
            // 
            this.loadGameToolStripMenuItem.Name = "loadGameToolStripMenuItem";
            this.loadGameToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.loadGameToolStripMenuItem.Text = "Load Game";
            this.loadGameToolStripMenuItem.Click += new System.EventHandler(this.loadGameToolStripMenuItem_Click);
            // 
            // playSongToolStripMenuItem
            // 
            this.playSongToolStripMenuItem.Name = "playSongToolStripMenuItem";
            this.playSongToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.playSongToolStripMenuItem.Text = "Play Song";
            this.playSongToolStripMenuItem.Click += new System.EventHandler(this.playSongToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt;
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // levelsToolStripMenuItem
            // 
            this.levelsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lawlcatsToolStripMenuItem,
            this.natureToolStripMenuItem,
            this.sporksToolStripMenuItem,
            this.pixelyToolStripMenuItem,
            this.bitsToolStripMenuItem,
            this.sketchToolStripMenuItem,
            this.gogToolStripMenuItem,
            this.porokuToolStripMenuItem,
            this.brightcoloursToolStripMenuItem});
            this.levelsToolStripMenuItem.Name = "levelsToolStripMenuItem";
            this.levelsToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.levelsToolStripMenuItem.Text = "Levels";
            // 
            // lawlcatsToolStripMenuItem
            // 
            this.lawlcatsToolStripMenuItem.Name = "lawlcatsToolStripMenuItem";
            this.lawlcatsToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.lawlcatsToolStripMenuItem.Text = "lawlcats";
            this.lawlcatsToolStripMenuItem.Click += new System.EventHandler(this.lawlcatsToolStripMenuItem_Click);
            // 
            // natureToolStripMenuItem
            // 
            this.natureToolStripMenuItem.Name = "natureToolStripMenuItem";
            this.natureToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.natureToolStripMenuItem.Text = "nature";
            this.natureToolStripMenuItem.Click += new System.EventHandler(this.natureToolStripMenuItem_Click);
            // 
            // sporksToolStripMenuItem
            // 
            this.sporksToolStripMenuItem.Name = "sporksToolStripMenuItem";
            this.sporksToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.sporksToolStripMenuItem.Text = "sporks";
            this.sporksToolStripMenuItem.Click += new System.EventHandler(this.sporksToolStripMenuItem_Click);
            // 
            // pixelyToolStripMenuItem
            // 
            this.pixelyToolStripMenuItem.Name = "pixelyToolStripMenuItem";
            this.pixelyToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.pixelyToolStripMenuItem.Text = "pixely";
            this.pixelyToolStripMenuItem.Click += new System.EventHandler(this.pixelyToolStripMenuItem_Click);
            // 
            // bitsToolStripMenuItem
            // 
            this.bitsToolStripMenuItem.Name = "bitsToolStripMenuItem";
            this.bitsToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.bitsToolStripMenuItem.Text = "8bits";
            this.bitsToolStripMenuItem.Click += new System.EventHandler(this.bitsToolStripMenuItem_Click);
            // 
            // sketchToolStripMenuItem
            // 
            this.sketchToolStripMenuItem.Name = "sketchToolStripMenuItem";
            this.sketchToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.sketchToolStripMenuItem.Text = "sketch";
            this.sketchToolStripMenuItem.Click += new System.EventHandler(this.sketchToolStripMenuItem_Click);
            // 
            // gogToolStripMenuItem
            // 
            this.gogToolStripMenuItem.Name = "gogToolStripMenuItem";
            this.gogToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.gogToolStripMenuItem.Text = "gog";
            this.gogToolStripMenuItem.Click += new System.EventHandler(this.gogToolStripMenuItem_Click);
            // 
            // porokuToolStripMenuItem
            // 
            this.porokuToolStripMenuItem.Name = "porokuToolStripMenuItem";
            this.porokuToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.porokuToolStripMenuItem.Text = "poroku";
            this.porokuToolStripMenuItem.Click += new System.EventHandler(this.porokuToolStripMenuItem_Click);
            // 
            // brightcoloursToolStripMenuItem
            // 
            this.brightcoloursToolStripMenuItem.Name = "brightcoloursToolStripMenuItem";
            this.brightcoloursToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.brightcoloursToolStripMenuItem.Text = "brightcolours";
            this.brightcoloursToolStripMenuItem.Click += new System.EventHandler(this.brightcoloursToolStripMenuItem_Click);
            // 
            // magicToolStripMenuItem
            // 
            this.magicToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createPotionFromFileToolStripMenuItem});
            this.magicToolStripMenuItem.Name = "magicToolStripMenuItem";
            this.magicToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.magicToolStripMenuItem.Text = "Magic";
            // 
            // createPotionFromFileToolStripMenuItem
            // 
            this.createPotionFromFileToolStripMenuItem.Name = "createPotionFromFileToolStripMenuItem";
            this.createPotionFromFileToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.createPotionFromFileToolStripMenuItem.Text = "Create Potion";
            this.createPotionFromFileToolStripMenuItem.Click += new System.EventHandler(this.createPotionFromFileToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // LANREVO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.menuStrip);
            this.Location = new System.Drawing.Point(0, 0);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "LANREVO";
            this.Text = "Form1";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// Our constructor. Initializes the scene we will use, loads all textures, then calls SceneSetup
        /// </summary>
        public LANREVO()
        {
            // set up controls
            InitializeComponent();

            // The constructor steps depend on their order: the scene is built on D3DDevice after
            // SetupWindow, GameManager needs the scene, and SceneSetup reads texture sizes, so
            // LoadTextures must run before it.
            charTextures = new List<int>();
            soundEffects = new List<Music>();

            // Change window properties
            this.SetupWindow(false, true, "Where To Find Magical Apple Tree Essences?", 640, 480);

            // Initialize the scene manager
            scene = new Scene.SceneManager(D3DDevice);

            //Initialize state manager
            gameMgr = new GameManager(scene);

            // Load all textures
            LoadTextures();

            // Do the rest of the scene setup
            SceneSetup();
        }

        /// <summary>
        /// Function to set up our scene
        /// </summary>
        private void SceneSetup()
        {
            // Runs at construction and again from Load Game, so each call rebuilds the player and
            // life bar billboards, reloads the first level and starts the music.
            scene.BackgroundColor = System.Drawing.Color.Wheat;

            // Reset everything (for loading)
            billboardReference = new System.Collections.Generic.Dictionary<string, int>();
            // A load first removes the player's billboards and life bar from the last setup.
            scene.RemoveBillboard(playerStandBillboard);
            scene.RemoveBillboard(playerAttackBillboard);
            scene.RemoveBillboard(lifeBarBillboard);

            //Declare our player's position
            playerPosition = new Vector3(-3.0f, -3.0f, 1.0f);
            playerMoveVec = new Vector3(0.0f, 0.0f, 0.0f);

            //Add the player to the scene
            playerStandBillboard =
                scene.AddBillboard(playerPosition, scene.GetWidth(playerStandTexture) / 100.0f,
                    scene.GetHeight(playerStandTexture) / 100.0f, playerStandTexture, System.Drawing.Color.White, null);

            //Add the player attack pic to scene
            playerAttackBillboard =
                scene.AddBillboard(playerPosition, scene.GetWidth(playerAttackTexture) / 70.0f,
                    scene.GetHeight(playerAttackTexture) / 100.0f, playerAttackTexture, System.Drawing.Color.White, null);
                
            // AddBillboard returns int handles; the billboard objects are fetched once here so the
            // tick and mouse handlers can toggle Hidden and move them directly.
            pBillboardStand = scene.GetBillboard(playerStandBillboard); //Retrieve the character stand billboard
            pBillboardAttack = scene.GetBillboard(playerAttackBillboard); //Retrieve the character attack billboard

            // The collision half extents come from the attack texture: width/140 is half of its
            // billboard width (width/70) and height/200 is half of height/100. A 140 by 200 pixel
            // texture gives a 2 by 2 sprite with half extents 1 and 1.
            playerHalfWidth = scene.GetWidth(playerAttackTexture) / 140.0f;
            playerHalfHeight = scene.GetHeight(playerAttackTexture) / 200.0f;

            pBillboardAttack.Hidden = true; //hide the attack

            //add lifebar stuff
            lifeBarPosition = new Vector3(-3.0f, -1.5f, 1.0f);
            // The bar is tinted red, and the tick overwrites its width every frame from the
            // player's life.
            lifeBarBillboard = scene.AddBillboard(lifeBarPosition, scene.GetWidth(lifeBarTexture)/100.0f,
                scene.GetHeight(lifeBarTexture)/100.0f, lifeBarTexture, System.Drawing.Color.Red, null);
                
            pBillboardLifebar = scene.GetBillboard(lifeBarBillboard); //Retrieve the lifebar

            // Setup the camera properties
            scene.SceneCamera.Radius = 20;

            // Set up text rectangle
            scene.Text.Rect = new System.Drawing.Rectangle(30, 350, 610, 110);
            scene.Text.UpAndDown = false;

            //load first level
            gameMgr.LoadLevel("lawlcats");

            // Every call to SceneSetup, including every Load Game, creates and plays a new Music
            // instance.
            Music music = new Music("..\\music\\FiveAM.mp3", true);
            music.Play(1.0f); //play five am
        }

        /// <summary>
        /// Load all our textures
        /// </summary>
        private void LoadTextures()
        {
            // AddTexture returns an int handle that GetWidth, GetHeight and AddBillboard use
            // later; the paths are relative, one level above the working directory.
            playerStandTexture = scene.AddTexture("..\\textures\\gg2.png"); //Character standing texture
            playerAttackTexture = scene.AddTexture("..\\textures\\gg1.png"); //Character attack texture

            lifeBarTexture = scene.AddTexture("..\\textures\\lifeBar.dds"); //Lifebar texture

            titleScreen = scene.AddTexture("..\\textures\\lanrevo.jpg"); //Title screen texture
        }

        /// <summary>
        /// Raycasts from the current mouse position into the scene. If selectObject is true, sets selectedBillboard to the
        /// clicked billboard, if there is one.
        /// </summary>
        /// <param name="location">Current mouse position.</param>
        /// <param name="selectObject">Whether or not to update the selected billboard.</param>
        /// <returns>Always true.</returns>
        private bool RaycastForObject(System.Drawing.Point location, bool selectObject)
        {
            // Offset screen pixel location from the center of the client area
            float normalizeScreenX = location.X - ClientSize.Width / 2f;
            // Offsets are measured from the client centre with Y flipped to point up. In a 640 by
            // 480 client, a press at (420, 140) gives (100, 100).
            float normalizeScreenY = (ClientSize.Height / 2f) - location.Y;

            // Calculate distance to view plane
            float distToViewPlane = ((ClientSize.Height / 2f) / (float)System.Math.Tan(
                scene.SceneCamera.FOV / 2f));

            // Compute location of the mouse's pixel on the view plane
            Vector3 pointOnViewPlane = scene.SceneCamera.Position +
                scene.SceneCamera.Direction * distToViewPlane;

            // Create a point to the pixel that the mouse is over on the view plane
            Vector3 projectedMousePoint = pointOnViewPlane +
                scene.SceneCamera.Right * normalizeScreenX + scene.SceneCamera.Up * normalizeScreenY;

            // Create the ray vector by subtracting the mouse pixel by the location of the camera
            Vector3 mouseRayVec = projectedMousePoint - scene.SceneCamera.Position;
            // distToViewPlane makes one view-plane unit equal one pixel (240 for a 480 pixel high
            // client at a 90 degree FOV), so the pixel offsets can be added directly; only the
            // direction is kept.
            mouseRayVec.Normalize();

            // Project the mouse's pixel onto the plane Z==1
            float t = (1 - scene.SceneCamera.Position.Z) / mouseRayVec.Z;
            // t is the distance along the unit ray to Z == 1. A camera at Z = -19 with a ray Z
            // component of 0.5 gives t = 40.
            projectedMousePos = scene.SceneCamera.Position + mouseRayVec * t;

            // Only the ray direction is passed to scene.Raycast, and b may be null when nothing is
            // hit.
            Billboard b = scene.Raycast(mouseRayVec);
            // Hover moves pass false, so the projected point updates while the selection stays as
            // it was.
            if (selectObject)
            {                    
                selectedBillboard = b; //Set the selection to the hit object, if any
            }

            // Both outcomes return true, so callers see true whether or not a billboard was hit.
            return true;
        }

        //Update zoom (camera distance) as user scrolls
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // One standard wheel notch of 120 changes Radius by 2.4; a positive delta lowers the
            // radius.
            scene.SceneCamera.Radius -= e.Delta/50.0f;
        }

        /// <summary>
        /// Handle the case of a mouse button being pressed
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // RaycastForObject returns true, so a left press never sets mouseDown, but the call
            // still refreshes projectedMousePos and selectedBillboard. Only right and middle
            // presses start a drag.
            if ((e.Button == MouseButtons.Left && !RaycastForObject(e.Location, true)) ||
                e.Button == MouseButtons.Right || e.Button == MouseButtons.Middle)
            {
                mouseDown = true; // Turn on ability to rotate camera
            }

            // Store previous values for use when making the delta for camera
            prevMouseX = e.X;
            prevMouseY = e.Y;

            // A middle press only turns the camera; it neither heals nor walks.
            if (e.Button == MouseButtons.Middle)
            {
                return;
            }

            // A right press heals and starts no walk; any selection from an earlier left press is
            // left as it is.
            if (e.Button == MouseButtons.Right)
            {
                gameMgr.HealPlayer();
            }

            //one time event - user selects an object, we the move propteries then make an update in the main application loop until the destination is reached
            else if (selectedBillboard != null)
            {
                scene.SceneCamera.ChaseTarget = selectedBillboard.Position;

                // The full distance is stored before normalising because the tick counts it down.
                // For example, a target at (3, 5, 1) from the start (-3, -3, 1) gives (6, 8, 0),
                // so moveLength is 10 and the direction is (0.6, 0.8, 0).
                playerMoveVec = selectedBillboard.Position - playerPosition;
                moveLength = playerMoveVec.Length();
                playerMoveVec.Normalize();
                // The attack sprite replaces the standing one for the whole walk, and the tick
                // swaps them back on arrival.
                pBillboardAttack.Hidden = false;
                pBillboardStand.Hidden = true;
                // Kept apart from selectedBillboard so the tick knows which billboard to strike on
                // arrival.
                enemyBillboard = selectedBillboard;
            }
            else
            {
                // projectedMousePos comes from the raycast of this same left press.
                scene.SceneCamera.ChaseTarget = projectedMousePos;

                playerMoveVec = projectedMousePos - playerPosition;
                moveLength = playerMoveVec.Length();
                playerMoveVec.Normalize();
                pBillboardAttack.Hidden = false;
                pBillboardStand.Hidden = true;
                // A walk to open ground strikes nothing, even if it cuts short a walk to a creature.
                enemyBillboard = null;
            }            
        }

        /// <summary>
        /// Handle the case of a mouse button being released
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            mouseDown = false; // Turn off ability to rotate camera
        }

        /// <summary>
        /// Handle the case of the mouse button being moved
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A drag with right or middle held turns the camera; any other move only refreshes
            // projectedMousePos.
            if (mouseDown)
            {
                // Get X and Y delta
                float deltaX = e.X - prevMouseX;
                // The turn rate is pi/500 radians per pixel, so a 500 pixel drag turns half a
                // circle.
                float deltaY = e.Y - prevMouseY;

                // Check if left, middle, or right mouse button (or combination) is down
                if (e.Button == MouseButtons.Middle)
                {
                    // Rotate camera
                    scene.SceneCamera.TurnHorizontal(deltaX * (float)Math.PI / 500.0f);
                    scene.SceneCamera.TurnVertical(deltaY * (float)Math.PI / 500.0f);
                }
                else
                {
                    // Rotate camera only orbiting the focal point
                    scene.SceneCamera.TurnFocusedHorizontal(deltaX * (float)Math.PI / 500.0f);
                    scene.SceneCamera.TurnFocusedVertical(deltaY * (float)Math.PI / 500.0f);
                }

                // Store previous values for use when making the delta for camera
                prevMouseX = e.X;
                prevMouseY = e.Y;

            }
            else
            {
                // The hover raycast leaves the selection as the last left press set it.
                this.RaycastForObject(new System.Drawing.Point(e.X, e.Y), false);
            }
        }

        /// <summary>
        /// Passes straight to the base handler and takes no game action.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e) 
        {
            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Handle the case of a key being pressed
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // On key down, only Escape, F5 and WASD act; Return and Space are accepted and
            // ignored.
            switch ( e.KeyCode ) 
            {

                //Escape quits the game
                case Keys.Escape:
                    this.Close();
                    break;

                //F5 handles fullscreen
                case Keys.F5:
                    // Fullscreen belongs to the base window, and each F5 press flips it.
                    Fullscreen = !Fullscreen;
                    break;

                //WASD keys handle movement
                case Keys.W:
                    // The flag stays set until the matching key up. While it is set, the tick
                    // pushes the camera 1.0 per tick, about 33 units a second at 30 ms.
                    keyForward = true;
                    break;

                case Keys.S:
                    keyBackward = true;
                    break;

                case Keys.A:
                    keyStrafeLeft = true;
                    break;

                case Keys.D:
                    keyStrafeRight = true;
                    break;

                case Keys.Return:
                    break;

                case Keys.Space:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Handle the case of a key being released
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Escape closes the window on release as well as on press.
            switch (e.KeyCode)
            {
                //Escape quits the game
                case Keys.Escape:
                    this.Close();
                    break;

                //WASD
                case Keys.W:
                    keyForward = false;
                    break;

                case Keys.S:
                    keyBackward = false;
                    break;

                case Keys.A:
                    keyStrafeLeft = false;
                    break;

                case Keys.D:
                    keyStrafeRight = false;
                    break;

                case Keys.Return:
                    break;

                case Keys.Space:
                    break;

                //Skip the title screen
                case Keys.F1:
                    // Acts on release; it clears whatever scene.Text shows in the rectangle set up
                    // in SceneSetup.
                    scene.Text.Clear();
                    break;

                case Keys.F5:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// RaycastForObject reads ClientSize on every call, so a resize needs no extra work here.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Shows an XML save-file picker; on OK it rebuilds the scene through SceneSetup, and any
        /// exception from that is shown in a message box instead of leaving the handler.
        /// </summary>
        private void loadGameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Title = "LANREVO? Save File Open";
            openFileDialog.Filter = "Save File (*.xml)|*.xml|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    SceneSetup();
                }
                catch
                {
                    MessageBox.Show("Error Loading File");
                }
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This is the frame loop, run on every timer tick. The order is: camera from held keys,
        /// scene and music updates, game manager update with the current position, one walk step,
        /// life bar resize, then DrawScene last so the frame shows this tick's changes.
        /// </summary>
        private void timerRender_Tick(object sender, EventArgs e)
        {
            // Ticks are skipped while scene is unassigned, because InitializeComponent enables the
            // timer before the constructor creates the scene.
            if (scene != null)
            {
                // Camera controls based on keyboard press state, not key events
                if (keyForward)
                    scene.SceneCamera.Push(1.0f);
                if (keyBackward)
                    scene.SceneCamera.Pull(1.0f);
                if (keyStrafeLeft)
                    scene.SceneCamera.StrafeLeft(1.0f);
                if (keyStrafeRight)
                    scene.SceneCamera.StrafeRight(1.0f);

                // A fixed step taken from the interval rather than measured time: 30 ms gives 0.03
                // seconds even if a tick arrives late.
                float elapsedTime = timerRender.Interval / 1000.0f;
                scene.Update(elapsedTime);
                Music.Update();

                //update the game manager
                gameMgr.Update(playerPosition, elapsedTime);

                //continue translating if we didnt reach our desired location...
                if (moveLength > 0.1f)
                {
                    // Each tick moves 0.7 units and subtracts 0.7 from the remaining length, and
                    // the step that reaches 0.1 or below is still applied. With moveLength 10,
                    // fourteen steps leave 0.2 and the fifteenth leaves -0.5, so the player
                    // travels 10.5 units.
                    Vector3 actualMove = playerMoveVec * 0.7f;
                    moveLength -= 0.7f;
                    if (moveLength <= 0.1f)
                    {
                        //we hit our mark, do whatever desired effect
                        if (enemyBillboard != null)
                        {
                            //hitting a monster...
                            Entity entity = (Entity)enemyBillboard.LinkedObject;
                            // A struck billboard's LinkedObject must be an Entity, because the
                            // cast throws for any other non-null type. The walk's unit direction
                            // is passed along with it.
                            gameMgr.HitCreature(entity, playerMoveVec);

                            // Cleared so each walk strikes the creature only once.
                            enemyBillboard = null;
                        }
                        pBillboardAttack.Hidden = true;
                        pBillboardStand.Hidden = false;
                    }
                    playerPosition += actualMove;
                    pBillboardStand.Position = playerPosition;
                    pBillboardAttack.Position = playerPosition;
                    // The bar is moved by the step rather than set to the player's position, which
                    // keeps its 1.5 unit offset above the player.
                    pBillboardLifebar.Position += actualMove;
                    // Called after the new position is stored, so creatures are checked against
                    // where the player now stands.
                    gameMgr.PushCreatures(playerPosition, playerHalfWidth, playerHalfHeight);                    

                }

                //update life
                if (gameMgr.Player.Life > 0)
                {
                    // The bar is 2 units wide at full life and shrinks linearly, so Life 30 of
                    // MaxLife 60 gives width 1. Life at or below zero gives width 0, so the width
                    // never goes negative.
                    pBillboardLifebar.Width = (2f * gameMgr.Player.Life) / gameMgr.Player.MaxLife;
                }
                else
                {
                    pBillboardLifebar.Width = 0;
                }
                scene.DrawScene();

            }
        }

        private void createPotionFromFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Title = "LANREVO? Create Potion From File";
            openFileDialog.Filter = "Magic files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The chosen file is turned into a hash string, shown to the user, and then passed
                // to GenerateTeammate as its only input.
                string hash = Hash.hashFile(openFileDialog.FileName);
                MessageBox.Show("Hash String: " + hash, "Hash!");
                gameMgr.GenerateTeammate(hash);
            }
        }

        private void playSongToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click creates and plays a new Music instance for this track, separate from the
            // one SceneSetup started.
            new Music("..\\music\\battle2.mp3", true).Play(1.0f);
        }

        private void lawlcatsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each Levels item passes a fixed name to LoadLevel; "lawlcats" is also the level that
            // SceneSetup loads.
            gameMgr.LoadLevel("lawlcats");
        }

        private void natureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gameMgr.LoadLevel("nature");
        }

        private void sporksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gameMgr.LoadLevel("sporks");
        }

        private void pixelyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gameMgr.LoadLevel("pixely");
        }

        private void bitsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The level name is "8bits", matching the menu text rather than the handler's name.
            gameMgr.LoadLevel("8bits");
        }

        private void sketchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gameMgr.LoadLevel("sketch");
        }

        private void gogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gameMgr.LoadLevel("gog");
        }

        private void porokuToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gameMgr.LoadLevel("poroku");
        }

        private void brightcoloursToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gameMgr.LoadLevel("brightcolours");
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the fixed credits text in a single OK box.
            MessageBox.Show("LANREVO? Team\n\nJordan Vale - Project Lead\nCasey Morrow - Lead Artist\nRiley Quinn - Artist\nMorgan Pike - Lead Programmer\nTaylor Reed - Programmer\nJamie Frost - Programmer\nAvery Stone - Writer\nSam Hollis - Musician", "Credits", MessageBoxButtons.OK);
        }
    }
}
