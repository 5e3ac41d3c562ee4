using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANREVO.Combat;
using Xunit;
using Window = LANREVO.LANREVO;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANREVO.Tests
{
    /// <summary>
    /// Starts the game the way Program.Main makes it, from bin/, and reaches its private parts.
    /// </summary>
    static class Game
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Makes the game's bin/ the working folder, as the README's start command does.
        /// </summary>
        public static void InBin()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "LANREVO.csproj")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            Directory.SetCurrentDirectory(Path.Combine(dir, "bin"));
        }

        public static Window Start()
        {
            InBin();
            return new Window();
        }

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        public static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, Any).SetValue(o, value);
        }

        public static void Call(object o, string method, params object[] args)
        {
            try
            {
                o.GetType().GetMethod(method, Any).Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static GameManager Manager(Window game) { return Get<GameManager>(game, "gameMgr"); }
        public static Scene.SceneManager Scene(Window game) { return Get<Scene.SceneManager>(game, "scene"); }
        public static Entity[] Enemies(GameManager manager) { return Get<Entity[]>(manager, "enemyArray"); }
        public static Entity[] Enemies(Window game) { return Enemies(Manager(game)); }
        public static ToolStripMenuItem Item(Window game, string field) { return Get<ToolStripMenuItem>(game, field); }

        public static List<string> Lines(Scene.SceneManager scene)
        {
            return Get<List<Scene.FontManager.FontString>>(scene.Text, "m_TextLines").Select(l => l.text).ToList();
        }

        /// <summary>
        /// Runs the render timer's tick, as its Timer raises it, n times.
        /// </summary>
        public static void Tick(Window game, int n)
        {
            Timer timer = Get<Timer>(game, "timerRender");
            for (int i = 0; i < n; i++)
                Call(timer, "OnTick", EventArgs.Empty);
        }

        public static void Mouse(Window game, string handler, MouseButtons button, int x, int y, int delta = 0)
        {
            Call(game, handler, new MouseEventArgs(button, 1, x, y, delta));
        }

        /// <summary>
        /// A left click at the screen point that the camera's centre ray crosses, shifted by (dx, dy).
        /// </summary>
        public static void LeftClick(Window game, int dx = 0, int dy = 0)
        {
            Mouse(game, "OnMouseDown", MouseButtons.Left, game.ClientSize.Width / 2 + dx, game.ClientSize.Height / 2 + dy);
            Mouse(game, "OnMouseUp", MouseButtons.Left, game.ClientSize.Width / 2 + dx, game.ClientSize.Height / 2 + dy);
        }

        public static void Key(Window game, Keys key)
        {
            Call(game, "OnKeyDown", new KeyEventArgs(key));
            Call(game, "OnKeyUp", new KeyEventArgs(key));
        }

        /// <summary>
        /// Answers every modal box opened while action runs: a file dialog gets the file, then each
        /// box is accepted. Returns the boxes' captions.
        /// </summary>
        public static List<string> Answering(string file, Action action)
        {
            List<string> captions = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    captions.Add(box.Text);
                    foreach (ComboBox name in box.Controls.OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDown))
                        name.Text = file;
                    if (box.AcceptButton != null)
                        box.AcceptButton.PerformClick();
                    else
                        box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return captions;
        }
    }
}
